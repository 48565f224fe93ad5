/*
 * Collects every feature task tied to the Prepare action, drops duplicate instances, logs the
 * list, and adds it to the worker's tasks. After the base work finishes, it reports to the manager
 * whether any task ran.
 */
using System.ComponentModel;
using WelleTec.Tools.Localization;
using TaskWizard;
using CommonInstall.Features;

namespace CommonInstall
{
	public class PreparationWorker : CommonInstallWorker
	{
		// ReSharper disable NotAccessedField.Local
		private static readonly Localizer loc = new Localizer();
		// ReSharper restore NotAccessedField.Local

		public PreparationWorker(CommonInstallManager manager)
			: base(manager)
		{
			WorkDescription = loc.Get("WorkDescription", "Performing preparation tasks");
		}

		protected override void AddSpecificTasks()
		{
			TaskCollection tasks = Manager.Features.GetTasksByAction(FeatureActions.Prepare);
			tasks.RemoveDuplicateInstances();
			LogTasks("preparation", tasks);
			Tasks.AddOnceRange(tasks);
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			base.OnDoWork(e);

			// Records whether we did any work.
			Manager.ProcessedActions(FeatureActions.Prepare, RanOneOrMoreTasks);
		}
	}
}
