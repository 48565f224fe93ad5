/*
 * Installer step that starts a Windows service during install and stops it during uninstall,
 * undoing each on rollback. Uninstall stores in args.State whether the service was actually
 * running, and uninstall rollback reads that flag so it restarts only a service it stopped itself.
 * ServiceHelper carries out the start and stop with a five-minute timeout, while progress text
 * goes to the installer context.
 */
using System;
using Fax.Installation;
using Fax.Localization;
using Fax.Processes;

namespace Fax.Windows.Services
{
    public class ServiceStartupInstaller : Installer
    {
        readonly IServiceDescriptor descriptor;
        /// <summary>
        /// Applied to every ServiceHelper start and stop this installer makes.
        /// </summary>
        readonly TimeSpan serviceTimeout = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Set by the constructor and returned as InstallOrder, so callers place this step among
        /// other installers.
        /// </summary>
        readonly int startOrder = 0;

        public ServiceStartupInstaller(IServiceDescriptor descriptor, int startOrder)
        {
            this.descriptor = descriptor;
            this.startOrder = startOrder;
        }

        public override string Name
        {
            get
            { 
                // Formats the descriptor's display name into the localized step name.
                return new LocalizedString(this.GetType(), "Name", "{0} Service Start Up", this.descriptor.Name);
            }
        }

        public override int InstallOrder
        {
            get 
            { 
                return this.startOrder;
            }
        }

        public override int UninstallOrder
        {
            get 
            { 
                return 40000; // Do this after restart-less new services and old services are removed, so the "old" setting can be preserved.
            }
        }

        public override int ExpectedTicks
        {
            get { return 10; }
        }

        protected override void OnInstalling(InstallerEventArgs args)
        {
            this.Start(args.Context);
        }

        protected override void OnInstallRollingBack(InstallerEventArgs args)
        {
            // Stop checks for the service first, so rolling back an install also works when the
            // service is missing or was never started.
            this.Stop(args.Context);
        }

        protected override void OnUninstalling(UninstallEventArgs args)
        {
            // Stores the bool returned by Stop; OnUninstallRollingBack casts State back to bool.
            args.State = this.Stop(args.Context);
        }

        protected override void OnUninstallRollingBack(InstallerEventArgs args)
        {
            // True only when Stop found the service running and stopped it, so a service that was
            // already stopped stays stopped.
            bool stopped = (bool) args.State;

            if (stopped)
            {
                this.Start(args.Context);
            }
        }

        void Start(IInstallerContext context)
        {
            context.Action = string.Format(new LocalizedString(this.GetType(), "StartingService", "Starting service '{0}'."), this.descriptor.ServiceName);
            ServiceHelper.Start(this.descriptor.ServiceName, true, this.serviceTimeout);
        }

        bool Stop(IInstallerContext context)
        {
            context.Action = string.Format(new LocalizedString(this.GetType(), "StoppingService", "Stopping service '{0}'."), this.descriptor.ServiceName);
            // Means "was running and has been stopped"; it stays false when the service does not
            // exist or is already stopped.
            bool stopped = false;

            if (ServiceHelper.Exists(this.descriptor.ServiceName))
            {
                stopped = ServiceHelper.IsRunning(this.descriptor.ServiceName);

                if (stopped)
                {
                    ServiceHelper.Stop(this.descriptor.ServiceName, true, this.serviceTimeout);
                    context.Detail = string.Format(new LocalizedString(this.GetType(), "StoppedService", "Stopped service '{0}'."), this.descriptor.ServiceName);
                }
                else
                {
                    context.Detail = string.Format(new LocalizedString(this.GetType(), "ServiceAlreadyStopped", "Service '{0}' is already stopped."), this.descriptor.ServiceName);
                }
            }
            else
            {
                context.Detail = string.Format(new LocalizedString(this.GetType(), "ServiceDoesNotExist", "Service '{0}' does not exist."), this.descriptor.ServiceName);
            }

            return stopped;
        }
    }
}
