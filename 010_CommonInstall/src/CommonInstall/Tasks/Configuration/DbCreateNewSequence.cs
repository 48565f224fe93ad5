using System.Collections.Generic;
using System.Data.SqlClient;
using CommonInstall.Pages;
using WelleTec.Install;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks.Configuration
{
	public class DbCreateNewSequence : DbSequence
	{
		#region Constructor

		public DbCreateNewSequence(CommonInstallManager manager)
			: base(manager)
		{
		}

		#endregion

		bool didOneTimeCopy;
		SqlNewDatabasePage newDatabasePage;

		/// <summary>
		/// When creating a database the catalog does not exist yet, so the Setup page asks for
		/// install permissions and skips catalog checks. The new-database page supplies the name.
		/// </summary>
		protected override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);
			if (firstTime)
			{
				AdminConnectionPage.RequiredPermissions = SqlHelper.WelleTecInstallStatementPermissions;
				AdminConnectionPage.ShowInitialCatalog = false; // intentionally hidden: unknown now; will add later
				AdminConnectionPage.IgnoreInitialCatalog = true;
				newDatabasePage = new SqlNewDatabasePage(Manager);
				newDatabasePage.InitialCatalog = Manager.Settings.SqlConnectionStringInfo.CommonInitialCatalog;
			}
		}

		/// <summary>
		/// Three steps: Setup connection, new database name, service connection. Back on the
		/// service page returns to the name page. Back on the name page breaks out to the Setup
		/// page.
		/// </summary>
		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			// Coming back into this sequence resumes at its last page
			bool resuming = MostRecentResult == WizardResult.Back;

			while (true)
			{
				if (!resuming)
				{
					yield return AdminConnectionPage;
					if (MostRecentResult == WizardResult.Back)
					{
						yield break; // start over
					}

					// Valid
					Manager.Settings.SqlConnectionStringInfo.CommonConnectionString = AdminConnectionPage.ConnectionString;
					Manager.Settings.SqlConnectionStringInfo.AdminConnectionStringFragment = AdminConnectionPage.ConnectionString;
				}

				while (true)
				{
					if (!resuming)
					{
						// The name page connects without a catalog because the database may not
						// exist yet.
						newDatabasePage.ConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin, SqlConnectionStringOptions.NoInitialCatalog);
						yield return newDatabasePage;
						if (MostRecentResult == WizardResult.Back)
						{
							break;
						}

						// Valid

						// Prepare the connection string

						// Server name is the same
						Manager.Settings.SqlConnectionStringInfo.CommonInitialCatalog = newDatabasePage.InitialCatalog;
						// The first time, the service page takes the full admin string, which now
						// includes the new catalog. Later only catalog and server are refreshed,
						// and the server comes from the common data source.
						if (!didOneTimeCopy)
						{
							// Tell the service account page that we now know the DB name
							// Don't look at service account, because it has already been set.
							ServiceConnectionPage.ConnectionString = Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin);
							didOneTimeCopy = true;
						}
						else
						{
							// Adjust the service account page
							ServiceConnectionPage.InitialCatalog = Manager.Settings.SqlConnectionStringInfo.CommonInitialCatalog;
							ServiceConnectionPage.ServerName = Manager.Settings.SqlConnectionStringInfo.CommonDataSource;
						}
					}
					// Cleared after the first pass so a resumed entry skips both earlier pages
					// only once.
					resuming = false;

					// Adjust service connection to 'service account'
					ServiceConnectionPage.WindowsAccount = new ServiceCredentials(Manager.Settings.ServiceAccount.UsernameResolved, Manager.Settings.ServiceAccount.PasswordResolved);
					yield return ServiceConnectionPage;
					if (MostRecentResult == WizardResult.Back)
					{
						continue; // Back to the new database page
					}
					//Set the user back to whatever they chose in the wizard (no longer forcing DB to be the user account's username)
					Manager.Settings.SqlConnectionStringInfo.UserConnectionStringFragment = ServiceConnectionPage.ConnectionString;
					yield break;
				}
			}
		}
	}
}
