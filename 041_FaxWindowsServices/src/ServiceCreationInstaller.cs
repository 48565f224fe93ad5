/*
 * Installs and removes a Windows service described by an IExtendedServiceDescriptor, as one step
 * of a larger installer. Installing registers the event source and event log, deletes any stopped
 * service with the same name, and creates the service with its account, dependencies and
 * executable path. It then rewrites the service's stored command line to carry -instance.
 * Uninstalling stops and deletes the service, and removes the event source on a clean uninstall.
 * An install rollback always does the clean removal. Progress is reported through
 * args.Context.Action and Detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Installation;
using Fax.Configuration;
using Fax.Applications;
using System.ServiceProcess;
using Fax.Diagnostics;
using Fax.Processes;
using Fax.Text;
using System.IO;
using Fax.Localization;

namespace Fax.Windows.Services
{
	public class ServiceCreationInstaller : Installer
	{
		readonly List<string> additionalDependencies = new List<string>();

		public ServiceCreationInstaller(IExtendedServiceDescriptor descriptor) 
		{
			Descriptor = descriptor;
		}

		public override string Name { get { return Descriptor.Name; } }

		protected IExtendedServiceDescriptor Descriptor { get; private set; }

		protected override void OnInstalling(InstallerEventArgs e)
		{
			Create(e);
			base.OnInstalling(e);
		}

		protected override void OnInstallRollingBack(InstallerEventArgs args)
		{
			Delete(args, true);
			base.OnInstallRollingBack(args);
		}

		protected override void OnUninstalling(UninstallEventArgs args)
		{
			Delete(args, args.Clean);
			base.OnUninstalling(args);
		}

		protected override void OnUninstallRollingBack(InstallerEventArgs args)
		{
			throw new NotImplementedException("Unable to rollback the uninstall of a service.");
		}

		public ICollection<string> AdditionalServiceDependencies { get { return additionalDependencies; } }

		void Create(InstallerEventArgs args)
		{
			var productInfo = ApplicationServices.Get<IProductInfoProvider>().Info;
			// Installer parameters may override the account. Only the User account reads a
			// username and password; other accounts pass empty strings.
			var account = args.Context.GetParameter("ServiceAccount", ServiceAccount.LocalSystem);
			var username = account == ServiceAccount.User ? args.Context.GetParameter<string>("ServiceUsername") : "";
			var password = account == ServiceAccount.User ? args.Context.GetParameter("ServicePassword", "") : "";
			// Without a ServiceExe parameter, the path is the product install folder combined with
			// Descriptor.ExecutablePath.
			var path = args.Context.GetParameter("ServiceExe", Path.Combine(productInfo.InstallFolder, Descriptor.ExecutablePath));
			var eventLogName = ApplicationServices.Get<IOemInfoProvider>().Info.EventLogName;

			args.Context.Action = new LocalizedString(GetType(), "CreateAction", "Creating {0} service.", Descriptor.ServiceName);
			args.Context.Detail = string.Format(new LocalizedString(GetType(), "CreatingEventSource", "Creating event log source '{0}' for event log '{1}'."), Descriptor.EventSourceName, eventLogName);
			EventLogHelper.CreateSource(Descriptor.EventSourceName, eventLogName);
			args.Context.Detail = string.Format(new LocalizedString(GetType(), "CreatingEventLog", "Creating event log '{0}'."), eventLogName);
			EventLogHelper.CreateLog(eventLogName, productInfo.EventLogMaximumKilobytes, productInfo.EventLogOverflowAction, productInfo.EventLogRetentionDays);
			// An existing service is replaced only when it is stopped; a running one aborts the
			// install with an exception.
			if(ServiceHelper.Exists(Descriptor.ServiceName))
			{
				if(ServiceHelper.IsRunning(Descriptor.ServiceName))
				{
					throw new InvalidOperationException("Cannot install service because it is already running.");
				}
				args.Context.Detail = string.Format(new LocalizedString(GetType(), "DeletingExistingService", "Deleting '{0}' service because it already exists."), Descriptor.ServiceName);
				ServiceHelper.Delete(Descriptor.ServiceName);
			}
			// Dependencies are the descriptor's own services followed by any added through
			// AdditionalServiceDependencies.
			var dependencies = new List<string>(Descriptor.ServicesDependedOn);
			dependencies.AddRange(additionalDependencies);
			args.Context.Detail = string.Format(new LocalizedString(GetType(), "CreatingService", "Creating '{0}' service."), Descriptor.ServiceName);
			ServiceHelper.Create(path, Descriptor.ServiceName, Descriptor.Name, Descriptor.Description, Descriptor.DefaultStartMode, dependencies.ToArray(), account, username, password);
			// The stored command line is read back, parsed and extended, so whatever
			// ServiceHelper.Create wrote is kept and -instance is appended after it. With no
			// instance, the line is written back as parsed.
			var commandLine = ServiceHelper.GetCommandLine(Descriptor.ServiceName);
			var commandLineBuilder = new ServiceCommandLineBuilder(CommandLineBuilder.ParseCommandLine(commandLine));
			if(!string.IsNullOrEmpty(Descriptor.Instance)) commandLineBuilder.Append("-instance", Descriptor.Instance);
			ServiceHelper.SetCommandLine(Descriptor.ServiceName, commandLineBuilder.ToString());
		}

		void Delete(InstallerEventArgs args, bool clean)
		{
			args.Context.Action = new LocalizedString(GetType(), "DeleteAction", "Deleting {0} service.", Descriptor.ServiceName);
			if(ServiceHelper.Exists(Descriptor.ServiceName))
			{
				args.Context.Detail = string.Format(new LocalizedString(GetType(), "WaitingForServiceStop", "Waiting for '{0}' service to stop."), Descriptor.ServiceName);
				// Deletion only follows a stop that is given up to 30 seconds.
				ServiceHelper.Stop(Descriptor.ServiceName, true, TimeSpan.FromSeconds(30));
				args.Context.Detail = string.Format(new LocalizedString(GetType(), "DeletingService", "Deleting '{0}' service."), Descriptor.ServiceName);
				ServiceHelper.Delete(Descriptor.ServiceName);
			}
			// Without clean, the event source stays registered after the service is gone.
			if(clean)
			{
				args.Context.Detail = string.Format(new LocalizedString(GetType(), "DeletingEventSource", "Delete event log source '{0}'."), Descriptor.EventSourceName);
				EventLogHelper.DeleteSource(Descriptor.EventSourceName);
			}
		}
	}
}
