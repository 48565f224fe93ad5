/*
 * Adds the web client feature, which needs Windows Server, two VC++ runtimes, IIS and PowerShell
 * 2. It asks the shared install pass for its own installer feature and also for the web API's
 * feature. ConfigTask first deletes three language subfolders on upgrade. Then, only in automatic
 * web app mode, it configures IIS and turns any failure into a non-critical error tagged with the
 * feature's display name. DeconfigTask undoes the IIS setup with no mode check.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;

namespace CommonInstall.Features
{
    public class WebClientFeature : Feature
    {
        static readonly Localizer loc = new Localizer();

        const string MsiFeatureName = "WebClient";

        public WebClientFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid(@"{CE11117D-5F64-4924-9A2A-8B2DE7047D0C}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Web Client");
            Description = loc.Get("Description", "The web-based edition of the WelleTec client that provides send and receive functionality and the ability to manage WelleTec documents. Requires WelleTec Web API also be selected.");
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        #region Generic phase sections

        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            #region Check if windows service pack is installed

            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

            #endregion

            #region Check if VC++ 2010 is installed

            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());

            #endregion

            #region Check if VC++ 2012 is installed

            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

            #endregion

            #region Check if IIS is installed

            tasks.AddOnce(SharedTasks.Get<RequireIIS>());

            #endregion

            #region Powershell

            tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());

            #endregion

        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            var fs = SharedTasks.Get<InstallWelleTec>();
            fs.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(fs);
            // Adding "WelleTecGalaga" to the shared task pulls in the Web API feature even if it
            // was not selected; the second AddOnce only queues the same task again.
            fs.MsiFeaturesToInstall.Add("WelleTecGalaga");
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
            // Name is passed to SharedTasks.Get, matching ConfigTask's single string constructor,
            // which stores it as the owner name.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));

        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }

        #endregion

        #region Tasks


        class ConfigTask : WebAppConfigTask
        {
            /// <summary>
            /// Display name used to tag the non-critical error built when IIS configuration throws.
            /// </summary>
            readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;
                // The 60-second estimate is also given to the progress display in OnRun.
                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // for upgrade, remove the language content.
                if (Manager.Settings.IsUpgrade)
                {
                    // Each code names a subfolder under WebApps\WebClient\language in the install
                    // folder. For example, "SP" gives
                    // <InstallFolder>\WebApps\WebClient\language\SP, which is deleted with its
                    // contents if it exists.
                    string[] languagefolders = { "SP", "PR", "GR" };
                    foreach(string target in languagefolders)
                    {
                        string langtodelete = System.IO.Path.Combine(Manager.Settings.InstallFolder, @"WebApps\WebClient\language");
                        langtodelete = System.IO.Path.Combine(langtodelete, target);
                        if (System.IO.Directory.Exists(langtodelete))
                        {
                            System.IO.Directory.Delete(langtodelete, true);
                        }
                    }
                }

                // The language cleanup above runs in every mode; only the IIS step is skipped when
                // the mode is not Automatic.
                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Web Client");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    // Any exception from the IIS step is caught and recorded in
                    // Manager.NonCriticalErrors, so it does not propagate out of OnRun.
                    WelleTec.Install.IISConfig.Configure508ClientIis7(Manager.Settings.InstallFolder, Manager.Settings.WelleTecServerName, Manager.Log);
                }
                catch (Exception ex)
                {
                    var nonCriticalError = GenerateNonCriticalError(ex, ownerName);
                    Manager.NonCriticalErrors.Add(nonCriticalError);
                }
            }
        }


        class DeconfigTask : WebAppConfigTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WelleTec Web Client");

                // Runs whatever the web app configuration mode is, unlike ConfigTask.
                WelleTec.Install.IISConfig.Deconfigure508ClientIis7(Manager.Settings.InstallFolder, Manager.Log);
            }
        }
        #endregion
    }
}
