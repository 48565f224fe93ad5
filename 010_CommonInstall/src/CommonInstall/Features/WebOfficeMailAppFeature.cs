/*
 * Registers the Outlook mail app web application as an installer feature. It queues prerequisites,
 * adds its MSI features to the shared InstallWelleTec task, and supplies tasks that configure and
 * deconfigure the app in IIS. Unlike WebEFMFeature, it derives directly from Feature. As a result,
 * WebFeature's ChooseWebAppConfig task and WelleTecShutdown setting are not applied.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
    /// <summary>
    /// The configuration task only changes IIS in Automatic web app configuration mode, while the
    /// deconfiguration task always runs.
    /// </summary>
    public class WebOfficeMailAppFeature : Feature
    {
        const string MsiFeatureName = "OutlookMailApp";

        static readonly Localizer loc = new Localizer();

        public WebOfficeMailAppFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{35DEE991-0BED-4791-AB47-011B4A298CE3}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Outlook MailApp");
            Description = loc.Get("Description", "A browser-based interface for Office mail apps.");
            // The default command-line name is the MSI feature name "OutlookMailApp".
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        protected override void AddPreparationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(installTask);

            // A second MSI feature, "WelleTecGalaga", goes on the same shared install list, and
            // AddOnce is called again with the same task instance.
            installTask.MsiFeaturesToInstall.Add("WelleTecGalaga");
            tasks.AddOnce(installTask);
        }

        protected override void AddUninstallationTasks(TaskCollection tasks)
        {
            // Only the main feature is removed here; "WelleTecGalaga" is not added to the removal
            // list.
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(installTask);
        }

        protected override void AddConfigurationTasks(TaskCollection tasks)
        {
            // The display Name becomes ownerName, used to label any non-critical configuration
            // error.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
        }

        protected override void AddDeconfigurationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }

        class ConfigTask : WebAppConfigTask
        {
            readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;

                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Outside Automatic mode the task returns after the base run and leaves IIS
                // unchanged.
                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Outlook Mail Web App");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    // Passes the install folder and server name from settings; an exception here
                    // is turned into a non-critical error below instead of leaving OnRun.
                    IISConfig.ConfigureOfficeMailApp(Manager.Settings.InstallFolder, Manager.Settings.WelleTecServerName, Manager.Log);
                }
                catch (Exception ex)
                {
                    Exception ex2 = GenerateNonCriticalError(ex, ownerName);

                    Manager.NonCriticalErrors.Add(ex2);
                }
            }
        }

        /// <summary>
        /// Has no configuration-mode check or exception handling, so failures in
        /// DeconfigureOfficeMailApp propagate out of OnRun.
        /// </summary>
        class DeconfigTask : WebAppConfigTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WelleTec Outlook Mail Web App");

                IISConfig.DeconfigureOfficeMailApp(Manager.Settings.InstallFolder, Manager.Log);
            }
        }
    }
}
