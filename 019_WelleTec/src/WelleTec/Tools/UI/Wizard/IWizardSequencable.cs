/*
 * Wizard entry that is either a page or a sequence, told apart by IsPage.
 */
namespace WelleTec.Tools.UI.Wizard
{
	public interface IWizardSequencable
	{
		bool IsPage { get; }

		IWizardPage GetPage();

		WizardSequence GetSequence();
	}
}
