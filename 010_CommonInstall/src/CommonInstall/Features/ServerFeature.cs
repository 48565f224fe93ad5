/*
 * Installs and configures the core server feature, which has two subfeatures. Preparation queues a
 * long list of prerequisites: Windows Server, .NET 4.5 or later, Visual C++ runtimes, MDAC, MSMQ,
 * PowerShell, SQL Server preparation and TCP port reservation. It ends with InstallTask, which
 * deletes the EWS config file. Configuration runs in order: service account, database, license
 * activation and finally ConfigTask, which writes registry values and services. The license
 * activation and deactivation tasks are loaded by type name. Deconfiguration deactivates the
 * license; post-deconfiguration runs the base tasks first and then removes the EWS connector and
 * the server registry.
 */
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TaskWizard;

namespace CommonInstall.Features
{
	public class ServerFeature : Feature
	{
		private static readonly Localizer loc = new Localizer();
		/// <summary>
		/// Name of the feature in the WelleTec MSI; it must match that package, since install and
		/// removal both use it.
		/// </summary>
		private const string MsiFeatureName = "Server";

		public ServerFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{3E355EDF-D7E0-46cb-95DC-B6F5A245D9F9}"), parent, siblings)
		{
			Name = loc.Get("Name", "Server Module");
			Description = loc.Get("Description", "Provides core WelleTec Server functionality.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
			CanExistWithoutChildren = true;

			// Create subfeatures
			this.SubFeatures.Add(new JavaXmlApiFeature(this, this.SubFeatures));
			this.SubFeatures.Add(new EDCFeature(this, this.SubFeatures));
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			// Required windows features
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

			// Make sure dot net is recent installed
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version("4.5")));

			// Make sure VC 2008 is installed
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

			// Make sure MDAC is installed
			tasks.AddOnce(SharedTasks.Get<InstallMdac>());

			// Make sure MSMQ is installed
			tasks.AddOnce(SharedTasks.Get<InstallMsmq>());

			// Make sure PowerShell is installed
			tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());

			// Prepares SQL
			tasks.AddOnce(SharedTasks.Get<PrepareSqlServer>());

			// Reserve TCP ports
			tasks.AddOnce(SharedTasks.Get<ReservePorts>());

