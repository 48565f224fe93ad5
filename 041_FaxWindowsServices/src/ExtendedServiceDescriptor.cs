/*
 * Describes a Windows service whose names vary with an instance string taken from the process
 * command line, letting several copies of one service sit side by side. When Instance is set, the
 * display Name gets a localized "{0} ({1})" form. ServiceName becomes the base name plus a dot and
 * the instance. Setting either ServiceName or EventSourceName checks that the two differ.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Fax.Processes;
using Fax.Installation;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Windows.Services
{
	public class ExtendedServiceDescriptor : ServiceDescriptor, IExtendedServiceDescriptor
	{
		private string eventSourceName;

		public ExtendedServiceDescriptor() 
		{
			Instance = GetCommandLineInstance();
			ProvideCreationAndStartupInstallers = true;
		}

		public override string Name { 
			get { 
				if(string.IsNullOrEmpty(Instance)) return base.Name;
				return new LocalizedString(GetType(), "ServiceDescriptorNameWithInstanceFormat", "{0} ({1})", base.Name, Instance);
			} 
		
			set { base.Name = value; } 
		}

		public override string ServiceName {
			get {
				if(string.IsNullOrEmpty(Instance)) return base.ServiceName;
				// For base name Svc and instance 2 this returns Svc.2.
				return String.Format("{0}.{1}", base.ServiceName, Instance); 
			}
			set {
				// The new name is checked against the current EventSourceName before it is stored,
				// so a source equal to it makes the set throw.
				EnsureUniqueNames(value, EventSourceName);
				base.ServiceName = value;
			}
		}

		public string EventSourceName
		{
			get { return eventSourceName; }
			set { 
				EnsureUniqueNames(ServiceName, value);
				eventSourceName = value; 
			}
		}

		private void EnsureUniqueNames(string service, string source)
		{
			// The comparison ignores case under the invariant culture, so Svc and SVC count as
			// equal. A null on either side skips the check.
			if(source != null && service != null && string.Compare(source, service, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				throw new ArgumentException("The event source name must be different from the service name.");
			}
		}

		public string Instance { get; set; }

		public bool FailHard { get; set; }

		public bool ProvideCreationAndStartupInstallers { get; set; }

		public Type SettingsType { get; set; }

		public string SettingsDisplayName { get { return Name; } }

		public static string GetCommandLineInstance()
		{
			var commandLine = new ServiceCommandLineBuilder(Environment.GetCommandLineArgs());
			var instance = commandLine.Instance;
			// An empty instance becomes null.
			if(!string.IsNullOrEmpty(instance)) return instance;
			return null;
		}
	}
}
