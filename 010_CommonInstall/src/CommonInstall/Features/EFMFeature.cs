using System;
using System.ServiceProcess;

using WelleTec.Tools.Localization;
using TaskWizard;
using CommonInstall.Tasks;
using WelleTec.Install;

namespace CommonInstall.Features
{
    /// <summary>
    /// Feature for the fax server admin console, installed as the EFM feature of the shared
    /// WelleTec package rather than through its own installer package.
    /// </summary>
    public class EFMFeature : Feature
    {
        static readonly Localizer loc = new Localizer();

        public EFMFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{3BFEFA9B-5FDB-43a8-8C09-C5C174E54F69}"), parent, siblings)
        {
            Name = loc.Get("Name", "WelleTec Enterprise Fax Manager");
            Description = loc.Get("Description", "A 32-bit application providing fax server administration and configuration.");
            // The command-line name falls back to the package feature name, so the switch and the
            // package feature match unless localized.
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
        }

        // Things that must be done in the parent walk
        protected override void AddPreparationTasks(TaskCollection tasks)
        {
            // AddOnce keeps one copy of each runtime task even when several features ask for it.
            tasks.AddOnce(SharedTasks.Get<InstallVc2005>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
        }

        // Things that must be done in the elevation walk
        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            // The shared InstallWelleTec task collects feature names from every feature, so this
            // only adds to its list; the package runs once for all of them.
            install.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }

        // Things that must be done in the elevation walk
        protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            install.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }

        // Things that must be done in the configuration walk
        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            // The server check is added before the registry task so the configuration never runs
            // without a server name to write.
            tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }

        class ConfigTask : CommonInstallTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);
                feedback.Message = loc.Get("ProgressMessage", "Configuring EFM registry");
                RegistryConfig.CreateEFM(
                    Manager.Settings.WelleTecServerName,
                    Manager.Log);
            }
        }

        /// <summary>
        /// Must match the feature name inside the shared installer package; it is also the default
        /// command-line name.
        /// </summary>
        const string MsiFeatureName = "EFM";
    }
}
