using System.Collections.Generic;
using WelleTec.Install;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks.Configuration
{
	/// <summary>
	/// Takes control of (reconfigures) an existing database. Everything goes to one database.
	/// </summary>
	public class DbTakeControlSequence : DbSequence
	{
		public DbTakeControlSequence(CommonInstallManager manager)
			: base(manager)
		{
		}

		/// <summary>
		/// Taking control of a database rejects one that is shared.
		/// </summary>
		protected override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);
			if (firstTime)
			{
				AdminConnectionPage.ValidateNotShared = true;
			}
		}

		bool didOneTimeCopy;
		/// <summary>
		/// The inner loop repeats the Setup page until a compatible database is chosen. The outer
		/// loop lets Back on the service page return to that choice.
		/// </summary>
		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			// Coming back into this sequence resumes at its last page
			bool resuming = MostRecentResult == WizardResult.Back;

			while (true)
			{
				if (!resuming)
				{
					while (true)
					{
						yield return AdminConnectionPage;
						if (MostRecentResult == WizardResult.Back)
						{
							yield break; // start over
						}

						// Valid
						Manager.Settings.SqlConnectionStringInfo.CommonConnectionString = AdminConnectionPage.ConnectionString;
						Manager.Settings.SqlConnectionStringInfo.AdminConnectionStringFragment = AdminConnectionPage.ConnectionString;

						// Is the DB the right version?
						var version = DbHelper.GetDatabaseVersion(AdminConnectionPage.ConnectionString);
						// An incompatible database shows the version error and then re-asks for
						// the connection, so the copy step below only ever sees a compatible
						// database.
						if (!SqlConfig.IsDatabaseCompatible(AdminConnectionPage.ConnectionString))
						{
							yield return GetWrongDatabaseVersionPage(AdminConnectionPage.InitialCatalog, version, InstallVersionInfo.ThisVersion);
							if (MostRecentResult != WizardResult.Back)
							{
								throw new System.Exception("Should never get here.");
							}
							continue;
						}

						// Easy path: if database is shared, force same into service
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
						break;
					}
				}
				resuming = false;

				// Adjust service connection to 'service account'
				ServiceConnectionPage.WindowsAccount = new ServiceCredentials(Manager.Settings.ServiceAccount.UsernameResolved, Manager.Settings.ServiceAccount.PasswordResolved);
				yield return ServiceConnectionPage;
				if (MostRecentResult == WizardResult.Back)
				{
					continue; // Back to database selection
				}

				//Set the user back to whatever they chose in the wizard (no longer forcing DB to be the user account's username)
				Manager.Settings.SqlConnectionStringInfo.UserConnectionStringFragment = ServiceConnectionPage.ConnectionString;
				yield break;
			}
		}
	}
}
