using System.Collections.Generic;
using System.Data.SqlClient;
using WelleTec.Install;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks.Configuration
{
	/// <summary>
	/// Wants to use an existing empty database. Everything goes to one database.
	/// </summary>
	public class DbUseEmptySequence : DbSequence
	{
		public DbUseEmptySequence(CommonInstallManager manager)
			: base(manager)
		{
		}

		/// <summary>
		/// This path accepts only an empty database.
		/// </summary>
		protected override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);
			if (firstTime)
			{
				AdminConnectionPage.ValidateEmpty = true;
			}
		}

		bool didOneTimeCopy;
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

					// The first pass seeds the service page with the full Setup connection. After
					// that only server and catalog follow, so the user's service login changes
					// survive going Back.
					if (!didOneTimeCopy)
					{
						// Force service to use same connection
						var connBuilder = new SqlConnectionStringBuilder(AdminConnectionPage.ConnectionString);
						ServiceConnectionPage.ConnectionString = connBuilder.ConnectionString;
						didOneTimeCopy = true;
					}
					else
					{
						ServiceConnectionPage.InitialCatalog = AdminConnectionPage.InitialCatalog;
						ServiceConnectionPage.ServerName = AdminConnectionPage.ServerName;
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