			// InstallTask is queued with the preparation tasks rather than in
			// AddInstallationTasks, so the config-file deletion happens in that phase.
			tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}
		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			// All features share one InstallWelleTec task and each adds its own MSI feature name
			// to it, so the package runs once for all of them.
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

		// This method must be here to work around the fact that the DLLs CommonInstall.Activation and CommonInstall.Tasks depend on each other.
		private static Type GetCommonInstallActivationType(string typeName)
		{
			// The lookup first tries the running assembly and passes false, so a missing type
			// yields null instead of an exception. The fallback loads CommonInstall.Activation by
			// name and passes true, so a type that is still missing throws. For example,
			// "CommonInstall.Activation.Tasks.LicenseActivation" is found in whichever of the two
			// assemblies defines it.
			var result = Assembly.GetExecutingAssembly().GetType(typeName, false);

			if (result == null)
				result = Assembly.Load("CommonInstall.Activation").GetType(typeName, true);

			return result;
		}
		
		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());
			tasks.AddOnce(SharedTasks.Get<ConfigureDatabase>());
			// Uses the non-generic Get(Type) overload because the activation type is resolved only
			// at run time.
			tasks.AddOnce(SharedTasks.Get(GetCommonInstallActivationType("CommonInstall.Activation.Tasks.LicenseActivation")));

			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get(GetCommonInstallActivationType("CommonInstall.Activation.Tasks.LicenseDeactivation")));
		}

		protected override void AddPostDeconfigurationTasks(TaskCollection tasks)
		{
			// Base post-deconfiguration tasks are queued before DeconfigTask.
			base.AddPostDeconfigurationTasks(tasks);
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}

		// Tasks

		private class InstallTask : MyMsiInstallTask
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				// This override calls only the EWS config-file deletion; the IsUpgrade flag is
				// passed along to it.
				InstallServicesConfig.DeleteEWSConfigFile(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, Manager.Log);
			}
		}

		abstract private class MyMsiInstallTask : MsiInstallTask
		{
			protected const string DisplayName = "WelleTec EWS Connector";
		}

		private class ConfigTask : CommonInstallTask
		{
			/// <summary>
			/// This Localizer hides the feature-level loc, so the strings in OnRun are looked up
			/// through this instance.
			/// </summary>
			private static readonly Localizer loc = new Localizer();

			public ConfigTask()
			{
				this.ExpectedRunDuration = TimeSpan.FromSeconds(30);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessage", "Configuring server");
				feedback.Progress.ExpectedDuration = ExpectedRunDuration;

				InstallServicesConfig.ConfigurePrinterDriver(Manager.Settings.InstallFolder, Manager.Log);
				// The comparison is an exact match, so the SNMP service restriction is configured
				// only on Windows2012 and skipped on every other version.
				if (Manager.Environment.Windows == WindowsVersion.Windows2012)
				{
					InstallServicesConfig.ConfigureSnmpServiceRestriction(Manager.Settings.InstallFolder, Manager.Log);
				}

				feedback.Progress.Message = loc.Get("ProgressMessageConnectionStrings", "Configuring server connection strings");
				// Connection strings are written before the server registry, which is built from
				// install folder, account, names, GUIDs and language.
				RegistryConfig.CreateServerConnectionStrings(Manager.Settings.SqlConnectionStringInfo, Manager.Log);

				feedback.Progress.Message = loc.Get("ProgressMessageRegistry", "Configuring server registry");
				RegistryConfig.CreateServer(Manager.Settings.InstallFolder, Manager.Settings.ServiceAccount,
					Manager.Settings.WelleTecServerName, Manager.Settings.ServerGuid, Manager.Settings.CollectiveGuid, Manager.Settings.Language,
					Manager.Settings.IsUpgrade, Manager.Log);

				feedback.Progress.Message = loc.Get("ProgressMessageRegisterWithEFM", "Registering server with EFM");
				// Registration uses this machine's name rather than the configured server name.
				RegistryConfig.RegisterServerWithEFM(Environment.MachineName, Manager.Log);

				feedback.Progress.Message = loc.Get("ProgressMessageServices", "Creating server services");
				// ServiceAccountChanged and ExistingVersion are passed so the service setup can
				// act on upgrades and account changes.
				InstallServicesConfig.ConfigureServer(Manager.Settings.InstallFolder, Manager.Settings.ServiceAccount,
					Manager.Settings.ServiceAccountChanged, Manager.Settings.IsUpgrade, Manager.Settings.ExistingVersion, Manager.Log);

				feedback.Progress.Message = loc.Get("ProgressMessageIntegrationService", "Configuring Integration service");
				InstallServicesConfig.ConfigureProduction(Manager.Settings.IsUpgrade, Manager.Log);

				feedback.Progress.Message = loc.Get("ProgressMessageSapServices", "Configuring SAP service");
				InstallServicesConfig.ConfigureSap(Manager.Settings.IsUpgrade, Manager.Log);

				// On upgrade, removes the Lorvidex folders from both the per-user and the all-users
				// Programs menus; failures are collected as non-critical errors.
				if (Manager.Settings.IsUpgrade)
				{
					var ctx = new Uninstall.ContextInfo(Manager.Log, false);
					Uninstall.DeleteFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Lorvidex"), ctx, Manager.NonCriticalErrors, Manager.Log);
					Uninstall.DeleteFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Lorvidex"), ctx, Manager.NonCriticalErrors, Manager.Log);
				}

				// Path.Combine joins the base registry key and "FaxServer" with a backslash,
				// giving the subkey path under the product's base key.
				string faxServerKey = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), "FaxServer");
				// These two values are written on every configuration run, including upgrades, so
				// any existing values are overwritten.
				RegistryUtil.SetValue(faxServerKey, "NOTIFYMSG_12", "Outgoing fax from ~1 needs approval.");

				RegistryUtil.SetValue(faxServerKey, "AllowedDialingDigits", "0123456789(-)/\\,ABCDEFGHIJKLMNWTP;!#* {}@.&+");
			}
		}

		private class DeconfigTask : CommonInstallTask
		{
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageRemoval", "Removing server");
				InstallServicesConfig.RemoveEWSConnector(Manager.Log);
				// The EWS connector is removed before the server registry.
				RegistryConfig.RemoveServer(Manager.Settings.InstallFolder, Manager.Log);
			}
		}
	}
}
