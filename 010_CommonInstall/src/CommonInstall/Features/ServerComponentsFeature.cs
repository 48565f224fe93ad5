/*
 * Groups four server subfeatures under one parent and handles the setup they share. Configuration
 * fetches the service account and then writes the common and server-components registry. On the
 * local server it also starts the licensing service and fails if that service cannot be found.
 * After configuration, every service is started; after deconfiguration, every service is removed,
 * the registry is cleared and reserved TCP ports are released.
 */
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using System;
using System.Linq;
using System.Web;
using TaskWizard;

namespace CommonInstall.Features
{
	public class ServerComponentsFeature : Feature
	{
		private static readonly Localizer loc = new Localizer();

		public ServerComponentsFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{A9BA7D95-CFAE-4228-A448-02247BFFF767}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec Server Modules");
			Description = loc.Get("Description", "WelleTec server modules can be installed locally or remotely to provide scalability.");

			// Create subfeatures
			SubFeatures.Add(new ServerFeature(this, SubFeatures));
			SubFeatures.Add(new DocTransportFeature(this, SubFeatures));
			SubFeatures.Add(new WorkServerFeature(this, SubFeatures));
			SubFeatures.Add(new AlertingFeature(this, SubFeatures));
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The service account task is queued before ConfigTask, so the account is known before
			// the registry is written.
			tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddPostConfigurationTasks(TaskCollection tasks)
		{
			// Uses Add with a fresh instance rather than AddOnce with a SharedTasks instance.
			tasks.Add(new ServiceStartupTask());
		}

		protected override void AddPostDeconfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}

		// Tasks

		private class ConfigTask : CommonInstallTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageCommonRegistry", "Configuring common registry");
				RegistryConfig.CreateCommon(Manager.Settings.InstallFolder, Manager.Settings.Language, Manager.Log);

				feedback.Message = loc.Get("ProgressMessageServerRegistry", "Configuring server registry");
				// Common registry is written first, then the server-components entries that carry
				// the server name.
				RegistryConfig.CreateServerComponentsCommon(Manager.Settings.InstallFolder, Manager.Settings.WelleTecServerName, Manager.Log);

				// If this is the local server, start the licensing service.
				if (Manager.IsLocalServer)
				{
					feedback.Message = loc.Get("ProgressMessageStartLicensingService", "Starting licensing service.");

					// The match is an exact string comparison on ExeFile. SingleOrDefault returns
					// null when no service matches and throws when more than one does.
					var licensingService = InstalledProcessController.GetInstalledServices(Manager.Settings.WelleTecServerName).SingleOrDefault(process => process.ExeFile == "LicensingServer.exe");

					// A missing licensing service throws out of OnRun, so unlike the port cleanup
					// below, the failure is not downgraded to a warning.
					if (licensingService != null)
						licensingService.Start(false, TimeSpan.FromMinutes(1));
					else
						throw new Exception(loc.Get("ErrorMessageStartingLicensingService", "Unable to find the licensing service.  It may not be installed."));
				}
			}
		}

		private class RemovalTask : CommonInstallTask
		{
			public RemovalTask()
			{
				this.ExpectedRunDuration = TimeSpan.FromMinutes(5);
			}
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageRemovingServices", "Removing services");
				feedback.Progress.ExpectedDuration = ExpectedRunDuration;
				// The same five-minute value shown as the expected progress duration is passed to
				// RemoveAll.
				ServicesConfig.RemoveAll(String.Empty, ExpectedRunDuration, Manager.Log);
				RegistryConfig.RemoveServerComponentsCommon(Manager.Log);
				// Unreserve ports we reserved for SnmpServer restriction
				try
				{
					// A failure here is only logged as a warning; by this point the services and
					// registry have already been removed.
					ReservedPorts.Unreserve(Manager.Log);
				}
				catch (Exception ex)
				{
					Manager.Log.Warning(String.Format(loc.Get("UnreservePortsErrorLog", "Unable to unreserve TCP ports: {0}"), ex.Message));
				}
			}
		}

		private class ServiceStartupTask : CommonInstallTask
		{
			public ServiceStartupTask()
			{
				this.ExpectedRunDuration = TimeSpan.FromMinutes(5);
			}
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageStartingServices", "Starting services");
				feedback.Progress.ExpectedDuration = ExpectedRunDuration;
				// Uses the same five-minute value for both the reported duration and StartAll, as
				// RemovalTask does.
				ServicesConfig.StartAll(String.Empty, ExpectedRunDuration, Manager.Log);
			}
		}
	}
}
