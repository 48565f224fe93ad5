using WelleTec.Tools.Localization;
using TaskWizard;
using System.ComponentModel;

namespace CommonInstall
{
	/// <summary>
	/// Class handles the many tasks that are associated
	/// with the installation and uninstallation of WelleTecs Server and
	/// Client Components.
	/// </summary>
	public class InstallationWorker : CommonInstallWorker
	{
		//******************************************************************************
		// Constructor
		//******************************************************************************
		public InstallationWorker(CommonInstallManager manager)
			: base(manager)
		{
			this.WorkDescription = loc.Get("WorkDescription", "Performing installation tasks");
		}

		#region Implementation of CommonInstallWorker

		protected override void AddSpecificTasks()
		{
			// Deconfiguration Task
			TaskCollection deconfigTasks = this.Manager.Features.GetTasksByAction(CommonInstall.Features.FeatureActions.Deconfigure);
			LogTasks("deconfiguration", deconfigTasks);
			this.Tasks.AddOnceRange(deconfigTasks);

			// Uninstallation Task
			TaskCollection uninstallTasks = this.Manager.Features.GetTasksByAction(CommonInstall.Features.FeatureActions.Uninstall);
			LogTasks("uninstallation", uninstallTasks);
			this.Tasks.AddOnceRange(uninstallTasks);

			// Installation Task(s)
			TaskCollection installTasks = this.Manager.Features.GetTasksByAction(CommonInstall.Features.FeatureActions.Install);
			LogTasks("installation", installTasks);
			this.Tasks.AddOnceRange(installTasks);
		}

		#endregion // Implementation of CommonInstallWorker

		#region Misc overrides

		/// <summary>
		/// Runs the tasks, then records which actions were processed.
		/// </summary>
		/// <param name="e">The work event arguments.</param>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// The three actions are marked processed together, using one RanOneOrMoreTasks result
			// for all of them.
			base.OnDoWork(e);
			//
			// Record that the install, deconfigure and uninstall actions were processed.
			//
			this.Manager.ProcessedActions(
				CommonInstall.Features.FeatureActions.Install |
				CommonInstall.Features.FeatureActions.Deconfigure |
				CommonInstall.Features.FeatureActions.Uninstall,
				this.RanOneOrMoreTasks);
		}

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
