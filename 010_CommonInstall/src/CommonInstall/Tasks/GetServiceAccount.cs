/*
 * Decides whether the installer must ask for a service account. When it must, it shows an account
 * page and stores the chosen account in the shared settings. OnPreflight says no for upgrades. It
 * says yes for modify runs, for any SQL install type other than typical Express, or when the work
 * server feature is checked. OnEvaluate reuses that test: when no page is needed, it sets
 * LocalSystem with no user name or password. Pages yields one page and copies its account back
 * only after a forward move.
 */
using System.Collections.Generic;

using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks
{
    public class GetServiceAccount : CommonInstallTask
    {
        private CommonInstall.Pages.ServiceAccountPage accountPage;
        protected override bool OnPreflight()
        {
            if (Manager.Settings.IsUpgrade == true)
            {
                return false;
            }

            Features.WorkServerFeature workServerFeature = Manager.Features.Find<Features.WorkServerFeature>();

            // Any one of these three cases is enough; a fresh, typical Express install without the
            // work server feature skips the page.
            if (Manager.Settings.IsModify ||
                Manager.Settings.SqlInstallType != SqlInstallType.InstallExpressTypical ||
                (workServerFeature != null && workServerFeature.Checked == true))
            {
                return true;
            }
            
            return false;
        }

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            if (this.OnPreflight() == false)
            {
                Manager.Settings.ServiceAccount = new WelleTec.Tools.Credentials.ServiceCredentials(null, null, System.ServiceProcess.ServiceAccount.LocalSystem);
            }

            return TaskWizard.TaskVerdict.Complete;
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            if (accountPage == null)
            {
                // Built once and kept in the field, so later passes through the sequence reuse the
                // same page object instead of rebuilding it from settings.
                accountPage = new CommonInstall.Pages.ServiceAccountPage(Manager, Manager.Settings.ServiceAccount);
                accountPage.EnableNewBuiltInAccounts = false;
            }
            
            yield return accountPage;

            // If we moved past the screen instead of backing up...
            if (sequence.MostRecentResult != WizardResult.Back)
            {
                // Runs only when the enumerator resumes after the page. The flag records that the
                // account came from the user.
                Manager.Settings.ServiceAccount = accountPage.Account;
                Manager.Settings.ServiceAccountChanged = true;
                yield break;
            }
        }
    }
}
