/*
 * Parent feature for the web applications: it creates eight web subfeatures and, during
 * configuration, writes the common registry from the install folder and language.
 */
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using System;
using TaskWizard;

namespace CommonInstall.Features
{
	public class WebAppsFeature : Feature
	{
		private static readonly Localizer loc = new Localizer();

		public WebAppsFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{5C3EDD5C-78F3-4cf5-B4EE-3DA35D41592D}"), parent, siblings)
		{
			Name = loc.Get("Name", "Web Applications");
			Description = loc.Get("Description", "Web applications require Microsoft IIS.");

			// Create subfeatures
			this.SubFeatures.Add(new CertifiedDeliveryFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new WebEFMFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new RWAFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new WebClientFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new SharePointWebServiceFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new DashboardFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new WelleTecGalagaFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new WebReporterFeature(this, this.SubFeatures));
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// ConfigTask comes from SharedTasks, so every call to this method gets the task that
			// SharedTasks provides for that type.
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		// Tasks

		private class ConfigTask : CommonInstallTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageCommonRegistry", "Configuring common registry");
				// Makes the same CreateCommon call as the server-components ConfigTask, so the
				// common registry is written even when only web applications are configured.
				RegistryConfig.CreateCommon(Manager.Settings.InstallFolder, Manager.Settings.Language, Manager.Log);
			}
		}
	}
}
