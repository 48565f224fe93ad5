/*
 * Registers the Workserver module as an installer feature, for a Workserver either on the server
 * machine itself or on a remote machine. Configuration first queues the service-account step. It
 * then adds registry, share, image and outgoing access requirements to the shared
 * RequireWelleTecServer task. Finally it runs ConfigTask, which writes registry settings,
 * configures the service, registers a remote machine with the server and configures the printer
 * driver. Deconfiguration removes the registry entry and, on a remote machine, unregisters it from
 * the server.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Validation;
using TaskWizard;

namespace CommonInstall.Features
{
    /// <summary>
    /// Workserver installation.
    /// </summary>
    public class WorkServerFeature : Feature 
    {
        const string MsiFeatureName = "Workserver";

        static readonly Localizer loc = new Localizer();
        
        public WorkServerFeature(Feature parent, FeatureCollection siblings) : base(new Guid("{E026AA7C-77A8-4312-80BD-7BE31A6E0EC2}"), parent, siblings)
        {
 			Name = loc.Get("Name", "Workserver Module");
			Description = loc.Get("Description", "Install Workservers locally or remotely. Remote installations can offload tasks associated with inbound and outbound message conversion across multiple machines.");
            // The default command-line name is "WorkServer", spelled differently from
            // MsiFeatureName, which is only used for the MSI install and removal lists.
            CommandLineName = loc.Get("CommandLineName", "WorkServer");
		}

        protected override void AddPreparationTasks(TaskCollection tasks) {
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
            tasks.AddOnce(SharedTasks.Get<InstallMdac>());
            // MSMQ and the 2005 PIAs are prerequisites here but for none of the web features in
            // this document.
            tasks.AddOnce(SharedTasks.Get<InstallMsmq>());
            tasks.AddOnce(SharedTasks.Get<InstallPia2005>());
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

        protected override void AddConfigurationTasks(TaskCollection tasks) {
            // Queued before RequireWelleTecServer and ConfigTask; ConfigTask later passes
            // Manager.Settings.ServiceAccount and ServiceAccountChanged to the registry and
            // service configuration.
            tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());

            RequireWelleTecServer requireWelleTecServerTask = SharedTasks.Get<RequireWelleTecServer>();
            // The flags are ORed onto the shared task's existing Requirements, so requirements
            // added by other features are kept rather than replaced.
            requireWelleTecServerTask.Requirements |= (ServerAccessRequirements.RegistryReadAccess | ServerAccessRequirements.ShareReadAccess | 
                ServerAccessRequirements.ShareWriteAccess | ServerAccessRequirements.ShareDeleteAccess | 
                ServerAccessRequirements.ImageAllAccess | ServerAccessRequirements.OutgoingAllAccess);    
            tasks.AddOnce(requireWelleTecServerTask);

            // Queued after the server requirement check within the configuration stage.
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }

        protected override void AddDeconfigurationTasks(TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RemovalTask>());
        }

        class ConfigTask : CommonInstallTask
        {
            public ConfigTask()
            {
                // Thirty seconds is the estimate given to the progress display.
                ExpectedRunDuration = TimeSpan.FromSeconds(30);
            }

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageWorkServer", "Configuring WorkServer");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;

                // Each sub-step sets feedback.Progress.Message, so the progress line names the
                // step that is currently running.
                feedback.Progress.Message = loc.Get("ProgessMessageWorkServerRegistry", "Configuring WorkServer registry");
                // Updates the registry to associate the workserver path with the workserver name.
                RegistryConfig.CreateWorkServer(Manager.Settings.InstallFolder, Manager.Settings.ServiceAccount, Manager.Settings.IsUpgrade, Manager.Settings.ExistingVersion, Manager.Log);

                feedback.Progress.Message = loc.Get("ProgessMessageWorkServerConfig", "Configuring WorkServer service");

                // Configure services
                InstallServicesConfig.ConfigureWorkserver(Manager.IsLocalServer, Manager.Settings.InstallFolder, Manager.Settings.ServiceAccount, Manager.Settings.ServiceAccountChanged, Manager.Settings.IsUpgrade, Manager.Log);

                // Only on a machine other than the local server is this machine's name registered
                // with the server named in settings.
                if (Manager.IsLocalServer == false)
                {
                    feedback.Progress.Message = loc.Get("ProgessMessageWorkServerRegister", "Registering remote WorkServer");
                    // Update rfserverNames list
                    InstallServicesConfig.RegisterRemoteWorkserver(Manager.Settings.WelleTecServerName, Environment.MachineName, Manager.Log);
                }

                // The printer driver is configured on both local and remote installs.
                InstallServicesConfig.ConfigurePrinterDriver(Manager.Settings.InstallFolder, Manager.Log);

                // Request the reboot happen at the last possible moment.
                if (Manager.Settings.UserRequestedRestart)
                    IsRebootRequired = true;
            }
        }

        /// <summary>
        /// Removes the Workserver registry entry; on a remote machine it also unregisters its own
        /// machine name from the named server.
        /// </summary>
        class RemovalTask : CommonInstallTask
        {
            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Runs on local and remote installs alike, before any remote unregistration.
                RegistryConfig.RemoveWorkServer(Manager.Log);

                if (Manager.IsLocalServer == false)
                {
                    feedback.Message = loc.Get("ProgessMessageRemoteWorkServerUnregister", "Unregistering remote WorkServer");
                    // Update rfserverNames list
                    InstallServicesConfig.UnregisterRemoteWorkserver(Manager.Settings.WelleTecServerName, Environment.MachineName, Manager.Log);
                }
            }
        }
    }
}
