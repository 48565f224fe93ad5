/*
 * Runs the wizard pages for joining an existing shared database: an admin connection page, then a
 * service connection page. The admin page's string becomes the common string and the admin
 * fragment. An incompatible database version sends the user back to the admin page. The service
 * page's string becomes the user fragment. Back on the service page returns to the admin page, and
 * Back on the admin page leaves the sequence.
 */
using System;
using System.Collections.Generic;
using WelleTec.Install;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall.Tasks.Configuration
{
    public class DbJoinSharedSequence : DbSequence
    {
        private bool didOneTimeCopy = false;

        public DbJoinSharedSequence(CommonInstallManager manager)
            : base(manager)
        {
        }

        protected override void OnStart(bool firstTime)
        {
            base.OnStart(firstTime);

            if (firstTime)
            {
                // Shared-database validation is switched on only on the first start, so later
                // starts do not reset the page.
                AdminConnectionPage.ValidateShared = true;
            }
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // Entering by Back from a later step skips the admin page and reopens the service
            // page.
            bool showAdminPage = MostRecentResult != WizardResult.Back;
            while (true)
            {
                if (showAdminPage)
                {
                    yield return AdminConnectionPage;
                    if (MostRecentResult == WizardResult.Back)
                        yield break;

                    //handle Shared Databases
                    Manager.Settings.SqlConnectionStringInfo.CommonConnectionString = AdminConnectionPage.ConnectionString;
                    Manager.Settings.SqlConnectionStringInfo.AdminConnectionStringFragment = AdminConnectionPage.ConnectionString;
                    Version dbVersion = DbHelper.GetDatabaseVersion(AdminConnectionPage.ConnectionString);
                    if (!SqlConfig.IsDatabaseCompatible(AdminConnectionPage.ConnectionString))
                    {
                        yield return GetWrongDatabaseVersionPage(AdminConnectionPage.InitialCatalog, dbVersion,
                            InstallVersionInfo.ThisVersion);
                        // The wrong-version page is expected to allow only Back. The loop then
                        // reshows the admin page so the user can pick another database.
                        if (MostRecentResult != WizardResult.Back)
                            throw new Exception("Should never get here.");
                        continue;
                    }

                    // The first pass copies the whole admin connection string, credentials
                    // included, into the service page. Later passes copy only the server and
                    // catalog, so credentials the user already changed on the service page are
                    // kept.
                    if (!didOneTimeCopy)
                    {
                        ServiceConnectionPage.ConnectionString = AdminConnectionPage.ConnectionString;
                        didOneTimeCopy = true;
                    }
                    else
                    {
                        ServiceConnectionPage.InitialCatalog = AdminConnectionPage.InitialCatalog;
                        ServiceConnectionPage.ServerName = AdminConnectionPage.ServerName;
                    }
                }
                showAdminPage = true;

                // The Windows account is refreshed from the settings on every pass, so a service
                // account changed in an earlier task is picked up.
                ServiceConnectionPage.WindowsAccount = new ServiceCredentials(Manager.Settings.ServiceAccount.UsernameResolved, Manager.Settings.ServiceAccount.PasswordResolved);
                yield return ServiceConnectionPage;
                
                if (MostRecentResult == WizardResult.Back)
                    continue;
                Manager.Settings.SqlConnectionStringInfo.UserConnectionStringFragment =
                    ServiceConnectionPage.ConnectionString;
                break;
            }
        }
    }
}
