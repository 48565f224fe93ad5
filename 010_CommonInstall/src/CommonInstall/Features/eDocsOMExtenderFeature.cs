/*
 * Defines an optional feature that registers the extender assembly RFeDocsOMExtender.dll for COM
 * with regasm. Preparation requires RequireeDocs and the three InstallVc runtimes. Install and
 * uninstall put the MSI feature eDocsOMExtender on the InstallWelleTec install or remove list.
 * Configuration runs ConfigTask, which registers the DLL from the Shared Files folder with
 * /codebase. Deconfiguration runs the base tasks and then DeconfigTask, which unregisters the same
 * file. Both tasks derive the path the same way and skip quietly when the DLL is absent.
 */
using System;
using System.Linq;
using TaskWizard;
using System.IO;
using System.Reflection;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using CommonInstall;

namespace CommonInstall.Features
{
    internal class eDocsOMExtenderFeature : Feature
    {
        #region Constructors
        /// <summary>
        /// Serves as both the MSI feature name and the fallback command-line name.
        /// </summary>
        const string MsiFeatureName = "eDocsOMExtender";
        public eDocsOMExtenderFeature(Feature parent, FeatureCollection siblings) : base(new Guid("{303812A8-F11C-4511-9FA3-A236138BB2D0}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "WelleTec eDOCS");
            this.Description = loc.Get("Description", "Provides print-to-fax functionality from eDOCS.");
            this.CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
            this.AutoAddWithParent = false;
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireeDocs>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

        }

        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }
        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            base.AddDeconfigurationTasks(tasks);
            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }
        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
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
        #endregion
        #region Localization
        /// <summary>
        /// Static, so the nested tasks can read their messages through it.
        /// </summary>
        private static readonly Localizer loc = new Localizer();
        #endregion


        #region ConfigTask class

        private class ConfigTask : CommonInstallTask
        {
            #region OnRun()
            /// <summary>
            /// Registers RFeDocsOMExtender.dll from the "Shared Files" folder under the WelleTec
            /// InstallDir, and does nothing if the file is missing.
            /// </summary>
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec eDOCS");

                // The path is InstallDir followed directly by Shared Files\. For example,
                // C:\Program Files\App\ gives C:\Program Files\App\Shared Files\. An InstallDir
                // without a trailing backslash would run the two names together.
                string installLocation = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(@"\HKLM\SOFTWARE\WelleTec\Install\", "InstallDir", "") + @"Shared Files\";
                if (string.IsNullOrEmpty(installLocation))
                {
                    Manager.Log.Error(string.Format(loc.Get("RegisterFailure", "Regasm Registration: No eDocs path available '{0}'"), installLocation));
                    return;
                }

                FileInfo fi = new FileInfo(System.IO.Path.Combine(installLocation, @"RFeDocsOMExtender.dll"));

                // When the DLL is absent, nothing is registered and nothing is logged.
                if (fi.Exists)
                {
                    // regasm is taken from the folder of the running runtime's core library, which
                    // matches the framework and bitness of this installer process.
                    string regasm = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "regasm.exe");

                    try
                    {
                        Manager.Log.Verbose(string.Format(loc.Get("OnRegister", "RegasmFullPath: '{0}'"), regasm));
                        // /codebase writes the file's location into the COM registration, so COM
                        // clients can load the assembly from Shared Files without the global
                        // assembly cache. /silent suppresses regasm's own messages, so failures
                        // come back only through the returned string.
                        string strSpawnErr = WelleTec.Tools.Processes.ProcessUtils.SpawnProcess(regasm, string.Format(@"/silent /codebase ""{0}""", fi.FullName));
                        // A non-empty result from SpawnProcess counts as failure and is thrown, so
                        // the catch below logs it.
                        if (!string.IsNullOrEmpty(strSpawnErr))
                            throw new System.Exception(strSpawnErr);

                        Manager.Log.Verbose(string.Format(loc.Get("RegisterSuccess", "Regasm Registration: Registered '{0}'."), fi.FullName));
                    }
                    catch (Exception ex)
                    {
                        Manager.Log.Error(string.Format(loc.Get("RegisterFailure", "Regasm Registration: Failed to register '{0}'"), fi.FullName), ex);
                        // Rethrown after logging, so a registration failure fails the task.
                        throw;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region DeconfigTask class

        private class DeconfigTask : CommonInstallTask
        {
            #region OnRun()
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageRemoval", "Removing WelleTec eDOCS");
                
                // Builds the same path as ConfigTask, so the file unregistered here is the one
                // registered there.
                string installLocation = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(@"\HKLM\SOFTWARE\WelleTec\Install\", "InstallDir", "") + @"Shared Files\";
                if (string.IsNullOrEmpty(installLocation))
                {
                    Manager.Log.Error(string.Format(loc.Get("UnregisterFailure", "Regasm Registration: No eDOCS path available '{0}'"), installLocation));
                    return;
                }

                FileInfo fi = new FileInfo(Path.Combine(installLocation, @"RFeDocsOMExtender.dll"));

                if (fi.Exists)
                {
                    string regasm = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "regasm.exe");

                    try
                    {
                        Manager.Log.Verbose(string.Format(loc.Get("OnRegister", "RegasmFullPath: '{0}'"), regasm));
                        // /unregister removes the COM registration that the /codebase run in
                        // ConfigTask created.
                        string strSpawnErr = WelleTec.Tools.Processes.ProcessUtils.SpawnProcess(regasm, string.Format(@"/unregister /silent ""{0}""", fi.FullName));
                        if (!string.IsNullOrEmpty(strSpawnErr))
                            throw new System.Exception(strSpawnErr);

                        Manager.Log.Verbose(string.Format(loc.Get("RegisterSuccess", "Regasm Registration: Registered '{0}'."), fi.FullName));
                    }
                    catch (Exception ex)
                    {
                        Manager.Log.Error(string.Format(loc.Get("RegisterFailure", "Regasm Registration: Failed to register '{0}'"), fi.FullName), ex);
                        // As in ConfigTask, the failure is logged and then rethrown.
                        throw;
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
