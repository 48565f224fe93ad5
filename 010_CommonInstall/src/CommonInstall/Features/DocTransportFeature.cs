/*
 * Defines the DocTransport installer feature, which owns the fax driver, PPG and P2P_TCPReceiver
 * child features and can stay selected without any of them. Preparation queues Windows Server,
 * .NET, runtime, MDAC, MSMQ and port reservation tasks. Install and uninstall add the DocTransport
 * MSI feature to the shared install task. Configuration first gathers the service account, server
 * access and SQL connection. A config task then writes registry and service settings and, on a
 * remote machine, registers with the server, updates SQL and creates the RPC service.
 * Deconfiguration undoes this, recording a failure to unregister from the server as non-critical.
 */
using System;
using System.Linq;
using System.Text;
using WelleTec.Tools.Localization;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using System.Reflection;
using Fax.WindowsInstaller;
using WelleTec.Tools.Database;
using WelleTec.Tools.Validation;
using System.Net.Sockets;
using CommonInstall.Tasks.Configuration;
using WelleTec.Tools.Registry;
using System.Threading;
using System.Management;

namespace CommonInstall.Features
{
    public class DocTransportFeature : Feature
    {
        protected static readonly Localizer loc = new Localizer();
        private const string MsiFeatureName = "DocTransport";

        #region Initialization
        public DocTransportFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{E650B74D-D393-4fda-B8D7-10503E6E29B9}"), parent, siblings)
        {
            Name = loc.Get("Name", "DocTransport Module");
            Description = loc.Get("Description", "Install DocTransport locally or remotely. Remote installations can offload inbound and outbound messaging tasks across multiple machines.");
            // The command-line name falls back to the MSI feature name when no localized value is
            // found.
            CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
            // Keeps this feature selectable even when none of the three sub-features below are
            // chosen.
            CanExistWithoutChildren = true;

            // Each child gets this feature as its parent and the same SubFeatures collection as
            // its siblings.
            SubFeatures.Add(new DialogicDriversFeature(this, SubFeatures));
            SubFeatures.Add(new PPGFeature(this, SubFeatures));
            SubFeatures.Add(new P2P_TCPReceiverFeature(this, SubFeatures));
        }
        #endregion

        #region Installation and Removal
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            // Windows Server is required for both local and remote installs
            tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

            // if a .Net version of a higher release version is detected then the lower release version will not be installed i.e when .Net v4.8 is detected then v4.7.2 is not installed
            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2005>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
            tasks.AddOnce(SharedTasks.Get<InstallMdac>());
            tasks.AddOnce(SharedTasks.Get<InstallMsmq>());
            tasks.AddOnce(SharedTasks.Get<ReservePorts>());
        }

        protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            install.MsiFeaturesToInstall.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }

        protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
        {
            InstallWelleTec install = SharedTasks.Get<InstallWelleTec>();
            install.MsiFeaturesToRemove.Add(MsiFeatureName);
            tasks.AddOnce(install);
        }
        #endregion

        #region Configuration and Reconfiguration
        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            //the service log-in account must be picked before everything else
            tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());

            RequireWelleTecServer requireServer = SharedTasks.Get<RequireWelleTecServer>();
            // The |= adds the registry-read and image-access flags on top of whatever other
            // features already set on this shared task, instead of replacing them.
            requireServer.Requirements |= ServerAccessRequirements.RegistryReadAccess | ServerAccessRequirements.SpecificImageAccess;
            tasks.AddOnce(requireServer);

            // The connection string is gathered before ConfigTask is queued, because ConfigTask
            // reads Manager.Settings.SqlConnectionStringInfo.
            tasks.AddOnce(SharedTasks.Get<GetSqlConnectionString>());
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RemovalTask>());
        }

        #region Classes
        private class ConfigTask : CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                #region Update Registry
                feedback.Message = loc.Get("ProgressMessageCreateRegistry", "Configuring DocTransport registry");

                // Connection strings are written first; CreateDocTransport then uses the User-role
                // string from the same settings.
                RegistryConfig.CreateServerConnectionStrings(Manager.Settings.SqlConnectionStringInfo, Manager.Log);

                // The last flag is true only on Windows 2008 R2; every other Windows version
                // passes false.
                RegistryConfig.CreateDocTransport(Manager.Settings.InstallFolder, Manager.Settings.ServerGuid
                    , Manager.Settings.WelleTecServerName, Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.User)
                    , Manager.Settings.ServiceAccount
                    , Manager.Settings.IsUpgrade, Manager.Environment.Is64Bit
                    , Manager.Environment.Windows == WindowsVersion.Windows2008R2, Manager.Log);

                // Upgrades skip this registration, so it runs only on the first install.
                if (Manager.Settings.IsUpgrade == false)
                {
                    RegistryConfig.RegisterServerWithEFM(System.Environment.MachineName, Manager.Log);
                }
                #endregion Update Registry

                #region Configure Services
                feedback.Message = loc.Get("ProgressMessageInstall", "Configuring DocTransport services");
                // Service configuration runs for both local and remote installs; everything inside
                // the following if runs only on a remote machine.
                InstallServicesConfig.ConfigureDocTransport(Manager.Settings.InstallFolder, Manager.Settings.IsUpgrade, Manager.Settings.ExistingVersion, Manager.Log);

                //create the remote connectivity resourses
                if (Manager.IsLocalServer == false)
                {
                    //Register m2_<machinename> and dt_<servername>_<machinename>
                    feedback.Message = loc.Get("ProgressMessageUpdateRegistry", "Registering DocTransport on server");
                    // Inside this branch IsLocalServer is false, so the remote flag passed as
                    // !IsLocalServer is always true here.
                    InstallServicesConfig.RegisterDocTransport(
                        Manager.Settings.WelleTecServerName, System.Environment.MachineName, !Manager.IsLocalServer, Manager.Settings.RemoteImageFolder,
                        Manager.Settings.DocTransportQueueServer /*existingM2_<machinename>*/, Manager.Settings.LicensingServerName, Manager.Log);

                    // Writes the remote image folder to the database over the User-role
                    // connection, using the configured SQL command timeout.
                    SqlConfig.UpdateDocTransportConfig(Manager.Settings.RemoteImageFolder, Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.User), Manager.Settings.ServerGuid, Manager.Log, Manager.Settings.SqlCommandTimeout);

                    feedback.Message = loc.Get("ProgressMessageCreateServices", "Creating RPC service");
                    RegistryConfig.CreateRPC(Manager.Settings.InstallFolder, Manager.Log);
                }
                #endregion Configure Services
            }
        }

        private class RemovalTask : CommonInstallTask
        {
            /// <summary>
            /// This field hides the outer loc inside RemovalTask, so this task's strings are looked
            /// up through its own Localizer.
            /// </summary>
            private static readonly Localizer loc = new Localizer();

            /// <summary>
            /// Wraps a failure for NonCriticalErrors instead of throwing: the outer message names
            /// the part that failed, and the inner exception carries the original message plus
            /// manual-registry guidance. With the default strings, name "DocTransport" gives
            /// "Problem configuring DocTransport".
            /// </summary>
            protected static Exception GenerateNonCriticalError(Exception e, string name)
            {
                var message = string.Format(loc.Get("NonCriticalErrorMesage", "Problem configuring {0}"), name);
                var log = string.Format(loc.Get("DocTransportErrorMessage", "{0}  To configure {1}, Remote servers may require manually updating the registry keys if the host is unreachable. Please refer to documentation."), e.Message, name);

                return new Exception(message, new Exception(log));
            }

            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageRemoveRegistry", "Unregistering remote DocTransport from server");
                // Unregistering from the server can fail, for example when the host is
                // unreachable. The failure is recorded as non-critical so the services and
                // registry are still removed.
                try
                {
                    InstallServicesConfig.UnregisterDocTransport(Manager.Settings.WelleTecServerName, System.Environment.MachineName, !Manager.IsLocalServer, Manager.Settings.InstallFolder, Manager.Log);
                }
                catch (Exception e)
                {
                    Exception error = GenerateNonCriticalError(e, MsiFeatureName);
                    Manager.NonCriticalErrors.Add(error);
                }

                feedback.Message = loc.Get("ProgressMessageRemoveServices", "Removing DocTransport services");
                // Service removal has no try, so an exception here ends the task before the RPC
                // and registry steps.
                InstallServicesConfig.RemoveDocTransport(Manager.Log);

                // Blocks the task for a fixed 45 seconds after the services are removed, before
                // the RPC service and registry are touched.
                System.Threading.Thread.Sleep(45000);

                //remove remote resourses
                if (Manager.IsLocalServer == false)
                {
                    //try to remove RPC service
                    feedback.Message = loc.Get("ProgressMessageRemoveServices", "Removing RPC service");
                    InstallServicesConfig.RemoveRPC(Manager.Log);
                }

                // Registry cleanup is the last step and runs for local and remote installs alike,
                // after the services are gone.
                RegistryConfig.RemoveDocTransport(Manager.Log);
            }
        }
        #endregion
        #endregion
    }
}
