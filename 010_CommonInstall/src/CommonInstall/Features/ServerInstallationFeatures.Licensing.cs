using System;
using TaskWizard;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using CommonInstall;

namespace CommonInstall.Features
{
    /// <summary>
    /// Licensing service feature, installed and removed as the MSI feature named "Licensing"
    /// through the shared InstallWelleTec task.
    /// </summary>
    public class LicensingServerFeature : Feature
    {
        #region Constructors
        const string MsiFeatureName = "Licensing";
        public LicensingServerFeature(Feature parent, FeatureCollection siblings) : base(new Guid("F6249B0A-E031-4123-990D-7C54A3F0F73E"), parent, siblings)
        {
            this.Name = loc.Get("Name", "Licensing Service");
            this.Description = loc.Get("Description", "Install the Licensing Service locally or remotely. Remote installations can be used for greater availability across networks.");
            // If no localized CommandLineName exists, the MSI feature name is used as the default.
            this.CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
            
            // Lets this feature stay selected even when none of its children are.
            this.CanExistWithoutChildren = true;
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            // GetAccumulatedMinimum merges the .NET version requests from all features, so this
            // asks for at least 4.5.
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            // All features share a single InstallWelleTec task; each one adds its MSI feature name
            // to the lists, so one MSI run covers every selected feature.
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
        protected static readonly Localizer loc = new Localizer();
        #endregion
    }
}
