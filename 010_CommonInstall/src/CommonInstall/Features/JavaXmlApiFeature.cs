/*
 * Describes the Java/XML API web feature: its prerequisites, the JavaXML MSI feature it adds to or
 * removes from the shared installer task, and its IIS, file and registry configuration. Each
 * Add*Tasks override contributes tasks obtained from SharedTasks through AddOnce, so a task that
 * several features need is queued once. The feature is not added automatically with its parent.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
	public class JavaXmlApiFeature : WebFeature
	{
		private class ConfigTask : WebAppConfigTask
		{
			private static readonly Localizer loc = new Localizer();

			private readonly string ownerName;

			public ConfigTask(string ownerName)
			{
				this.ownerName = ownerName;
				base.ExpectedRunDuration = TimeSpan.FromSeconds(60.0);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				// Any nonzero WebAppConfigurationMode skips every step of this task, including the
				// file and registry steps below.
				if (base.Manager.Settings.WebAppConfigurationMode != 0)
				{
					return;
				}
				feedback.Message = JavaXmlApiFeature.ConfigTask.loc.Get("ProgressMessage", "Configuring Java/XML API");
				feedback.Progress.ExpectedDuration = base.ExpectedRunDuration;
				// An IIS failure is stored as a non-critical error labelled with the feature name,
				// so setup continues to the file and registry steps. Exceptions from those later
				// steps are not caught here.
				try
				{
					IISConfig.ConfigureJavaXML(base.Manager.Settings.InstallFolder, base.Manager.Settings.IsUpgrade, base.Manager.Log);
				}
				catch (Exception ex)
				{
					Exception item = WebAppConfigTask.GenerateNonCriticalError(ex, this.ownerName);
					base.Manager.NonCriticalErrors.Add(item);
				}
				feedback.Message = JavaXmlApiFeature.ConfigTask.loc.Get("ProgressMessage", "Configuring Java/XML files");
				FileConfig.ConfigureJavaXML(base.Manager.Settings.InstallFolder, base.Manager.Log);
				RegistryConfig.CreateJAVA_XML(base.Manager.Settings.InstallFolder, base.Manager.Settings.ServiceAccount, base.Manager.Settings.IsUpgrade, base.Manager.Log);
			}
		}

		private class DeconfigTask : WebAppConfigTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				// Unlike configuration, this runs whatever the WebAppConfigurationMode is, and it
				// lets any IIS error propagate.
				base.OnRun(feedback);
				feedback.Message = JavaXmlApiFeature.loc.Get("UninstallProgressMessage", "Deconfiguring Java XML");
				IISConfig.DeconfigureJavaXML(base.Manager.Settings.InstallFolder, base.Manager.Log);
			}
		}

		private const string MsiFeatureName = "JavaXML";

		private static readonly Localizer loc = new Localizer();

		public JavaXmlApiFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{71B3F1D3-CA3B-4960-B768-7242FAA4CB9B}"), parent, siblings)
		{
			base.Name = JavaXmlApiFeature.loc.Get("Name", "Java/XML API");
			base.Description = JavaXmlApiFeature.loc.Get("Description", "The WelleTec Java/XML application-programming interface. Requires an installation of Microsoft Internet Information Server on the WelleTec server.");
			base.CommandLineName = JavaXmlApiFeature.loc.Get("CommandLineName", "JavaXML");
			base.AutoAddWithParent = false;
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
			tasks.AddOnce(SharedTasks.Get<RequireIIS>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			// The MSI feature is added to the list of the instance that SharedTasks.Get returns
			// before that instance is queued, so features from several callers can share one
			// installer run.
			installWelleTec.MsiFeaturesToInstall.Add("JavaXML");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToRemove.Add("JavaXML");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The feature name becomes the task's ownerName, which labels a caught IIS error.
			tasks.AddOnce(SharedTasks.Get<ConfigTask>(base.Name));
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}
	}
}
