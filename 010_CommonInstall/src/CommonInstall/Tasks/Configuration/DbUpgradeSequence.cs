/*
 * Drives the upgrade path. It shows the admin page with server and catalog locked, then shows the
 * upgrade page only when the chosen database needs an upgrade, telling that page whether the
 * database is a shared services database.
 */
using System.Collections.Generic;
using CommonInstall.Pages;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks.Configuration
{
	public class DbUpgradeSequence : DbSequence
	{
		#region Constructor

		public DbUpgradeSequence(CommonInstallManager manager)
			: base(manager)
		{
		}

		#endregion

		#region Locals

		DatabaseUpgradePage upgradePage;

		#endregion

		#region Wizard Overrides

		protected override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);

			if (firstTime)
			{
				// Lock server and database
				AdminConnectionPage.LockServerName = true;
				AdminConnectionPage.LockInitialCatalog = true;
				upgradePage = new DatabaseUpgradePage(false);
			}
		}

		/// <summary>
		/// Kept as fields because a resumed pass skips the admin page and its checks, and reuses
		/// the last results.
		/// </summary>
		bool needsUpgrade;
		bool isShared;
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

					Manager.Settings.SqlConnectionStringInfo.CommonConnectionString = AdminConnectionPage.ConnectionString;
					Manager.Settings.SqlConnectionStringInfo.AdminConnectionStringFragment = AdminConnectionPage.ConnectionString;

					needsUpgrade = SqlConfig.DoesDatabaseNeedUpgrade(AdminConnectionPage.ConnectionString);
					isShared = DbHelper.IsSharedServicesDatabase(AdminConnectionPage.ConnectionString);
				}
				resuming = false;

				if (needsUpgrade)
				{
					upgradePage.IsSharedDatabase = isShared;
					yield return upgradePage;
				}
				// With no upgrade, this still sees the admin page's result, which was not Back, so
				// the sequence ends. On a resume with no upgrade, it sees Back and loops to the
				// admin page.
				if (MostRecentResult == WizardResult.Back)
				{
					continue; // Back to database selection
				}
				yield break;
			}
		}

		#endregion
	}
}
