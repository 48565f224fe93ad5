/*
 * A single wizard page: PageBegin receives the button bar, the validate, Back, Next and Cancel
 * hooks take cancelable args, and Control supplies its UI.
 */
using System;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Wizard
{
	public interface IWizardPage : IWizardSequencable
	{
		void PageBegin(IWizardButtons buttons); void PageEnd();
		void PageValidate(WizardCancelableEventArgs e); void Back(WizardCancelableEventArgs e); void Next(WizardCancelableEventArgs e); void Cancel(WizardCancelableEventArgs e);

		bool SuppressConfirmCancellation { get; }

		Type CustomFrameType { get; }
		Control Control { get; }

		void DisableBack(); void HideBack();
	}
}
