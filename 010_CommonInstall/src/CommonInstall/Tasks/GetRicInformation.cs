using System.Collections.Generic;
using TaskWizard;
using WelleTec.Tools;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks
{
	/// <summary>
	/// This task gets the RIC TCP port and whether the port is generated automatically
	/// </summary>
	public class GetRicInformation : CommonInstallTask
	{
		override protected bool OnPreflight()
		{
			// only show this page for a fresh install, not an upgrade
			return !Manager.Settings.IsUpgrade;
		}
		
		override protected TaskVerdict OnEvaluate()
		{
			return TaskVerdict.Complete;
		}

		CommonInstall.Pages.RICInformationPage ricInfoPage;
        /// <summary>
        /// Reuses one page across calls so entries are kept when the user comes back to it.
        /// </summary>
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            if (ricInfoPage == null)
            {
                ricInfoPage = new Pages.RICInformationPage(Manager);
            }
            yield return ricInfoPage;
            // On Back, the page values are not copied into settings.
            if (sequence.MostRecentResult == WizardResult.Back)
            {
                yield break;
            }

            // Reached only after the user moves forward from the page.
            Manager.Settings.RicTcpPort = ricInfoPage.TcpPort;
            Manager.Settings.RicAutoGeneratePort = ricInfoPage.AutoGeneratePort;
        }
	}
}
