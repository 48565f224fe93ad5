/*
 * Defines the EDC installer feature, which is not selected with its parent and needs Windows
 * Server, VC 2008, .NET, IIS and PowerShell 2. When EDCMon.exe is already on disk, a preparation
 * task does the upgrade work before the MSI runs. It copies the EDC registry key and moves data
 * folders and edited config files into EDC_old. It then removes the installed EDC modules and the
 * old EDC MSI product and updates failure actions on RFEDC services. After the new install, the
 * config task configures IIS and, on upgrade, moves that backup back into place and deletes it.
 * Deconfiguration deletes EDC files and its registry key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleTec.Tools.Localization;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using System.IO;
using WelleTec.Tools.Configuration;
using Microsoft.Win32;
using WelleTec.Tools.Registry;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Tools.Processes;

namespace CommonInstall.Features
{
    public class EDCFeature : Feature
    {
        private static readonly Localizer loc = new Localizer();
        private const string MsiFeatureName = "EDC";

        #region Initialization
        public EDCFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{F8175DF3-715A-4533-8221-A68275D32B12}"), parent, siblings)
        {
            Name = loc.Get("Name", "External Document Connector");
            Description = loc.Get("Description", "The WelleTec External Document Connector. This is required for the MFP and eDocs connectors and XML Generator.");
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
            // Selecting the parent feature does not select this one automatically.
            AutoAddWithParent = false;
        }
        #endregion

        #region Installation and Removal
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());

            // if a .Net version of a higher release version is detected then the lower release version will not be installed i.e when .Net v4.8 is detected then v4.7.2 is not installed
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());
            tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());
            // InstallTask is queued only when EDCMon.exe already exists under the base folder, so
            // its backup and removal work only happens where an earlier EDC is on disk.
            if (File.Exists(Path.Combine(ProductInfo.GetBaseFolder(""), @"EDC\Bin\EDCMon.exe")))
            {
                tasks.AddOnce(SharedTasks.Get<InstallTask>());
            }
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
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
            // Passes the feature's Name to ConfigTask's constructor, where it is kept as ownerName
            // and used in error messages.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RemovalTask>());
        }

        #endregion
        #region Classes
        /// <summary>
        /// Configures EDC in IIS and, on upgrade, restores what InstallTask moved into EDC_old. Any
        /// exception becomes a non-critical error so the wizard keeps going.
        /// </summary>
        private class ConfigTask : WebAppConfigTask
        {
            private readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;
                // Sixty seconds is the duration later handed to
                // feedback.Progress.ExpectedDuration.
                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Configuring EDC");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    bool isWin2008R2 = Manager.Environment.Windows == WindowsVersion.Windows2008R2;
                    // ConfigureEDC's return value decides whether a reboot is requested.
                    IsRebootRequired = IISConfig.ConfigureEDC(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, isWin2008R2, Manager.Log);

                    if (Manager.Settings.IsUpgrade)
                    {
                        // The registry backup made by InstallTask is only deleted here, not copied
                        // back. The key is checked again after the delete, and a key that is
                        // missing or survives the delete is logged as an error.
                        string EDC_regPath = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), "EDC_old");
                        if (RegistryUtil.Exists(EDC_regPath))
                        {
                            RegistryUtil.Delete(EDC_regPath);
                            if (RegistryUtil.Exists(EDC_regPath))
                            {
                                Manager.Log.Error($"Error:registry delete, path = {EDC_regPath}");
                            }
                        }
                        else
                        {
                            Manager.Log.Error($"Error:registry does not exist, path = {EDC_regPath}");
                        }

                        // These are the same six folders InstallTask moved out; the two lists have
                        // to stay in step or data is left behind in EDC_old.
                        string[] directories = { "DataFlows", "Jobs", "Processors", "Reports", "Sources", "Status" };
                        // Despite the names, bkupDirEDC is the live InstallFolder\EDC folder and
                        // srcDirEDC is the InstallFolder\EDC_old backup.
                        string bkupDirEDC = Path.Combine(Manager.Settings.InstallFolder, MsiFeatureName);
                        string srcDirEDC = Path.Combine(Manager.Settings.InstallFolder, "EDC_old");

                        // If either folder is missing, nothing is restored and the backup is left
                        // where it is.
                        if (Directory.Exists(bkupDirEDC) && Directory.Exists(srcDirEDC))
                        {
                            bool allRestored = true;
                            //directories
                            foreach (string dir in directories)
                            {
                                string srcDir = srcDirEDC + $"\\{dir}";
                                string dstDir = bkupDirEDC + $"\\{dir}";

                                Manager.Log.Info($"Re-instating {srcDir} to {dstDir}.");

                                try
                                {
                                    // A folder moves back only when the new install has not
                                    // already created it. If both copies exist, the backup is kept
                                    // and allRestored becomes false; for example, Jobs present in
                                    // both places keeps EDC_old\Jobs and later skips the cleanup.
                                    // A folder absent from the backup leaves allRestored
                                    // unchanged.
                                    if (Directory.Exists(srcDir) && !Directory.Exists(dstDir))
                                    {
                                        Directory.Move(srcDir, dstDir);
                                    }
                                    else if (Directory.Exists(srcDir))
                                    {
                                        allRestored = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failed move also keeps the backup from being deleted.
                                    allRestored = false;
                                    Manager.Log.Error($"Error moving {srcDir} directory.");
                                }
                            }

                            //restore modifed config files
                            List<string> files = new List<string>
                            {
                                @"\Modules\HPOXPD\webapp\web.config",
                                @"\Modules\KonicabEST\WebApp\web.config",
                                @"\Modules\KonicaNative\WebApp\web.config",
                                @"\Modules\KonicaNative\bin\WelleTecKonicabESTService.exe.config"
                            };

                            // Backed-up config files overwrite the freshly installed ones, and
                            // files absent from the backup are skipped. A copy error is not caught
                            // here: it reaches the outer catch, so cleanup is skipped and the
                            // backup stays.
                            foreach (var file in files)
                            {
                                if (File.Exists(srcDirEDC + file))
                                {
                                    Manager.Log.Info($"Re-instating {srcDirEDC + file} to {bkupDirEDC + file}.");
                                    File.Copy(srcDirEDC + file, bkupDirEDC + file, true);
                                }
                            }

                            //cleanup
                            if (allRestored)
                            try
                            {
                                // The backup is deleted only when every backed-up folder was moved
                                // back; otherwise it is kept so its data is not lost.
                                Directory.Delete(srcDirEDC, true);
                            }
                            catch (Exception)
                            {
                                // A failed delete is only logged; the restored data is already
                                // back in the EDC folder.
                                Manager.Log.Error($"Error deleting {srcDirEDC} directory.");
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception from IIS configuration or the restore becomes a non-critical
                    // error named after the owning feature, and the remaining restore steps are
                    // skipped.
                    Exception error = GenerateNonCriticalError(e, this.ownerName);
                    Manager.NonCriticalErrors.Add(error);
                }
            }
        }

        /// <summary>
        /// Prepares an existing EDC for upgrade by backing up its data and removing its modules and
        /// old MSI product. All work sits inside the IsUpgrade check, so on a fresh install
        /// OnRunMsi does nothing.
        /// </summary>
        private class InstallTask : MyMsiInstallTask
        {
            protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                if (Manager.Settings.IsUpgrade)
                {
                    feedback.Message = loc.Get("ProgressMessageRemoving", "Backing up EDC");

                    Manager.Log.Info($"BEGIN:Backing up EDC prior to upgrade");
                    //EDC Registry backup
                    string EDC_regPath = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), MsiFeatureName);
                    // Any earlier EDC_old key is deleted first, so the copy below starts from an
                    // empty backup. Each registry step is checked afterwards and only logged on
                    // failure, never thrown.
                    string EDC_regBackupPath = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), "EDC_old");

                    //EDC Registry
                    if (RegistryUtil.Exists(EDC_regBackupPath))
                    {
                        //delete old backups if present
                        RegistryUtil.Delete(EDC_regBackupPath);
                        if (RegistryUtil.Exists(EDC_regBackupPath))
                        {
                            Manager.Log.Error($"Error:registry delete, path = {EDC_regBackupPath}");
                        }
                    }

                    if (RegistryUtil.Exists(EDC_regPath))
                    {
                        // Success is judged only by whether the backup key exists after the copy.
                        RegistryUtil.Copy(EDC_regPath, EDC_regBackupPath, true);
                        if (!RegistryUtil.Exists(EDC_regBackupPath))
                        {
                            Manager.Log.Error($"Error:registry copy, path = {EDC_regBackupPath}");
                        }
                    }
                    else
                    {
                        Manager.Log.Error($"Error:registry does not exist, path = {EDC_regPath}");
                    }

                    //EDC Directory
                    string[] directories = { "DataFlows", "Jobs", "Processors", "Reports", "Sources", "Status" };
                    // Here bkupDirEDC is the live InstallFolder\EDC folder and srcDirEDC the
                    // InstallFolder\EDC_old backup; data moves from the first to the second.
                    string bkupDirEDC = Path.Combine(Manager.Settings.InstallFolder, MsiFeatureName);
                    string srcDirEDC = Path.Combine(Manager.Settings.InstallFolder, "EDC_old");

                    // Without a live EDC folder, no folder or file backup is made, but module and
                    // product removal below still run.
                    if (Directory.Exists(bkupDirEDC))
                    {
                        try
                        {
                            if (Directory.Exists(srcDirEDC))
                            {
                                // A leftover backup is deleted so EDC_old holds only this run's
                                // data. If the delete throws, CreateDirectory is skipped as well
                                // and the moves below run against whatever EDC_old is present.
                                Directory.Delete(srcDirEDC, true);
                            }
                            Directory.CreateDirectory(srcDirEDC);
                        }
                        catch (Exception)
                        {
                            Manager.Log.Error($"Error creating {srcDirEDC} directory.");
                        }

                        //backup directories
                        foreach (string dir in directories)
                        {
                            string srcDir = bkupDirEDC + $"\\{dir}";
                            string dstDir = srcDirEDC + $"\\{dir}";

                            Manager.Log.Info($"Backing up {srcDir} to {dstDir}.");

                            try
                            {
                                // Moving rather than copying takes the data out of the EDC folder
                                // before the old product is removed; ConfigTask moves it back
                                // after the new install.
                                if (Directory.Exists(srcDir) && !Directory.Exists(dstDir))
                                {
                                    Directory.Move(srcDir, dstDir);
                                }
                            }
                            catch (Exception)
                            {
                                Manager.Log.Error($"Error moving {srcDir} directory.");
                            }
                        }

                        //backup modifed config files
                        Dictionary<string, string> files = new Dictionary<string, string>();
                        // Each key is the folder to create under EDC_old and each value the file
                        // to copy into it, both relative to the EDC folder. For example, the first
                        // entry creates its webapp folder under EDC_old\Modules and copies
                        // web.config from the same relative path under EDC.
                        files.Add(@"\Modules\HPOXPD\webapp", @"\Modules\HPOXPD\webapp\web.config");
                        files.Add(@"\Modules\KonicabEST\WebApp", @"\Modules\KonicabEST\WebApp\web.config");
                        files.Add(@"\Modules\KonicaNative\WebApp", @"\Modules\KonicaNative\WebApp\web.config");
                        files.Add(@"\Modules\KonicaNative\bin", @"\Modules\KonicaNative\bin\WelleTecKonicabESTService.exe.config");

                        foreach (var file in files)
                        {
                            try
                            {
                                if (!Directory.Exists(srcDirEDC + file.Key))
                                {
                                    Directory.CreateDirectory(srcDirEDC + file.Key);
                                }
                                Manager.Log.Info($"Backing up {bkupDirEDC + file.Value} to {srcDirEDC + file.Value}.");
            
                                // File.Copy throws when the source file is absent; that is caught
                                // and logged, and the loop moves on to the next file.
                                File.Copy(bkupDirEDC + file.Value, srcDirEDC + file.Value, true);
                            }
                            catch (Exception)
                            {
                                Manager.Log.Error($"Error moving {srcDirEDC + file.Value} file.");
                            }
                        }

                        //remove the old HPOXPd dll; it is not removed from the HPOXPd WebApp bin directory
                        //when the module is activated and conflicts with the new dll
                        string filePathHPOXPd= "";
                        try
                        {
                             filePathHPOXPd = bkupDirEDC + @"\Modules\HPOXPd\WebApp\bin\OXPdLib.dll";
                            if (File.Exists(filePathHPOXPd))
                            {
                                    File.Delete(filePathHPOXPd);
                                   Manager.Log.Info($"successfully deleted the old HPOXPD dll file from {filePathHPOXPd}."); 
                            }
                        }
                        catch (Exception ex)
                        {
                            Manager.Log.Error($"Error deleting {filePathHPOXPd} file." + "\n Exception Details : " + ex);
                        }

                    }

                    // Modules need to be removed prior to the msi being uninstalled
                    string productKeyEDC = "{F939C923-B984-4F70-BD78-404923BC55BB}";
                    // Module and product removal run whenever Windows Installer reports this
                    // product GUID in any state other than NotInstalled, even if no folder backup
                    // was made. The MSI RemoveProduct call closes this branch.
                    if (msi.QueryProductState(new Guid(productKeyEDC)) != MsiProductState.NotInstalled)
                    {
                        // EDCUtil.exe is looked for under InstallFolder\EDC\Bin.
                        string EDCApp = Path.Combine(Path.Combine(Manager.Settings.InstallFolder, @"EDC\Bin"), "EDCUtil.exe");
                        // Set only when the wildcard launch returns without throwing. Otherwise
                        // the registry-driven fallback below removes modules one at a time.
                        bool BackgroundRemove = false;

                        // Try to remove the modules by wildcard
                        string Args = string.Format("-RemoveModule:*");
                        Manager.Log.Info($"LaunchInstall:exe = {EDCApp}, args = {Args}");
                        // If EDCUtil.exe is missing, nothing is launched here or in the fallback,
                        // because every launch checks File.Exists again; only log lines are
                        // written.
                        if (File.Exists(EDCApp))
                        {
                            try
                            {
                                Processes Proc = new Processes();
                                Proc.SetRunInBackground(true);
                                Proc.LaunchInstall(EDCApp, Args, new[] { 999 });
                                BackgroundRemove = true;
                            }
                            catch (Exception ex)
                            {
                                Manager.Log.Info($"LaunchInstall:Exception error {ex.Message}.  Unable to remove EDC Modules using wildcard.");
                            }
                        }

                        //check the registry, if needed
                        if (!BackgroundRemove)
                        {
                            string regPathEDCModules = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"EDC\Modules");
                            Manager.Log.Info($"regPathEDCModules = {regPathEDCModules}");

                            // Search for all modules in the registry and remove the added ones
                            // Do not remove the 6.x modules at this time
                            string[] modulesSix = {"Base", "Email", "Print", "WelleTec"};
                            int index = 1;
                            Boolean found = false;
                            // Scans Module1, Module2 and so on, stopping at the first index with
                            // no key, so a gap ends the scan. For example, with Module1 and
                            // Module2 present and Module3 absent, indexes 1 and 2 are checked and
                            // the loop ends at index 3.
                            while (!found)
                            {
                                string regPathEDCModule = regPathEDCModules + $"\\Module{index}";
                                Manager.Log.Info($"regPathEDCModule = {regPathEDCModule}");
                                if (RegistryUtil.Exists(regPathEDCModule))
                                {
                                    // Missing values default to 0 and empty, so a module key
                                    // without Added is never removed in this pass.
                                    int modAdded = RegistryUtil.GetValue<int>(regPathEDCModule, "Added", 0);
                                    string modName = RegistryUtil.GetValue<string>(regPathEDCModule, "Name", "");
                                    Manager.Log.Info($"RegPath exists:Module Added = {modAdded}, Module Name = {modName}");

                                    // Only modules with Added above zero and a Name outside
                                    // modulesSix are removed here; the four names in modulesSix
                                    // are removed afterwards.
                                    if (modAdded > 0)
                                    {
                                        bool isSixModule = false;
                                        foreach (string sixModuleName in modulesSix)
                                        {
                                            // String.Equals is ordinal and case-sensitive, so a
                                            // differently cased name counts as an added module and
                                            // is removed in this pass.
                                            if (sixModuleName.Equals(modName))
                                            {
                                                isSixModule = true;
                                            }
                                        }
                                        if (!isSixModule)
                                        {
                                            // Args is overwritten for each module and reused by
                                            // the log line and the launch.
                                            Args = $"-RemoveModule:{modName}";
                                            Manager.Log.Info($"LaunchInstall:exe = {EDCApp}, args = {Args}");
                                            if (File.Exists(EDCApp))
                                            {
                                                try
                                                {
                                                    Processes Proc = new Processes();
                                                    Proc.SetRunInBackground(true);
                                                    Proc.LaunchInstall(EDCApp, Args, new[] { 999 });
                                                    Manager.Log.Info($"Removed EDC Module {modName}.");
                                                }
                                                catch (Exception ex)
                                                {
                                                    Manager.Log.Error($"LaunchInstall:Exception error {ex.Message}.  Unable to remove EDC Module {modName}.");
                                                }
                                            }
                                        }
                                    }

                                    index++;
                                }
                                else
                                {
                                    found = true;
                                }
                            }


                            //Now remove the 6.x modules.
                            foreach (var modName in modulesSix)
                            {
                                // The four names are removed unconditionally, whether or not they
                                // appear in the registry scan.
                                Args = $"-RemoveModule:{modName}";
                                Manager.Log.Info($"LaunchInstall:exe = {EDCApp}, args = {Args}");
                                if (File.Exists(EDCApp))
                                {
                                    try
                                    {
                                        Processes Proc = new Processes();
                                        Proc.SetRunInBackground(true);
                                        Proc.LaunchInstall(EDCApp, Args, new[] { 999 });
                                        Manager.Log.Info($"Removed EDC Module {modName}.");
                                    }
                                    catch (Exception ex)
                                    {
                                        Manager.Log.Error($"LaunchInstall:Exception error {ex.Message}.  Unable to remove EDC Module {modName}.");
                                    }
                                }
                            }
                        }

                    //Use MSI to remove EDC
                        msi.RemoveProduct(DisplayName, new Guid(productKeyEDC), properties);
                    }
                    // This END line is logged after the old product removal, not right after the
                    // backup.
                    Manager.Log.Info($"END:Backing up EDC prior to upgrade");
                    // Every installed service whose name starts with RFEDC gets
                    // UpdateFailureActions(null). StartsWith here is case-sensitive and
                    // culture-aware, and this runs only on upgrades.
                    var serviceInfos = new WelleTecServiceInfos();
                    var rfedcServices = serviceInfos.GetAllInstalledServices().Where(item => item.ServiceName.StartsWith("RFEDC"));

                    foreach (ServiceInfo service in rfedcServices)
                    {
                        service.UpdateFailureActions(null);
                    }
                }
            }
        }

        private abstract class MyMsiInstallTask : MsiInstallTask
        {
            /// <summary>
            /// Display name passed to RemoveProduct when the old EDC product is removed.
            /// </summary>
            protected const string DisplayName = "WelleTec EDC";
        }

        private class RemovalTask : CommonInstallTask
        {
            public RemovalTask()
            {
                // Five seconds is the expected duration reported for this task's progress.
                ExpectedRunDuration = TimeSpan.FromSeconds(5);
            }

            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageEDCRemoval", "Performing EDC Removal.");
                // DeleteEdc gets NonCriticalErrors so it can record its own problems; the registry
                // key is removed after it returns.
                WelleTec.Install.Uninstall.DeleteEdc(Manager.Settings.InstallFolder, Manager.NonCriticalErrors, Manager.Log);

                feedback.Message = loc.Get("ProgressMessageEDCRemoval", "Removing EDC registry");
                RegistryConfig.RemoveEDC(Manager.Log);
            }
        }
        #endregion
    }
}
