/*
 * Signature for confirming cancellation through cancelable wizard event args.
 */
namespace WelleTec.Tools.UI.Wizard
{
	public delegate void WizardCancellationConfirmationHandler(WizardCancelableEventArgs e);
}
