/*
 * Defines the RIC HTTP receiver feature, with AutoAddWithParent off, which maps to the MSI feature
 * RICReceiver_HTTP. Preparation requires a Windows server, .NET 4.5 at minimum, IIS and PowerShell
 * 2. Installation queues GetRicInformation before the InstallWelleTec task, and uninstall adds the
 * MSI feature to that task's remove list. Configuration queues ConfigTask, which sets a progress
 * message. Deconfiguration queues the base tasks and then UninstallTask, which deletes one
 * registry key through both RegistryUtil.Delete and RegUtilx64.Delete64bitRegKey.
 */
using System;
using TaskWizard;
using CommonInstall.Tasks;
using WelleTec.Tools.Localization;
using WelleTec.Install;
using Fax.WindowsInstaller;

namespace CommonInstall.Features
 {
    #region Feature classes
    //=================================================================================
    public class P2P_HTTPReceiverFeature : Feature
    {
        #region Constructors
        const string MsiFeatureName = "RICReceiver_HTTP";
        public P2P_HTTPReceiverFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{E794A6AA-6CFB-4C52-84D1-3B978A293D46}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "RIC HTTP Receiver");
            this.Description = loc.Get("Description", "Enable Peer To Peer communication via HTTP through a firewall proxy to TCP Receiver OR directly on WelleTec server.");
            this.CommandLineName = loc.Get("CommandLineName", "RICHTTP");

            this.AutoAddWithParent = false;
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());  // a.k.a. IISCommonFeature
            tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());

        }
        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<GetRicInformation>()); // Get this early so the task is considered completed
            InstallWelleTec installWelleTecTask = SharedTasks.Get<InstallWelleTec>();

            installWelleTecTask.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(installWelleTecTask);
        }

        protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec installWelleTecTask = SharedTasks.Get<InstallWelleTec>();

            installWelleTecTask.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(installWelleTecTask);
        }

        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }
        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            base.AddDeconfigurationTasks(tasks);
            // The base deconfiguration tasks are queued ahead of UninstallTask.
            tasks.AddOnce(SharedTasks.Get<UninstallTask>());
        }
        #endregion
        #region Localization
        private static readonly Localizer loc = new Localizer();
        #endregion
        #region Private MyMsiInstallTask class
        /// <summary>
        /// Common abstract base for the two nested tasks. It supplies only the DisplayName constant
        /// on top of MsiInstallTask.
        /// </summary>
        private abstract class MyMsiInstallTask : MsiInstallTask
        {
            protected const string DisplayName = "WelleTec RIC HTTP Receiver";
        }
        #endregion

        #region Private ConfigTask class
        private class ConfigTask : MyMsiInstallTask
        {
            protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
            {
                feedback.Message = loc.Get("ProgressMessageInstalling", "Installing P2P HTTP Receiver");

            }
        }
        #endregion

        #region Private UninstallTask class
        private class UninstallTask : MyMsiInstallTask
        {
            protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
            {
                feedback.Message = loc.Get("ProgressMessageRemoving", "Removing RIC HTTP Receiver");
                // Both helpers delete the same key. RegistryUtil takes the path with the \HKLM
                // prefix, while Delete64bitRegKey takes the path relative to HKLM.
                WelleTec.Tools.Registry.RegistryUtil.Delete(@"\HKLM\Software\AlraVia\ORCA");
                WelleTec.Tools.Registry.RegUtilx64.Delete64bitRegKey(@"Software\AlraVia\ORCA");
            }
        }
        #endregion
    }
    #endregion
}
