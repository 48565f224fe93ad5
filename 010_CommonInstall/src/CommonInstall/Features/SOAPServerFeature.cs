/*
 * Defines the SOAP server web feature. Preparation queues the Windows Server, Visual C++ runtime
 * and IIS checks. Install and uninstall add the SOAPServer MSI feature name to the shared
 * InstallWelleTec task. Configuration first runs the inherited web setup, then requires a server,
 * then configures the SOAP server in IIS. Configuration failures become non-critical errors, but
 * deconfiguration errors are not caught here.
 */
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using System;
using System.IO;
using TaskWizard;

namespace CommonInstall.Features
{
	public class SOAPServerFeature : WebFeature
	{
		private static readonly Localizer loc = new Localizer();
		/// <summary>
		/// One name serves three purposes: it is added to the MSI install list, added to the MSI
		/// removal list, and used as the default command-line name.
		/// </summary>
		private const string MsiFeatureName = "SOAPServer";

		public SOAPServerFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{0ED5C8CF-F1D3-4f15-B96C-03EB57F0B55F}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec SOAP Server");
			Description = loc.Get("Description", "Provides web-based print-to-fax functionality from any computer with an internet connection.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			// Required windows features
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

			tasks.AddOnce(SharedTasks.Get<InstallVc2005>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

			// Make sure IIS is installed
			tasks.AddOnce(SharedTasks.Get<RequireIIS>());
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

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The base web configuration runs before the check for a WelleTec server and before
			// the SOAP setup.
			base.AddConfigurationTasks(tasks);

			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			// Name is passed as the constructor argument for ConfigTask, so a configuration
			// failure is reported under this feature's localized display name.
			tasks.AddOnce(SharedTasks.Get<ConfigTask>(new object[] { Name }));
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			base.AddDeconfigurationTasks(tasks);
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}

		// Tasks

		private class ConfigTask : WebAppConfigTask
		{
			/// <summary>
			/// Display name of the owning feature, used only to label the non-critical error built
			/// when IIS configuration throws.
			/// </summary>
			private readonly string ownerName;

			public ConfigTask(string ownerName)
			{
				this.ownerName = ownerName;
				this.ExpectedRunDuration = TimeSpan.FromSeconds(60);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				// The base run always happens, but IIS is touched only in Automatic mode; in any
				// other mode the task returns without configuring.
				if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
					return;

				feedback.Message = loc.Get("ProgressMessage", "Configuring SOAP server");
				feedback.Progress.ExpectedDuration = ExpectedRunDuration;

				try
				{
					IISConfig.ConfigureSOAPServer(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, Manager.Log);
				}
				catch (Exception ex)
				{
					// Catching here means a failed SOAP configuration does not stop the install:
					// the error is wrapped with ownerName and collected for later reporting.
					var exNonCritical = GenerateNonCriticalError(ex, ownerName);
					Manager.NonCriticalErrors.Add(exNonCritical);
				}
			}
		}

		private class DeconfigTask : WebAppConfigTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring SOAP Server");
				// There is no try block, so unlike configuration, an exception thrown here
				// propagates out of the task.
				IISConfig.DeconfigureSOAPServer(Manager.Settings.InstallFolder, Manager.Log);
			}
		}
	}
}
