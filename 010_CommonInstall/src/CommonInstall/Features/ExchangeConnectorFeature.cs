/*
 * Installs, configures and removes the Exchange connector as its own MSI package, rather than as a
 * feature of the shared package. The feature class only queues tasks for each walk: prerequisites
 * in preparation, InstallTask or UninstallTask in the elevated walk, and ConfigTask in
 * configuration. On upgrade, InstallTask backs up settings, removes the related product and
 * deletes leftover files before installing. ConfigTask then either runs the connector executable's
 * upgrade switches, or configures the service and runs the executable with /c.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;

using TaskWizard;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using Microsoft.Win32;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Processes;

using WelleTec.Tools.Localization;

namespace CommonInstall.Features
{
	public class ExchangeConnectorFeature : Feature
	{
		static readonly Localizer loc = new Localizer();

		public ExchangeConnectorFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{4BB799C8-7794-4df2-9DC3-F69EF20C9164}"), parent, siblings)
        {
			Name = loc.Get("Name", "Exchange Connector");
			Description = loc.Get("Description", "The WelleTec Connector for Exchange 2007 and later.");
			CommandLineName = loc.Get("CommandLineName", "ExchangeConnector");
		}

		/// <summary>
		/// Checks or installs the prerequisites: a 64-bit server OS, three VC runtimes, .NET and
		/// Exchange. .NET is requested through GetAccumulatedMinimum with 4.5 rather than a plain
		/// Get, so the request carries a minimum version.
		/// </summary>
		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
			tasks.AddOnce(SharedTasks.Get<RequireWindows64bit>());

			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>
				());
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			tasks.AddOnce(SharedTasks.Get<RequireExchange>());
		}


		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<UninstallTask>());
		}

		class ConfigTask : CommonInstallTask
		{
			/// <summary>
			/// Runs in the configuration walk, after InstallTask has put RFExchConn.exe in the
			/// ExchangeConnector subfolder of the install folder. IsUpgrade picks the branch. An
			/// upgrade only runs the executable with /upgrade and then /addcpl. A fresh install
			/// first configures the service from the account settings and then runs the executable
			/// with /c.
			/// </summary>
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				if (Manager.Settings.IsUpgrade) // If upgrading then call upgrade on EC
				{
					feedback.Message = loc.Get("ProgressMessageRegistryEC", "Upgrading Exchange Connector");
					string sExecutable = Path.Combine(Manager.Settings.InstallFolder, @"ExchangeConnector\RFExchConn.exe");
					new Processes().LaunchInstall(sExecutable, "/upgrade", new int[] { 999 });
					new Processes().LaunchInstall(sExecutable, "/addcpl", new int[] { 999 });
				}
				else
				{
					feedback.Message = loc.Get("ProgressMessageRegistryEC", "Configuring Exchange Connector");
					InstallServicesConfig.ConfigureExchangeConnector(
					Manager.IsLocalServer,
					Manager.Settings.InstallFolder,
					Manager.Settings.ServiceAccount,
					Manager.Settings.ServiceAccountChanged,
					Manager.Settings.IsUpgrade,
					Manager.Log);

					string sExecutable = Path.Combine(Manager.Settings.InstallFolder, @"ExchangeConnector\RFExchConn.exe");
					new Processes().LaunchInstall(sExecutable, "/c", new int[] { 999 });
				}

				// Both branches end here: the connector service instance is built and its failure
				// actions are updated with null.
				WelleTecServiceInfos infos = new WelleTecServiceInfos();
				ServiceInfo info = infos.CreateServiceInstance(ProductInfo.Service.ExchangeConnector, 0);
				info.UpdateFailureActions(null);
			}
		}

		abstract class MyMsiInstallTask : MsiInstallTask
		{
			protected const string DisplayName = "WelleTec Exchange Connector";
		}

		class InstallTask : MyMsiInstallTask
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageInstallingEC", "Installing Exchange Connector");
				// On upgrade the old installation is cleared first: settings backup, removal of
				// the related product, a ten-second wait, then deletion of files left by older
				// layouts.
				if (Manager.Settings.IsUpgrade)
				{
					feedback.Message = loc.Get("ProgressMessagebackupCurrentEC", "backing up current Exchange Connector");
					try
					{
						// The backup tool comes from the setup source, not the install folder. The
						// install folder is wrapped in quotes so that a path with spaces stays one
						// argument. Any exception is logged and setup continues.
						string backupExecutable = Manager.LocateSourceFile("BackupExchangeConnectorSettings.exe");
						string installFolder = Manager.Settings.InstallFolder;
						Manager.Log.Info($"Calling backup with '{installFolder}'");
						string arguments = $"\"{installFolder}\"";
						new Processes().LaunchInstall(backupExecutable, arguments, new int[] { 999 });
					}
					catch (Exception)
					{
						Manager.Log.Info("Failed to make backup of RFExchConn settings. Default settings will be used.");
					}

					feedback.Message = loc.Get("ProgressMessageRemovingPreviousEC", "Removing previous Exchange Connector");
					// Looks up installed products by the connector upgrade code. Only the first
					// match is removed, and nothing is removed when the list is empty.
					Guid[] previousProducts = msi.EnumRelatedProducts("WelleTec Connector for Exchange", WelleTec.Tools.Configuration.ProductInfo.ExchangeConnectorUpgradeCode);
					if (previousProducts.Length > 0)
					{
						msi.RemoveProduct(Name, previousProducts[0], MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1));
					}
					Thread.Sleep(10000);

					/*************************************************/
					/* remove the existing files for 8.2 and earlier */
					/*************************************************/
					try
					{
						// Deletes the Exchange2007 and Shared Files folders recursively and one
						// DLL from the install folder, each only if it exists. An exception from
						// any delete ends this block and the install goes on.
						string folder;
						folder = Path.Combine(Manager.Settings.InstallFolder, "Exchange2007");
						Manager.Log.Info($"Deleting Old Exchange Files {folder}");
						if (Directory.Exists(folder))
							Directory.Delete(folder, true);
						folder = Path.Combine(Manager.Settings.InstallFolder, "Shared Files");
						Manager.Log.Info($"Deleting Old Exchange Files {folder}");
						if (Directory.Exists(folder))
							Directory.Delete(folder, true);
						folder = Path.Combine(Manager.Settings.InstallFolder, "WelleTec.ITools1.dll");
						Manager.Log.Info($"Deleting Old Exchange Files {folder}");
						if (File.Exists(folder))
							File.Delete(folder);
					}
					catch (Exception)
					{
					}
				}

				// The MSI log goes to the temp folder and is verbose when Settings.Debug is set.
				msi.SetLogging(
					Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
					Path.Combine(Path.GetTempPath(), "WelleTec_Exchange_Connector_install.log"), MsiWrapper.LogAttributes.None);

				// INSTALLDIR below sets the same folder that ConfigTask and UninstallTask later
				// combine with ExchangeConnector\RFExchConn.exe.
				string msiFile = Manager.LocateSourceFile("WelleTec Exchange Connector.msi");
				// RUNBYWELLETECSETUP=1 marks the package as launched by this setup; it is also
				// passed on every removal.
				properties +=
					MsiHelper.EasyProperty("INSTALLDIR", Manager.Settings.InstallFolder) +
					MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);

				msi.InstallProduct(DisplayName, msiFile, properties);

			}

		}

		class UninstallTask : MyMsiInstallTask
		{
			/// <summary>
			/// RFExchConn.exe /uninstall runs first, while the executable is still in the install
			/// folder. The related product is removed afterwards, and as in InstallTask only the
			/// first match is removed.
			/// </summary>
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageRemovingEC", "Removing Exchange Connector");

				string sExecutable = Path.Combine(Manager.Settings.InstallFolder, @"ExchangeConnector\RFExchConn.exe");
				new Processes().LaunchInstall(sExecutable, "/uninstall", new int[] { 999 });

				msi.SetLogging(
					Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
					Path.Combine(Path.GetTempPath(), "WelleTec_Exchange_Connector_uninstall.log"), MsiWrapper.LogAttributes.None);

				Guid[] products = msi.EnumRelatedProducts("WelleTec Connector for Exchange", WelleTec.Tools.Configuration.ProductInfo.ExchangeConnectorUpgradeCode);
				if (products.Length > 0)
				{
					msi.RemoveProduct(Name, products[0], MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1));
				}
			}
		}
	}
}
