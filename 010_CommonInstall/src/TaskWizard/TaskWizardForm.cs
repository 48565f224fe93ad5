using System.Runtime.InteropServices;
using WelleTec.Tools.UI.Wizard;

namespace TaskWizard
{
	/// <summary>
	/// The main window of a task wizard: a wizard form running the manager's sequence.
	/// </summary>
	[ComVisible(false)]
	public class TaskWizardForm : WizardForm
	{
		public TaskWizardForm(WizardSequence sequence)
			: base(sequence)
		{
			ShowInTaskbar = true;
			// Sized for the pages and the button bar; left to AutoSize, Mono makes the form too
			// short for the buttons.
			AutoSize = false;
			ClientSize = new System.Drawing.Size(660, 420);
		}
	}
}
