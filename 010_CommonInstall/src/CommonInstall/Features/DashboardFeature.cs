/*
 * Registers the status dashboard as an installer feature. It queues prerequisite checks, adds its
 * MSI feature name to the shared InstallWelleTec task for install or removal, and supplies its own
 * IIS configuration and deconfiguration tasks. On an upgrade, three of its tasks cooperate through
 * folders under the install folder. PreBackupTask, queued in preparation, copies the Dashboard and
 * RFREST web.config files into Dashboard_Old and RFREST_Old. ConfigTask then configures IIS and
 * deletes those backup folders, keeping RFREST_Old only on an upgrade. PostBackupTask, queued
 * after configuration, swaps the saved RFREST web.config back in and refreshes its permissions.
 */
using System;
using System.IO;
using System.ServiceProcess;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
    /// <summary>
    /// Management interface for the server admin IIS components.
    /// </summary>
    public class DashboardFeature : Feature
    {
        /// <summary>
        /// Passed to the shared InstallWelleTec task as the MSI feature to add or remove, so it
        /// must match the feature name in the MSI package.
        /// </summary>
        const string MsiFeatureName = "Dashboard";

        /// <summary>
        /// One static localizer serves the feature and all its nested tasks; the second argument of
        /// each Get call is the default text for that key.
        /// </summary>
        static readonly Localizer loc = new Localizer();

        /// <summary>
        /// The fixed GUID passed to the base identifies this feature, and the default command-line
        /// name is the MSI feature name itself.
        /// </summary>
        public DashboardFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{A105FFAD-88BD-4CE4-81D5-C3F230F7AB50}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Server Status Dashboard");
            Description = loc.Get("Description", "A browser-based interface for viewing WelleTec server status.");
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        protected override void AddPreparationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());
            // Queued during preparation so that, on an upgrade, the existing web.config files are
            // copied before the installation tasks run.
            tasks.AddOnce(SharedTasks.Get<PreBackupTask>());
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            // SharedTasks hands back the shared InstallWelleTec instance, so this feature only
            // appends its MSI feature name to that task's install list; the other features in this
            // document append theirs to the same list.
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(installTask);
        }

        protected override void AddUninstallationTasks(TaskCollection tasks)
        {
            // Same shared task as for installation, but here the name goes on the removal list.
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(installTask);
        }

        protected override void AddConfigurationTasks(TaskCollection tasks)
        {
            // The feature's display Name is passed to the task, which keeps it as ownerName to
            // label any non-critical error it reports.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
        }

        protected override void AddDeconfigurationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }

        protected override void AddPostConfigurationTasks(TaskCollection tasks)
        {
            // Runs in the post-configuration stage, after ConfigTask, and relies on RFREST_Old
            // surviving ConfigTask on an upgrade.
            tasks.AddOnce(SharedTasks.Get<PostBackupTask>());
        }

        /// <summary>
        /// Configures the dashboard in IIS and clears the backup folders; a configuration failure
        /// becomes a non-critical error recorded on Manager instead of an exception leaving OnRun.
        /// </summary>
        class ConfigTask : WebAppConfigTask
        {
            readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;

                // Sixty seconds is the estimate handed to the progress display in OnRun.
                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // When web app configuration is not Automatic, the task does nothing beyond the
                // base run, so IIS is not touched and the backup folders are left as they are.
                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Server Status Dashboard");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    // Uses the install folder and server name from settings; if this throws, the
                    // folder cleanup below is skipped and the outer catch records the error.
                    IISConfig.ConfigureDashboard(Manager.Settings.InstallFolder, Manager.Settings.WelleTecServerName, Manager.Log);

                    // These folders are filled by PreBackupTask during an upgrade and are emptied
                    // here once configuration is finished, except RFREST_Old on an upgrade, which
                    // PostBackupTask still needs.
                    string tempDashboardDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\Dashboard_Old" );
                    string tempRestDashboardDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\RFREST_Old");

                    // Cleanup failures are only logged and are not added to NonCriticalErrors, so
                    // they do not surface like a configuration failure.
                    try
                    {
                        // Cleaning temp directory
                        if (Directory.Exists(tempDashboardDir))
                        {
                            // The recursive delete removes the backed-up web.config together with
                            // the folder.
                            Directory.Delete(tempDashboardDir,true);
                        }

                        // Cleaning temp directory
                        if (!Manager.Settings.IsUpgrade && Directory.Exists(tempRestDashboardDir))
                        {
                            Directory.Delete(tempRestDashboardDir, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.Log.Error(string.Format("Error deleting {0} directory." + ex.Message, tempDashboardDir));
                    }
                    

                }
                catch (Exception ex)
                {
                    // ownerName ties the wrapped error to this feature's display name.
                    Exception ex2 = GenerateNonCriticalError(ex, ownerName);

                    Manager.NonCriticalErrors.Add(ex2);
                }
            }
        }

        /// <summary>
        /// Removes the dashboard's IIS configuration; unlike ConfigTask it has no
        /// configuration-mode check and no try/catch, so an exception from DeconfigureDashboard
        /// leaves OnRun.
        /// </summary>
        class DeconfigTask : WebAppConfigTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WelleTec Server Status Dashboard");

                IISConfig.DeconfigureDashboard(Manager.Settings.InstallFolder, Manager.Log);
            }
        }

        /// <summary>
        /// Saves the current Dashboard and RFREST web.config files on an upgrade; on a fresh
        /// install it only sets the progress message.
        /// </summary>
        class PreBackupTask : InstallTask
        {
            public PreBackupTask()
            {
                Name = loc.Get("Name", "WelleTec Dashboard PreBackup");
                ShortName = loc.Get("ShortName", MsiFeatureName);
                Description = loc.Get("Description", "PreBackup of WelleTec Dashboard configuration");
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Taking backup of dashboard configuration");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                // copy web.config to temp web.config
                if (Manager.Settings.IsUpgrade)
                {
                    // The file name is joined by plain concatenation, so with an install folder of
                    // C:\App the source path becomes C:\App\WebApps\Dashboard/web.config, which
                    // Windows accepts with its mixed separators.
                    String webConfigFile = "/web.config";
                    String dashboardOrigDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\Dashboard");
                    String dashboardTempDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\Dashboard_Old");
                    String restDashboardOrigDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\RFREST");
                    String restDashboardTempDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\RFREST_Old");


                    // Both backup folders are created if missing, because File.Copy needs the
                    // destination folder to exist.
                    if (!Directory.Exists(dashboardTempDir))
                    {
                        Directory.CreateDirectory(dashboardTempDir);
                    }
                    if (!Directory.Exists(restDashboardTempDir))
                    {
                        Directory.CreateDirectory(restDashboardTempDir);
                    }
                    // Overwrite is true, so a copy left by an earlier upgrade is replaced; a
                    // missing source web.config makes File.Copy throw, and nothing in this task
                    // catches it.
                    File.Copy(dashboardOrigDir + webConfigFile, dashboardTempDir + webConfigFile, true);
                    File.Copy(restDashboardOrigDir + webConfigFile, restDashboardTempDir + webConfigFile, true);
                }
            }
        }

        /// <summary>
        /// On an upgrade, restores the saved RFREST web.config after configuration and keeps the
        /// newly installed one as RFREST_Old\web.config.new.
        /// </summary>
        class PostBackupTask : InstallTask
        {
            public PostBackupTask()
            {
                Name = loc.Get("Name", "WelleTec Dashboard PostBackup");
                ShortName = loc.Get("ShortName", MsiFeatureName);
                Description = loc.Get("Description", "PostBackup of WelleTec Dashboard configuration");
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Post backup activity of dashboard configuration");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                // rename web.config file in RFREST folder and move Old web.config to RFREST
                if (Manager.Settings.IsUpgrade)
                {
                    String restDashboardOrigDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\RFREST");
                    String restDashboardTempDir = Path.Combine(Manager.Settings.InstallFolder, @"WebApps\RFREST_Old");

                    try
                    {
                        // The order matters: the new file has to be moved out first, because
                        // File.Move fails when the destination already exists. A web.config.new
                        // left in RFREST_Old by an earlier upgrade is removed for the same reason.
                        File.Delete(restDashboardTempDir + @"/web.config.new");
                        // Example: RFREST\web.config (the new file) becomes
                        // RFREST_Old\web.config.new, then RFREST_Old\web.config (the saved file)
                        // becomes RFREST\web.config.
                        File.Move(restDashboardOrigDir + @"/web.config", restDashboardTempDir + @"/web.config.new");
                        File.Move(restDashboardTempDir + @"/web.config", restDashboardOrigDir + @"/web.config");
                    }
                    catch (Exception ex)
                    {
                        // A failed swap is only logged, and the permission update below still
                        // runs.
                        Manager.Log.Error(String.Format("WelleTec Dashboard could not save web.config. {0}", ex.Message));
                    }

                    // Sits outside the try, so it runs on every upgrade whether or not the swap
                    // succeeded, and an exception from it is not caught here.
                    IISConfig.UpdateDashboardConfigPermissions(Manager.Settings.InstallFolder, Manager.Log);
                }
            }
        }
    }
}
