/*
 * Defines the Certified Delivery web feature, whose MSI feature is named SecureDocs while its
 * command-line name is CertifiedDelivery. Preparation requires a Windows server, .NET 4.5 at
 * minimum, IIS and PowerShell 2. Install and uninstall add the MSI feature name to the install or
 * remove list of the InstallWelleTec task. Configuration runs the base WebFeature tasks and then
 * ConfigTask, which changes IIS only in automatic web-app mode and turns its failures into
 * non-critical errors. Deconfiguration runs the base tasks and then DeconfigTask, which catches
 * nothing.
 */
using System;
using TaskWizard;
using WelleTec.Tools.Localization;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;

namespace CommonInstall.Features
{
    internal class CertifiedDeliveryFeature : WebFeature
    {
        #region Constructors
        const string MsiFeatureName = "SecureDocs";

        public CertifiedDeliveryFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{6F7CF95A-B335-4bfb-80B9-AAA0B01E7E6F}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "WelleTec Certified Delivery");
            this.Description = loc.Get("Description", "A module providing the ability to send certified documents.");
            this.CommandLineName = loc.Get("CommandLineName", "CertifiedDelivery");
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
            InstallWelleTec installWelleTecTask = SharedTasks.Get<InstallWelleTec>();
            installWelleTecTask.MsiFeaturesToInstall.Add(MsiFeatureName);

            tasks.AddOnce(installWelleTecTask);
        }

        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            // note: must be the same display name as in the WiX UI after completion
            base.AddConfigurationTasks(tasks);
            // The feature's Name reaches the ConfigTask constructor as ownerName. ConfigTask uses
            // it to label the non-critical error if IIS configuration throws.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
            
        }

        protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec installWelleTecTask = SharedTasks.Get<InstallWelleTec>();
            installWelleTecTask.MsiFeaturesToRemove.Add(MsiFeatureName);

            tasks.AddOnce(installWelleTecTask);
        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            base.AddDeconfigurationTasks(tasks);

            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }
        #endregion

        #region Localization
        private static readonly Localizer loc = new Localizer();
        #endregion

        #region - Private ConfigTask class -
        private class ConfigTask : WebAppConfigTask
        {
            /// <summary>
            /// Display name of the owning feature, read only when a non-critical error is built.
            /// </summary>
            private readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;
                // The same sixty seconds is copied to the progress bar's expected duration in
                // OnRun.
                this.ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // In any mode other than Automatic the task returns before any IIS change.
                // IsRebootRequired then keeps its earlier value and no progress message is shown.
                if (this.Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic) return;

                // Update the controls.
                feedback.Message = loc.Get("ProgressMessage", "Configuring SecureDocs");
                feedback.Progress.ExpectedDuration = this.ExpectedRunDuration;

                // The boolean that ConfigureSecureDocs returns becomes IsRebootRequired. The call
                // takes the install folder, the server name and the upgrade flag from the manager
                // settings.
                try
                {
                    // Configure
                    this.IsRebootRequired = IISConfig.ConfigureSecureDocs(this.Manager.Settings.InstallFolder, this.Manager.Settings.WelleTecServerName, this.Manager.Settings.IsUpgrade, this.Manager.Log);
                }
                catch (Exception ex)
                {
                    // Some of the tasks in here are not really critical task failures.
                    var error = GenerateNonCriticalError(ex, this.ownerName);
                    // The exception is recorded, not rethrown, so the remaining tasks still run
                    // and the failure is reported among the non-critical errors under the owner
                    // name.
                    Manager.NonCriticalErrors.Add(error);
                }
            }
        }
        #endregion

        #region - Private DeconfigTask class -

        /// <summary>
        /// Deconfigures the Certified Delivery component.
        /// </summary>
        private class DeconfigTask : WebAppConfigTask
        {
            /// <summary>
            /// Unlike ConfigTask, this task has no mode check and no try/catch, so
            /// DeconfigureSecureDocs runs in every mode and any exception it throws leaves this
            /// method.
            /// </summary>
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Update the controls.
                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring SecureDocs");

                // Deconfigure
                IISConfig.DeconfigureSecureDocs(this.Manager.Settings.InstallFolder, this.Manager.Log);
            }
        }
        #endregion


    }
}
