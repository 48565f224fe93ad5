/*
 * Defines the installer feature for the fax board drivers, which is not selected automatically
 * with its parent. Preparation queues a driver check, and install and uninstall add this feature's
 * MSI name to the shared install task's install or remove list. Configuration writes the settings,
 * config and OEM license files. Deconfiguration removes a shortcut, deletes the license file and
 * runs the driver package's Install.exe with -r.
 */
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Validation;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace CommonInstall.Features
{
    public class DialogicDriversFeature : Feature
    {
        protected static readonly Localizer loc = new Localizer();
        /// <summary>
        /// Name added to the shared install task's install or remove list; it has to match a
        /// feature in the MSI package.
        /// </summary>
        private const string MsiFeatureName = "DialogicHardware";

        #region Initialization
        public DialogicDriversFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{63B3DE1D-BB7D-4ded-B260-B60245A45E80}"), parent, siblings)
        {
            Name = loc.Get("Name", "Brooktrout Fax Drivers");
            Description = loc.Get("Description", "Brooktrout fax board and FOIP drivers.  These drivers are not certified by Microsoft Windows Hardware Quality Labs.");
            CommandLineName = loc.Get("CommandLineName", "BrooktroutDrivers");
            // Selecting the parent does not pull this feature in; it has to be chosen on its own.
            AutoAddWithParent = false;
        }
        #endregion

        #region Installation and Removal
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<CheckBostonDrivers>());
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            // Only records this feature's MSI name on the shared task; the MSI itself runs when
            // that task runs.
            install.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }

        protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            install.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }
        #endregion

        #region Configuration and Reconfiguration
        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            // A new RemoveShortcut instance is queued with plain Add, while the shared tasks go
            // through AddOnce.
            tasks.Add(new RemoveShortcut(CreateShorcutsConfig.GetBrooktroutTECUpdateShortcut()));
            tasks.AddOnce(SharedTasks.Get<RemovalTask>());
        }
        #endregion

        #region Classes
        private class ConfigTask : CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Only a fresh install creates the settings file; upgrades skip it and go straight
                // to upgrading the config files, with IsUpgrade and the 64-bit flag passed
                // through.
                if (Manager.Settings.IsUpgrade == false)
                {
                    feedback.Message = loc.Get("ProgressMessageCreateSettingsFile", "Creating Brooktrout settings file");
                    FileConfig.CreateBrooktroutSettingsFile(Manager.Settings.InstallFolder, Manager.Log);
                }

                feedback.Message = loc.Get("ProgressMessageUpdateConfigFiles", "Updating Brooktrout config files");
                FileConfig.UpgradeBrooktroutConfigFiles(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, Manager.Environment.Is64Bit, Manager.Log);

                feedback.Message = loc.Get("ProgressMessageCopyOEMLicenseFile", "Updating OEM license file");
                FileConfig.CopyOEMLicenseFile(Manager.Settings.InstallFolder, Manager.Log);
            }
        }

        private class RemovalTask : CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);
                #region Remove License file
                feedback.Message = loc.Get("ProgressMessageCopyOEMLicenseFile", "Removing OEM license file");
                FileConfig.RemoveOEMLicenseFile(Manager.Log);

                feedback.Message = loc.Get("ProgressMessageCopyOEMLicenseFile", "Uninstall boston driver(boston.sys)");
                // Builds the path to Install.exe in the driver's pnp folder under InstallFolder;
                // if the file is missing, only a warning is logged and removal carries on.
                var cmd = Path.Combine(Manager.Settings.InstallFolder, string.Format(@"DocTransport\Brooktrout\pnp\{0}", "Install.exe"));
                if (File.Exists(cmd))
                {
                    Manager.Log.Info(string.Format(@"About to call 'Brooktrout\pnp\Install.exe -r'"));
                    // Runs Install.exe -r from its own folder with waitTime 0, which
                    // SpawnCantataProcess turns into an unbounded wait; the exit code is only
                    // logged, so a failing uninstall does not stop the task.
                    var result = SpawnCantataProcess(cmd, "-r", Path.GetDirectoryName(cmd), 0);
                    Manager.Log.Info(string.Format(@"Brooktrout uninstall driver returned with exit code {1}.", cmd, result));
                }
                else
                {
                    Manager.Log.Warning(string.Format(@"Brooktrout installer '{0}' not found.", cmd));
                }
                #endregion
            }

            #region SpawnTECPProcess
            /// <summary>
            /// Starts exe with args without the shell, optionally in workingdirectory, waits up to
            /// waitTime milliseconds and returns the exit code. Any exception is rethrown as
            /// ProcessException carrying exe and args. That includes a failed Start, or reading
            /// ExitCode while the process is still running after the timeout.
            /// </summary>
            private static int SpawnCantataProcess(string exe, string args, string workingdirectory, int waitTime)
            {
                // Zero or negative means the longest wait WaitForExit accepts: int.MaxValue
                // milliseconds, about 24.8 days.
                if (waitTime <= 0) waitTime = int.MaxValue;

                try
                {
                    var proc = new Process()
                    {
                        StartInfo =
                        {
                            FileName = exe,
                            Arguments = args,
                            UseShellExecute = false,
                            CreateNoWindow = false
                        }
                    };

                    // A null or empty directory leaves WorkingDirectory at its default.
                    if (!string.IsNullOrEmpty(workingdirectory))
                    {
                        proc.StartInfo.WorkingDirectory = workingdirectory;
                    }

                    proc.Start();
                    proc.WaitForExit(waitTime);

                    return proc.ExitCode;
                }
                catch (Exception e)
                {
                    throw new WelleTec.Tools.Processes.ProcessException("Failed to execute process: " + e.Message, exe, args);
                }
            }
            #endregion SpawnTECPProcess
        }

        #endregion
    }
}
