/*
 * Describes the WelleTec Web Access web feature: its prerequisites, which include IIS and
 * PowerShell 2, the RWA MSI feature on the shared installer task, and its IIS configuration and
 * deconfiguration. The configuration and deconfiguration overrides first add whatever WebFeature
 * contributes, then their own task.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
	internal class RWAFeature : WebFeature
	{
		private class ConfigTask : WebAppConfigTask
		{
			private readonly string ownerName;

			public ConfigTask(string ownerName)
			{
				this.ownerName = ownerName;
				base.ExpectedRunDuration = TimeSpan.FromSeconds(60.0);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				// Any nonzero WebAppConfigurationMode skips IIS configuration entirely.
				if (base.Manager.Settings.WebAppConfigurationMode != 0)
				{
					return;
				}
				feedback.Message = RWAFeature.loc.Get("ProgressMessage", "Configuring WebClient");
				feedback.Progress.ExpectedDuration = base.ExpectedRunDuration;
				try
				{
					// The IIS step reports whether a reboot is needed. If it throws,
					// IsRebootRequired is not set here, and the error is stored as non-critical
					// under the feature name so setup continues.
					base.IsRebootRequired = IISConfig.ConfigureRWA(base.Manager.Settings.InstallFolder, base.Manager.Settings.IsUpgrade, base.Manager.Log);
				}
				catch (Exception ex)
				{
					Exception item = WebAppConfigTask.GenerateNonCriticalError(ex, this.ownerName);
					base.Manager.NonCriticalErrors.Add(item);
				}
			}
		}

		private class DeconfigTask : WebAppConfigTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = RWAFeature.loc.Get("UninstallProgressMessage", "Deconfiguring Welletec Web Access");
				// Deconfiguration has no mode check and no error handling, so an IIS failure here
				// propagates out of the task.
				IISConfig.DeconfigureRWA(base.Manager.Settings.InstallFolder, base.Manager.Log);
			}
		}

		private const string MsiFeatureName = "RWA";

		private static readonly Localizer loc = new Localizer();

		public RWAFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{3415C40C-E6A3-4e09-9E07-F9436E8E8A30}"), parent, siblings)
		{
			base.Name = RWAFeature.loc.Get("Name", "WelleTec Web Access");
			base.Description = RWAFeature.loc.Get("Description", "A web-based WelleTec client that provides send and receive functionality and the ability to manage WelleTec documents.");
			base.CommandLineName = RWAFeature.loc.Get("CommandLineName", "RWA");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
			tasks.AddOnce(SharedTasks.Get<RequireIIS>());
			tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToInstall.Add("RWA");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToRemove.Add("RWA");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The base tasks are queued before this feature's ConfigTask, so they come first in
			// the collection.
			base.AddConfigurationTasks(tasks);
			// Passing Name gives the task the ownerName that labels a caught IIS error.
			tasks.AddOnce(SharedTasks.Get<ConfigTask>(base.Name));
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			base.AddDeconfigurationTasks(tasks);
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}
	}
}
