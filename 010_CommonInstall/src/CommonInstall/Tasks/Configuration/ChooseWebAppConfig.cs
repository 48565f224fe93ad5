/*
 * Shows a wizard page for choosing the web application configuration mode and saves the choice in
 * the shared install settings. Preflight passes only when the install is not an upgrade, and
 * evaluation always reports the task complete. The saved value changes only inside Pages, after
 * the wizard comes back from the page with a result other than Back.
 */
using System.Collections.Generic;
using CommonInstall.Pages;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall.Tasks.Configuration
{
    public class ChooseWebAppConfig : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public ChooseWebAppConfig()
        {
            Name = loc.Get("Name", "Choose Web Application Configuration");
            ShortName = loc.Get("ShortName", "Choose Web Config");
            Description = loc.Get("Description", "Choose web application configuration.");
        }

        protected override bool OnPreflight()
        {
            return !Manager.Settings.IsUpgrade;
        }

        protected override TaskVerdict OnEvaluate()
        {
            return TaskVerdict.Complete;
        }

        private ConfigWebAppsPage pageConfig;
        
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // The page is built once and reused. Its starting value comes from the settings, and
            // on later visits it keeps the user's last selection.
            if (pageConfig == null)
            {
                this.pageConfig = new ConfigWebAppsPage(Manager.Settings.WebAppConfigurationMode);
            }
            yield return pageConfig;
            // Code after the yield runs when the wizard resumes the iterator. On Back the stored
            // mode stays untouched.
            if (sequence.MostRecentResult == WizardResult.Back)
                yield break;
            Manager.Settings.WebAppConfigurationMode = pageConfig.SelectedMode;
        }
    }
}
