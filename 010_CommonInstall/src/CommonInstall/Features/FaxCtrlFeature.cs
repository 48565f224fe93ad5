/*
 * Installs the print-to-fax client as a feature of the shared package, plus a separate 64-bit
 * print processor MSI on 64-bit systems, and owns two child features. On install, the elevated
 * walk queues the 64-bit task before the shared package task; on uninstall it queues it after.
 * Configuration sets up the driver, the registry and the printer, then starts fax control unless
 * modifying. Deconfiguration runs the base tasks and then removes the registry settings.
 */
using System;
using System.IO;
using System.ServiceProcess;

using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using TaskWizard;

namespace CommonInstall.Features
{
    class FaxCtrlFeature : Feature
    {
		static readonly Localizer loc = new Localizer();

		public FaxCtrlFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{7F41F5DC-5353-4a67-A9BE-19BD49566B50}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec Print Driver");
			Description = loc.Get("Description", "Provides print-to-fax functionality. Not recommended on WelleTec servers.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
			// child features
			SubFeatures.Add(new eDocsOMExtenderFeature(this, SubFeatures));
			SubFeatures.Add(new AdobeReaderHelperFeature(this, SubFeatures));
		}

		// Things that must be done in the parent walk
		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}

		// Things that must be done in the configuration walk
		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		// Things that must be done in the deconfiguration walk
		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			base.AddDeconfigurationTasks(tasks);
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}

		// Things that must be done in the elevation walk
		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			// The print processor package is queued only on 64-bit systems, and it comes ahead of
			// the shared package task.
			if (InstallEnvironment.Is64Bit)
                tasks.AddOnce(SharedTasks.Get<Install64Task>());

			// The feature name goes into the list on the task instance from SharedTasks, the same
			// call the other features in this namespace make.
			InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
			install.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(install);
		}

		// Things that must be done in the elevation walk
		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
			install.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(install);

			// On removal the order is reversed: the shared package task is queued before the
			// 64-bit print processor removal.
			if (InstallEnvironment.Is64Bit)
                tasks.AddOnce(SharedTasks.Get<Uninstall64Task>());
		}

		class ConfigTask : CommonInstallTask
		{
			static readonly Localizer loc = new Localizer();

			/// <summary>
			/// The steps run in order: printer driver, then registry with the server name and
			/// install folder, then the printer for that server. Starting fax control is skipped
			/// when Settings.IsModify is set.
			/// </summary>
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = loc.Get("ProgressMessage", "Configuring printer driver");
				InstallServicesConfig.ConfigurePrinterDriver(
					Manager.Settings.InstallFolder,
					Manager.Log);

				feedback.Message = loc.Get("ProgressMessage", "Configuring fax control registry");
				RegistryConfig.CreateFaxCtrl(
					Manager.Settings.WelleTecServerName,
					Manager.Settings.InstallFolder,
					Manager.Log);

				feedback.Message = loc.Get("ProgressMessageCreatePrinter", "Creating fax control printer");
				ClientInstallConfig.CreateFaxCtrlPrinter(
					Manager.Settings.WelleTecServerName,
					Manager.Log);

				if (!Manager.Settings.IsModify)
				{
					feedback.Message = loc.Get("ProgressMessageCreateIcon", "Starting fax control");
					ClientInstallConfig.StartFaxCtrl(Manager.Log);
				}
			}
		}

		class DeconfigTask : CommonInstallTask
		{
			static readonly Localizer loc = new Localizer();

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = loc.Get("ProgressMessageRemoval", "Removing fax control");
				RegistryConfig.RemoveFaxCtrl(Manager.Log);
			}
		}

		abstract class MyMsiInstall64Task : MsiInstallTask
		{
			protected const string DisplayName = "WelleTec 64-bit Print Processor";
		}

		class Install64Task : MyMsiInstall64Task
		{
			static readonly Localizer loc = new Localizer();

			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageInstalling", "Installing 64-bit Print Processor");

				msi.SetLogging(
					Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
					Path.Combine(Path.GetTempPath(), "WelleTec_Print_Processor_x64.log"), MsiWrapper.LogAttributes.None);

				string msiFile = Manager.LocateSourceFile("WelleTec Print Processor x64.msi");
				// INSTALLDIR and RUNBYWELLETECSETUP=1 are appended to the properties the base task
				// passed in.
				properties +=
					MsiHelper.EasyProperty("INSTALLDIR", Manager.Settings.InstallFolder) +
					MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);

				msi.InstallProduct(DisplayName, msiFile, properties);
			}
		}

		class Uninstall64Task : MyMsiInstall64Task
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				// Does nothing when no product with the print processor upgrade code is found;
				// otherwise only the first match is removed. The literal property has spaces on
				// both sides, so it stays separate from the text already in properties.
				Guid[] prodcutList =
					msi.EnumRelatedProducts(DisplayName, WelleTec.Tools.Configuration.ProductInfo.PrintProcessorx64UpgradeCode);
				if (prodcutList.Length > 0)
				{
					feedback.Message = loc.Get("ProgressMessageRemoving", "Removing 64-bit Print Processor");
					properties += " RUNBYWELLETECSETUP=1 ";
					msi.RemoveProduct(DisplayName, prodcutList[0], properties);
				}
			}
		}

		const string MsiFeatureName = "FaxCtrl";
    }
}
