/*
 * Defines the AutoReply installer feature, which maps to the MSI feature named by MsiFeatureName.
 * Preparation queues the three InstallVc runtime tasks. Install and uninstall add that MSI feature
 * name to the install or remove list of the task returned by SharedTasks.Get<InstallWelleTec>()
 * and then queue that task, so the MSI work is left to it. Deconfiguration queues the nested
 * RemovalTask, which calls InstallServicesConfig.RemoveAutoReply with the manager's log.
 */
using System;
using TaskWizard;
using CommonInstall.Tasks;
using WelleTec.Tools.Localization;
using WelleTec.Install;
using Fax.WindowsInstaller;


namespace CommonInstall.Features
{
    #region Feature class
    internal class AutoReplyFeature : Feature
    {
        #region Constructors
        /// <summary>
        /// The same string serves as the MSI feature name and as the fallback command-line name in
        /// the constructor, so changing it changes both.
        /// </summary>
        const string MsiFeatureName = "AutoReply";
        public AutoReplyFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{1D9B3D38-2F30-4f6a-ACC3-CF8FCB5D5E4B}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "WelleTec AutoReply");
            this.Description = loc.Get("Description", "The AutoReply service monitors one or more WelleTec mailboxes for inbound faxes and automatically faxes a response to the sender based on each sender's caller service identification (CSID) number.");
            this.CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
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

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            // Deconfiguration only removes the service. The MSI feature itself is taken off
            // through the remove list in AddUninstallationTasks.
            tasks.AddOnce(SharedTasks.Get<RemovalTask>());
        }

        #endregion

        #region Localization
        /// <summary>
        /// Static, so the nested RemovalTask can read its progress message through it.
        /// </summary>
        private static readonly Localizer loc = new Localizer();
        #endregion

        #region RemovalTask class

        private class RemovalTask : CommonInstallTask
        {
            #region OnRun()
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Remove non-removable components.
                feedback.Message = loc.Get("ProgressMessageRemoveServices", "Removing AutoReply service");
                InstallServicesConfig.RemoveAutoReply(this.Manager.Log);
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
