/*
 * Sender-plus-args signature for cancelable wizard events.
 */
namespace WelleTec.Tools.UI.Wizard
{
	public delegate void WizardEventHandler(object sender, WizardCancelableEventArgs e);
}
