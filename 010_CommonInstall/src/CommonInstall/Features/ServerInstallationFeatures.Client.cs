/*
 * Defines the client/tools parent feature. Its constructor builds the sub-feature list in a fixed
 * order: consoles, end-user applications, print drivers, then AutoReply. It overrides no install
 * or uninstall method. Preparation adds the base tasks, an OS requirement and a client-only
 * requirement. Its one ConfigTask writes the common client registry settings and converts client
 * registry keys to short paths. On upgrade it also repairs Single Click, calls
 * Uninstall.DeleteFolder on a subfolder of both the per-user and all-users Programs folders, and
 * writes the client component registry settings with the server name.
 */
using System;
using TaskWizard;
using System.IO;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using CommonInstall;

namespace CommonInstall.Features
{
    public class ClientFeature : Feature
    {
        #region Constructors
        public ClientFeature(Feature parent, FeatureCollection siblings) : base(new Guid("{1F0BFBEC-F9D1-465b-88EA-3CC30EBD7663}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "Clients/Tools");
            this.Description = loc.Get("Description", "Administrator and end-user client applications, print drivers, and AutoReply application.");

            // Configuration Consoles
            this.SubFeatures.Add(new FaxUtilFeature(this, this.SubFeatures));

            // End-user Applications
            this.SubFeatures.Add(new FaxCtrlFeature(this, this.SubFeatures));
            this.SubFeatures.Add(new EFMFeature(this, this.SubFeatures));
            
            this.SubFeatures.Add(new OutlookAdvancedFeature(this, this.SubFeatures));

            // Drivers
            this.SubFeatures.Add(new MAPIPrintDriverFeature(this, this.SubFeatures));
            this.SubFeatures.Add(new VIMPrintDriverFeature(this, this.SubFeatures));
            
            // Other
            this.SubFeatures.Add(new AutoReplyFeature(this, this.SubFeatures));
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            base.AddPreparationTasks(tasks);

            // We need some OS.
            tasks.AddOnce(SharedTasks.Get<RequireWindowsOS>());

            tasks.AddOnce(SharedTasks.Get<RequireClientOnly>());
        }

        /// <summary>
        /// The base implementation is not called here, unlike in AddPreparationTasks.
        /// </summary>
        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }
        #endregion

        #region ConfigTask class
        /// <summary>
        /// Static, so the nested ConfigTask can read its progress messages through it.
        /// </summary>
        private static readonly Localizer loc = new Localizer();

        private class ConfigTask : CommonInstallTask
        {
            #region OnRun()
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Update the controls.

                feedback.Message = loc.Get("ProgressMessageRegistry", "Configuring client registry");
                // This step and the short-path conversion below run on every configuration. The
                // steps after them depend only on IsUpgrade.
                RegistryConfig.CreateCommon(this.Manager.Settings.InstallFolder, this.Manager.Settings.Language, this.Manager.Log);

                feedback.Message = loc.Get("ProgressMessageShortPaths", "Converting to short code paths");
                ClientInstallConfig.ConvertClientRegistryKeysToShortPaths(this.Manager.Log);

                // Everything in this block runs only when the settings mark an upgrade. A fresh
                // install stops after the short-path conversion.
                if (this.Manager.Settings.IsUpgrade)
                {
                    feedback.Message = loc.Get("ProgressMessageRepairSCE", "Repairing Single Click installation");
                    ClientInstallConfig.RepairSingleClick(this.Manager.Log);

                    if (this.Manager.Settings.IsUpgrade)
                    {
                        // Programs is the current user's Start menu programs folder and
                        // CommonPrograms is the all-users one. Both get the same subfolder name
                        // appended.
                        var sharedDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Lorvidex");
                        var allUsersSharedDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Lorvidex");
                        // A single ContextInfo, built from the manager log with false, is shared
                        // by both deletions. Each DeleteFolder call also receives
                        // Manager.NonCriticalErrors.
                        var contextUninst = new WelleTec.Install.Uninstall.ContextInfo(Manager.Log, false);
                        WelleTec.Install.Uninstall.DeleteFolder(sharedDataPath, contextUninst, Manager.NonCriticalErrors, Manager.Log);
                        WelleTec.Install.Uninstall.DeleteFolder(allUsersSharedDataPath, contextUninst, Manager.NonCriticalErrors, Manager.Log);
                    }
                    feedback.Message = loc.Get("ProgressMessageServerRegistry", "Configuring client registry");
                    // Unlike CreateCommon, which takes the language, this call takes the server
                    // name from settings together with the install folder.
                    RegistryConfig.CreateClientComponentsCommon(this.Manager.Settings.InstallFolder, this.Manager.Settings.WelleTecServerName, this.Manager.Log);
                }
            }
            #endregion
        }
        #endregion
    }
}
