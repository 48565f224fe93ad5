using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using TaskWizard.Pages;

namespace TaskWizard {

	[ComVisible(false)]
	public abstract class TaskWizardSequence : WizardSequence {

		/// <summary>
		/// One localizer shared by every sequence instance; each Get call passes a lookup key plus
		/// a default text for the title or message.
		/// </summary>
		private static readonly Localizer loc = new Localizer();

		private readonly TaskWizardManager manager;
		/// <summary>
		/// Flag set deciding which end-of-wizard handlers this sequence supplies; it is not
		/// readonly, so the property can change it after construction.
		/// </summary>
		private TaskWizardSequenceHandling handling;

		protected TaskWizardSequence(TaskWizardManager manager,
				TaskWizardSequenceHandling handling) {
			this.manager = manager;
			this.handling = handling;
		}

		[ComVisible(false)]
		public TaskWizardSequenceHandling Handling {
			get { return this.handling; }
			set { this.handling = value; }
		}

		[ComVisible(false)]
		public override IEnumerator<IWizardSequencable> GetExceptionHandler(
				Exception e) {
			// Bitwise test of the Exceptions flag; without it the method returns null instead of a
			// page sequence.
			if (0 != (this.handling
					& TaskWizardSequenceHandling.Exceptions)) {
				return ExceptionPage(e);
			}
			return null;
		}

		/// <summary>
		/// Iterator that yields exactly one ResultPage, chosen by testing the exception type in
		/// order: reboot, then user cancel, then any other error.
		/// </summary>
		private IEnumerator<IWizardSequencable> ExceptionPage(
				Exception error) {
			if (error is TaskWizardRebootException) {
				string rebootTitle = loc.Get(
					"WizardEnded.RebootRequired.Title",
					"Windows Restart Required");
				string rebootText = loc.Get(
					"WizardEnded.RebootRequired.Message",
					"{0}\n\nYou will need to run the wizard again after Windows has restarted.");
				// The exception message fills {0}, so a message "X" becomes "X" followed by a
				// blank line and the restart notice.
				rebootText = string.Format(rebootText, error.Message);
				yield return new ResultPage(this.manager,
					rebootTitle, string.Empty, rebootText);
				yield break;
			}

			if (error is UserCancelledException) {
				string title = loc.Get(
					"WizardEnded.UserCancelledOperation.Title",
					"Cancelled");
				yield return new ResultPage(this.manager,
					title, string.Empty, error.Message);
				yield break;
			}

			string errorTitle = loc.Get(
				"WizardEnded.Error.Title", "Problem Occurred");
			// Unlike the other branches, the whole exception object is passed rather than only its
			// message.
			yield return new ResultPage(this.manager, errorTitle,
				string.Empty, error);
			yield break;
		}

		[ComVisible(false)]
		public override IEnumerator<IWizardSequencable> GetCancelHandler(
				Exception e) {
			if (0 != (this.handling
					& TaskWizardSequenceHandling.Cancel)) {
				return CancelPage(e);
			}
			return null;
		}

		/// <summary>
		/// Reads error.Message when the page is produced, so the exception passed in must be
		/// non-null.
		/// </summary>
		private IEnumerator<IWizardSequencable> CancelPage(Exception error) {
			string title = loc.Get("WizardEnded.Cancelled.Title",
				"Wizard Cancelled");
			yield return new ResultPage(this.manager, title,
				string.Empty, error.Message, string.Empty, false);
			yield break;
		}

	}

}
