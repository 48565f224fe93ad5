/*
 * Adds the FaxUtil client as a feature of the shared package. Install and uninstall add its MSI
 * feature name to the shared package task. Configuration requires a server and then writes the
 * registry settings. Deconfiguration deletes the client's Start menu shortcut.
 */
using System;
using System.IO;

using CommonInstall.Tasks;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;

using Microsoft.Win32;
using WelleTec.Install;
using WelleTec.Tools.Processes;

using TaskWizard;

namespace CommonInstall.Features
{
	public class FaxUtilFeature : Feature
	{
		static readonly Localizer loc = new Localizer();

		public FaxUtilFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{0B9F3340-B367-43bd-94A6-5C0198711AF9}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec FaxUtil");
			Description = loc.Get("Description", "A 32-bit WelleTec client that provides send and receive functionality and the ability to manage WelleTec documents.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
		}

		// Things that must be done in the parent walk
		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}

		// Things that must be done in the elevation walk
		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			// Install and uninstall add the same name to separate lists on the instance returned
			// by SharedTasks.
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
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}

		class ConfigTask : CommonInstallTask
		{
			static readonly Localizer loc = new Localizer();

			/// <summary>
			/// The second argument is the inverse of Settings.IsClientOnlyMsi, so it is true only
			/// when that flag is false.
			/// </summary>
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = loc.Get("ProgressMessage", "Configuring FaxUtil registry");
				RegistryConfig.CreateFaxUtil(
					Manager.Settings.WelleTecServerName,
					!Manager.Settings.IsClientOnlyMsi,
					Manager.Log);
			}
		}

		// Removing the shortcuts and any associated specific configuration or cleanup
		class RemovalTask : CommonInstallTask
		{
			static readonly Localizer loc = new Localizer();

			/// <summary>
			/// Looks for the shortcut in the current user's Programs folder and in the all-users
			/// CommonPrograms folder, under the same subfolder, and deletes it where it exists. A
			/// missing file in either place is skipped without error.
			/// </summary>
			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = loc.Get("ProgressMessage", "DeConfiguring FaxUtil Shortcuts");
				string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), @"AlraVia\WelleTec FaxUtil.lnk");
				if (File.Exists(file))
				{
				    File.Delete(file);
				}

				file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), @"AlraVia\WelleTec FaxUtil.lnk");
				if (File.Exists(file))
				{
                    File.Delete(file);
				}
			}
		}

		/// <summary>
		/// Serves both as the default command-line name and as the feature name passed to the
		/// shared package task, so the two match unless localization overrides the command-line
		/// name.
		/// </summary>
		const string MsiFeatureName = "FaxUtil";

	}
}
