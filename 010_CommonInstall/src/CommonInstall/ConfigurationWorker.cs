using WelleTec.Tools.Localization;
using TaskWizard;
using System.ComponentModel;

namespace CommonInstall
{
	/// <summary>
	/// Class handles the many tasks that are associated
	/// with the configuration of WelleTec Server and
	/// Client Components.
	/// </summary>
	public class ConfigurationWorker : CommonInstallWorker
	{
		//******************************************************************************
		// Constructor
		//******************************************************************************
		public ConfigurationWorker(CommonInstallManager manager)
			: base(manager)
		{
			this.WorkDescription = loc.Get("WorkDescription", "Performing configuration tasks");
		}

		#region Implementation of CommonInstallWorker

		/// <summary>
		/// AddOnceRange skips tasks already present, so a task shared by several features runs
		/// once.
		/// </summary>
		protected override void AddSpecificTasks()
		{
			// Configuration Tasks
			TaskCollection configTasks = this.Manager.Features.GetTasksByAction(CommonInstall.Features.FeatureActions.Configure);
			LogTasks("configuration", configTasks);
			this.Tasks.AddOnceRange(configTasks);
		}

		#endregion // Implementation of CommonInstallWorker

		#region Misc overrides

		/// <summary>
		/// Runs the tasks, then records which actions were processed.
		/// </summary>
		/// <param name="e">The work event arguments.</param>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// RanOneOrMoreTasks is read after the base run, so it reflects this pass.
			base.OnDoWork(e);
			//
			// Record that the configuration actions were processed.
			//
			this.Manager.ProcessedActions(CommonInstall.Features.FeatureActions.Configure, this.RanOneOrMoreTasks);
		}

		/// <summary>
		/// An empty preview means these workers contribute no tasks to the review page.
		/// </summary>
		public override TaskCollection GetPreviewTasks()
		{
			return new TaskCollection();
		}

		#endregion // Misc overrides

		#region Localization

		/// <summary>
		/// Standard localized string fetcher.
		/// </summary>
		private static readonly Localizer loc = new Localizer();

		#endregion // Localization
	}
}
