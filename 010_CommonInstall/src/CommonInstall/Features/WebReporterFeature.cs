/*
 * Registers the Web Reporter web application as an installer feature. It queues prerequisites
 * including .NET 4.5 and IIS, puts its MSI feature name on the shared InstallWelleTec install or
 * removal list, and adds a configuration task. That task sets the application up in IIS when web
 * app configuration is Automatic. Because the feature derives directly from Feature, WebFeature's
 * extra configuration steps are not added.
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
    /// Web Reporter web application.
    /// </summary>
    public class WebReporterFeature : Feature
    {
        const string MsiFeatureName = "WebReporter";

        static readonly Localizer loc = new Localizer();

        public WebReporterFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{F9A314F2-5C2B-4600-9556-71DA6744740E}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Web Reporter");
            Description = loc.Get("Description", "The web-based edition of the WelleTec Web Reporter enables users to create WelleTec reports.");
            // The default command-line name is the MSI feature name.
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        protected override void AddPreparationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(installTask);
        }

        protected override void AddUninstallationTasks(TaskCollection tasks)
        {
            InstallWelleTec installTask = SharedTasks.Get<InstallWelleTec>();
            installTask.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(installTask);
        }

        protected override void AddConfigurationTasks(TaskCollection tasks)
        {
            // Passes the display Name, which ConfigTask keeps as ownerName for error reports.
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

                // Sixty seconds is the progress estimate set in OnRun.
                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // In any other configuration mode the task returns here and IIS is left untouched.
                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Web Reporter");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    // Failures are caught below and added to Manager.NonCriticalErrors under this
                    // feature's name, so they do not leave OnRun.
                    IISConfig.ConfigureWebReporter(Manager.Settings.InstallFolder, Manager.Settings.WelleTecServerName, Manager.Log);
                }
                catch (Exception ex)
                {
                    Exception ex2 = GenerateNonCriticalError(ex, ownerName);

                    Manager.NonCriticalErrors.Add(ex2);
                }
            }
        }

        class DeconfigTask : WebAppConfigTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WelleTec Web Reporter");
            }
        }
    }
}
