/*
 * Task that always evaluates to Run. Its run step adds nothing beyond the base InstallTask.OnRun,
 * so its effect is whatever that base method does.
 */
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
	public class InstalledProcessManagement : InstallTask
	{
		private static readonly Localizer loc = new Localizer();

		public InstalledProcessManagement()
		{
			this.Name = loc.Get("Name", "Installed Process Management");
			this.Description = loc.Get("Description", "Stops and restarts processes that may interfere with the installation and/or must be started after installation.");
		}

		/// <summary>
		/// No check is made, so this task is never skipped as Complete.
		/// </summary>
		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			return TaskWizard.TaskVerdict.Run;
		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);
		}
	}
}
