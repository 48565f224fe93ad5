/*
 * Defines the installer feature for a TCP receiver component. In preparation it queues a Windows
 * Server check and a .NET 4.5 minimum. In installation and uninstallation it adds its installer
 * feature name to the shared install task's install or remove list. Configuration and
 * deconfiguration queue small tasks that report progress, and the uninstall task also deletes two
 * registry keys in the 64-bit view. Each phase method only queues work into the collection it is
 * given, and the tasks run later.
 */
using System;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.IO;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Features
{
	public class P2P_TCPReceiverFeature : Feature
	{
		/// <summary>
		/// Each Get pairs a localization key with the default text given beside it.
		/// </summary>
		static readonly Localizer loc = new Localizer();
		/// <summary>
		/// Feature name inside the shared installer package, written into the shared install task's
		/// install or remove list.
		/// </summary>
		const string MsiFeatureName = "RICReceiver_TCP";

		public P2P_TCPReceiverFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid(@"{117A6673-50F2-4C22-9C81-E71C0B376FF1}"), parent, siblings)
		{
			Name = loc.Get("Name", "RIC TCP Receiver");
			Description = loc.Get("Description", "Enables peer to peer communication via TCP through a firewall from HTTP proxy.");
			CommandLineName = loc.Get("CommandLineName", "RICTCP");
			AutoAddWithParent = false;
		}

		#region Generic phase sections
		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			#region Check if windows service pack is installed

			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

			#endregion

			#region Dotnet
			// Gives 4.5 as this feature's minimum .NET version through GetAccumulatedMinimum
			// rather than plain Get.
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			#endregion
		}
		
		protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<GetRicInformation>());

			// The InstallWelleTec task is shared, so adding the feature name here joins one
			// installer pass with other features instead of starting a new one.
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}
		
		protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}

		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());

			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			// Base deconfiguration tasks are queued before this feature's uninstall task.
			base.AddDeconfigurationTasks(tasks);

			tasks.AddOnce(SharedTasks.Get<UninstallTask>());
		}
		#endregion

		#region Tasks

		abstract class MyMsiInstallTask : MsiInstallTask
		{
			protected const string DisplayName = "WelleTec RIC TCP Receiver";
		}

        class ConfigTask : MyMsiInstallTask
        {
            static readonly Localizer loc = new Localizer();

            /// <summary>
            /// Only sets the progress text and makes no call on the msi helper.
            /// </summary>
            protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                feedback.Message = loc.Get("ProgressMessageInstalling", "Installing RIC TCP Receiver");
            }
        }


		class UninstallTask : MyMsiInstallTask
		{
			static readonly Localizer loc = new Localizer();

			protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageRemoving", "Removing RIC TCP Receiver");

				// Deletes the install subkey before its parent key, both in the 64-bit registry
				// view.
				RegUtilx64.Delete64bitRegKey("Software\\WELLETEC" + "\\" + "install");
				RegUtilx64.Delete64bitRegKey("Software\\WELLETEC");
			}
		}
		#endregion
	}
}
