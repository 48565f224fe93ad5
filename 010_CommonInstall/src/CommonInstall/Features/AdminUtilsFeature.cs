/*
 * Describes one installable feature to the task wizard: its localized name, description and
 * command-line name, and the tasks it queues in each phase. Preparation queues prerequisite
 * runtime and component tasks. Installation and uninstallation both go through the shared MSI
 * install task, adding this feature's MSI name to its install or remove list. Configuration writes
 * the common registry settings. Every task is fetched from SharedTasks and queued with AddOnce
 * rather than built here.
 */
using System;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Tools.Localization;

namespace CommonInstall.Features
{
	internal class AdminUtilsFeature : Feature
	{
		/// <summary>
		/// Feature name handed to the shared MSI task's install and remove lists; it is separate
		/// from the localized command-line name "AdminUtils".
		/// </summary>
		private const string MsiFeatureName = "AdminTools";

		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// The fixed GUID is what identifies this feature to the base class. Each loc.Get key is
		/// paired with an English default string.
		/// </summary>
		public AdminUtilsFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{54FC6323-4D86-413d-84E3-5C952C2AD93A}"), parent, siblings)
		{
			this.Name = loc.Get("Name", "Administrative Utilities");
			this.Description = loc.Get("Description", "A collection of administrative tools, including Enterprise Fax Reporter. These tools are not Windows certified.");
			this.CommandLineName = loc.Get("CommandLineName", "AdminUtils");
		}

		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			// .NET is requested through GetAccumulatedMinimum with 4.5 as the minimum, whereas the
			// other prerequisites are fetched with a plain Get.
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
			tasks.AddOnce(SharedTasks.Get<InstallMdac>());
			tasks.AddOnce(SharedTasks.Get<InstallCrystalReports>());
			tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());
		}

		protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
		{
			// This is the shared InstallWelleTec task, so each feature adds its MSI feature name
			// to one run instead of starting its own.
			var task = SharedTasks.Get<InstallWelleTec>();
			task.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(task);

			tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}

		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		/// <summary>
		/// Removal mirrors installation: the MSI name goes on the shared task's remove list instead
		/// of its install list, and no other task is queued.
		/// </summary>
		protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var task = SharedTasks.Get<InstallWelleTec>();
			task.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(task);
		}

		#region Tasks

		private class ConfigTask : CommonInstallTask
		{
			/// <summary>
			/// base.OnRun runs first, then the common registry values are written from the
			/// installer settings' install folder and language, logging to the manager's log.
			/// </summary>
			protected override void OnRun(TaskWizard.ITaskFeedback feedback)
			{
				base.OnRun(feedback);

				feedback.Message = loc.Get("ProgressMessageRegistry", "Configuring Administrative tools registry");
				RegistryConfig.CreateCommon(Manager.Settings.InstallFolder, Manager.Settings.Language, Manager.Log);
			}
		}

		private class InstallTask : MyMsiInstallTask
		{
			/// <summary>
			/// Does nothing here; the task is queued only to share the base MSI task's setup, and
			/// the MSI work itself is done through InstallWelleTec.
			/// </summary>
			protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
			{
			}
		}

		/// <summary>
		/// Empty abstract layer between MsiInstallTask and InstallTask.
		/// </summary>
		private abstract class MyMsiInstallTask : MsiInstallTask
		{
		}

		#endregion
	}
}
