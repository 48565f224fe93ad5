/*
 * Installs the VIM print driver through the FaxUtil feature of the shared MSI task. Preparation
 * queues VimMapiRequirements and the Visual C++ runtimes. Configuration requires a server before
 * ConfigTask creates the VIM printer. After the MSI feature is uninstalled, RemovalTask deletes
 * the printer.
 */
using System;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
	/// <summary>
	/// Installs through the FaxUtil feature of the WelleTec MSI; the VIM printer is created and
	/// deleted in separate tasks.
	/// </summary>
	class VIMPrintDriverFeature : Feature
	{
		private static readonly Localizer loc = new Localizer();
		/// <summary>
		/// This MSI feature name is used for both install and removal; the command-line name is a
		/// separate value, "VIM".
		/// </summary>
		private const string MsiFeatureName = "FaxUtil";

		public VIMPrintDriverFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{3D196804-3282-475f-9D0B-D2C8AD285945}"), parent, siblings)
		{
			Name = loc.Get("Name", "VIM Print Driver");
			Description = loc.Get("Description", "The WelleTec VIM Print Driver lets fax users send fax images as e-mail attachments using VIM compliant applications such as Lotus Notes.");
			CommandLineName = loc.Get("CommandLineName", "VIM");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<VimMapiRequirements>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}
		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// A WelleTec server is required before the VIM printer is created.
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());

            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}
		
		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec task = SharedTasks.Get<InstallWelleTec>();
			task.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(task);
		}
		

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec task = SharedTasks.Get<InstallWelleTec>();
			task.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(task);
		}

		protected override void AddPostUninstallationTasks(TaskCollection tasks)
		{
			// Printer deletion is queued as a post-uninstallation task, not a deconfiguration
			// task, so it follows the MSI feature removal.
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}

		// Tasks

		private class ConfigTask : CommonInstallTask
		{
			public ConfigTask()
			{
				// Five seconds is the expected run duration for printer creation; RemovalTask sets
				// one second.
				ExpectedRunDuration = TimeSpan.FromSeconds(5);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessage", "Creating VIM printer");
				// Creation uses the install folder; deletion below needs only the log.
				ClientInstallConfig.CreateVimPrinter(Manager.Settings.InstallFolder, Manager.Log);
			}
		}

		private class RemovalTask : CommonInstallTask
		{
			public RemovalTask()
			{
				ExpectedRunDuration = TimeSpan.FromSeconds(1);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessage", "Removing VIM printer");
				ClientInstallConfig.DeleteVimPrinter(Manager.Log);
			}
		}
	}
}
