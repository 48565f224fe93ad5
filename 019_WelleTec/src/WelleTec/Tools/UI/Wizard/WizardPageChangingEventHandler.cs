/*
 * Page-change handler signature taking WizardPageChangedEventArgs.
 */
namespace WelleTec.Tools.UI.Wizard
{
	public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangedEventArgs e);
}
