/*
 * Collects the SQL connection on a single service connection page, for a remote setup with no
 * admin page before it. On the first start it tries to prefill the page from the connection string
 * that a named non-local server has stored. The accepted string is saved as both the common
 * connection string and the user fragment.
 */
using System.Collections.Generic;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall.Tasks.Configuration
{
    public class DbRemoteSequence : DbSequence
    {
        public DbRemoteSequence(CommonInstallManager manager)
            : base(manager)
        {
        }

        protected override void OnStart(bool firstTime)
        {
            base.OnStart(firstTime);

            if (firstTime)
            {
                // Prefilling happens only when this machine is not the server and a server name is
                // set. An empty result leaves whatever the page already holds.
                if (!Manager.IsLocalServer)
                {
                    if (!string.IsNullOrEmpty(Manager.Settings.WelleTecServerName))
                    {
                        var connection =
                            WelleTec.Install.RegistryConfig.ReadServerSqlConnectionString(
                                Manager.Settings.WelleTecServerName, Manager.Log);
                        if (!string.IsNullOrEmpty(connection))
                        {
                            ServiceConnectionPage.ConnectionString = connection;
                        }
                    }
                }
                // No Setup page comes before this one to copy the server and catalog from, so both
                // stay editable here and the user can enter the server and pick the database by name.
                ServiceConnectionPage.LockServerName = false;
                ServiceConnectionPage.LockInitialCatalog = false;
            }
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            ServiceConnectionPage.WindowsAccount = new ServiceCredentials(Manager.Settings.ServiceAccount.UsernameResolved, Manager.Settings.ServiceAccount.PasswordResolved);
            yield return ServiceConnectionPage;
            
            if (sequence.MostRecentResult == WizardResult.Back)
                yield break;
            // The same string serves as the common connection and the user fragment, and no admin
            // fragment is set by this sequence.
            Manager.Settings.SqlConnectionStringInfo.CommonConnectionString =
                (ServiceConnectionPage.ConnectionString);
            Manager.Settings.SqlConnectionStringInfo.UserConnectionStringFragment =
                (ServiceConnectionPage.ConnectionString);
        }
    }
}
