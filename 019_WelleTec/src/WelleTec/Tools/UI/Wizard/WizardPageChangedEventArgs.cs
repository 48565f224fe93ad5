/*
 * Immutable event data for a page transition: the page left, the result that caused the move, any
 * exception raised, and the page shown next, each fixed at construction and read through getters.
 */
#region Using directives

using System;

#endregion

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardPageChangedEventArgs : EventArgs {
		private readonly IWizardPage oldPage;
		private readonly WizardResult result;
		private readonly IWizardPage newPage;
		private readonly Exception error;

		public WizardPageChangedEventArgs(IWizardPage oldPage, WizardResult result, Exception error, IWizardPage newPage) {
			this.oldPage = oldPage;
			this.result = result;
			this.error = error;
			this.newPage = newPage;
		}

		public WizardResult Result {
			get {
				return this.result;
			}
		}

		public Exception Error {
			get {
				return this.error;
			}
		}

		public IWizardPage OldPage {
			get {
				return this.oldPage;
			}
		}

		public IWizardPage NewPage {
			get {
				return this.newPage;
			}
		}
	}
}
