/*
 * Describes the alerting module as one installable feature and supplies the tasks it adds to each
 * phase of its lifecycle. The base Feature class calls these Add...Tasks overrides when its
 * required actions include the matching phase. Preparation checks the platform and runtime
 * prerequisites. Installation and uninstallation pass the MSI feature name to the installer task,
 * and configuration and deconfiguration queue the nested task classes. ConfigTask writes registry
 * settings and then creates services, while RemovalTask works in reverse, removing services before
 * registry settings.
 */
using System;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
  class AlertingFeature : Feature
  {
    /// <summary>
    /// Used both as the default command-line name and as the MSI feature name given to the
    /// installer, so the two match unless a localized CommandLineName replaces the default.
    /// </summary>
    private const string MsiFeatureName = "Alerting";

    public AlertingFeature(Feature parent, FeatureCollection siblings)
      : base(new Guid("{34F367DD-4681-4f6f-958A-FCAFE6DBA678}"), parent, siblings)
    {
      Name = loc.Get("Name", "Alerting Module");
      Description = loc.Get("Description", "Provides alerting and monitoring services.");
      CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
    }

    protected override void AddPreparationTasks(TaskCollection tasks)
    {
      tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
      // Requests .NET with 4.5 as this feature's minimum version.
      tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
      tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
      tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
      tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
    }

    protected override void AddInstallationTasks(TaskCollection tasks)
    {
      var installer = SharedTasks.Get<InstallWelleTec>();
      // Records this feature's MSI name on the installer task before queuing it, so the installer
      // knows which MSI feature to add.
      installer.MsiFeaturesToInstall.Add(MsiFeatureName);
      tasks.AddOnce(installer);
    }

    protected override void AddUninstallationTasks(TaskCollection tasks)
    {
      var installer = SharedTasks.Get<InstallWelleTec>();
      // Removal uses the same installer task type, but the name goes into the removal list
      // instead.
      installer.MsiFeaturesToRemove.Add(MsiFeatureName);
      tasks.AddOnce(installer);
    }

    protected override void AddConfigurationTasks(TaskCollection tasks)
    {
      // Queued ahead of ConfigTask, which reads Manager.Settings.ServiceAccount when it creates
      // the registry settings.
      tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());
      tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
      tasks.AddOnce(SharedTasks.Get<ConfigTask>());
    }

    protected override void AddDeconfigurationTasks(TaskCollection tasks)
    {
      tasks.AddOnce(SharedTasks.Get<RemovalTask>());
    }

    private static readonly Localizer loc = new Localizer();

    private class ConfigTask : CommonInstallTask
    {
      protected override void OnRun(ITaskFeedback feedback)
      {
        // The base run happens before any progress message or registry work.
        base.OnRun(feedback);

        feedback.Message = loc.Get("ProgressMessageCreateAlertingRegistry", "Configuring Alerting registry");
        RegistryConfig.CreateAlerting(Manager.Settings.InstallFolder, Manager.Settings.ServiceAccount, Manager.Settings.IsUpgrade, Manager.Log);

        feedback.Message = loc.Get("ProgressMessageCreateAlertingServices", "Creating Alerting services");
        InstallServicesConfig.ConfigureAlerting(Manager.Settings.WelleTecServerName, Manager.Settings.IsUpgrade, Manager.Log);
      }

      private static readonly Localizer loc = new Localizer();
    }

    private class RemovalTask : CommonInstallTask
    {
      protected override void OnRun(ITaskFeedback feedback)
      {
        base.OnRun(feedback);

        feedback.Message = loc.Get("ProgressMessageRemoveAlertingServices", "Removing Alerting services");
        InstallServicesConfig.RemoveAlerting(Manager.Log);

        feedback.Message = loc.Get("ProgressMessageRemoveAlertingRegistry", "Removing Alerting registry");
        RegistryConfig.RemoveAlerting(Manager.Log);
      }

      private static readonly Localizer loc = new Localizer();
    }
  }
}
