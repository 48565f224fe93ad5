/*
 * Registers the Web EFM web application as an installer feature. It queues prerequisite tasks,
 * puts its MSI feature name on the shared InstallWelleTec task's install or removal list, and
 * supplies a configuration and a deconfiguration task. Because it derives from WebFeature, it
 * calls the base methods first. This puts the ChooseWebAppConfig task and the IIS setting on the
 * shared WelleTecShutdown task in place before its own tasks are queued.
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
    /// Web-based Enterprise Fax Manager web application.
    /// </summary>
    class WebEFMFeature : WebFeature
    {
        const string MsiFeatureName = "WebEFM";

        static readonly Localizer loc = new Localizer();

        public WebEFMFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{24B38354-75C8-474a-BC32-ADE05138B28F}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Web EFM");
            Description = loc.Get("Description", "The web-based edition of Enterprise Fax Manager.");
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        protected override void AddPreparationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            // .NET 4.5 is requested through GetAccumulatedMinimum instead of a plain Get, as the
            // other .NET-dependent features in this document also do.
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
            tasks.AddOnce(SharedTasks.Get<InstallMdac>());
            tasks.AddOnce(SharedTasks.Get<RequireIIS>());
            tasks.AddOnce(SharedTasks.Get<RequirePowerShell2>());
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
            // The base queues ChooseWebAppConfig and sets WelleTecShutdown to include IIS when
            // configuring, before this feature's ConfigTask is added.
            base.AddConfigurationTasks(tasks);
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
        }

        protected override void AddDeconfigurationTasks(TaskCollection tasks)
        {
            // The base sets WelleTecShutdown to include IIS unconditionally for deconfiguration.
            base.AddDeconfigurationTasks(tasks);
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

                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WebEFM");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                try
                {
                    // The value returned by ConfigureWebEFM, which also receives the upgrade flag,
                    // decides whether a reboot is requested; if the call throws, IsRebootRequired
                    // is not assigned here.
                    IsRebootRequired = IISConfig.ConfigureWebEFM(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, Manager.Log);
                }
                catch 
                (Exception ex)
                {
                    // The exception is wrapped under this feature's name and collected as
                    // non-critical instead of leaving OnRun.
                    Exception ex2 = GenerateNonCriticalError(ex, ownerName);
                    
                    Manager.NonCriticalErrors.Add(ex2);
                }
            }
        }

        /// <summary>
        /// Runs without a configuration-mode check or exception handling, so an exception from
        /// DeconfigureWebEFM propagates out of OnRun.
        /// </summary>
        class DeconfigTask : WebAppConfigTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WebEFM");

                IISConfig.DeconfigureWebEFM(Manager.Settings.InstallFolder, Manager.Log);
            }
        }
    }
}
