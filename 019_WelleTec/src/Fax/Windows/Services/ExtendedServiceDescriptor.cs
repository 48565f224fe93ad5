using System;
using Fax.Localization;
using Proc = Fax.Processes;

namespace Fax.Windows.Services
{
	/// <summary>Extends the service descriptor with properties unique to services.</summary>
	public class ExtendedServiceDescriptor : Proc.ServiceDescriptor, IExtendedServiceDescriptor
	{
		private string eventSourceName;

		/// <summary>Creates a new instance of the <see cref="Fax.Windows.Services.ExtendedServiceDescriptor"/> class.</summary>
		public ExtendedServiceDescriptor()
		{
			this.Instance = GetCommandLineInstance();
			this.ProvideCreationAndStartupInstallers = true;
		}

		/// <summary>The name of the process including the instance suffix, if any.</summary>
		public override string Name
		{
			get
			{
				if (string.IsNullOrEmpty(this.Instance))
				{
					return base.Name;
				}
				// The display name gets the instance in brackets, for example "Fax (2)", while the
				// service name uses a dot suffix.
				return (string)new LocalizedString(this.GetType(), "ServiceDescriptorNameWithInstanceFormat", "{0} ({1})", base.Name, this.Instance);
			}
			set { base.Name = value; }
		}

		/// <summary>Gets/sets the name of the windows service, automatically appending the name of this instance.</summary>
		public override string ServiceName
		{
			get
			{
				if (string.IsNullOrEmpty(this.Instance))
				{
					return base.ServiceName;
				}

				// For example a base name "Fax" with instance "2" gives "Fax.2".
				return string.Format("{0}.{1}", base.ServiceName, this.Instance);
			}
			set
			{
				// The check uses the name passed in, without the instance suffix.
				this.EnsureUniqueNames(value, this.EventSourceName);
				base.ServiceName = value;
			}
		}

		/// <summary>The event source, required, to use to log event entries to the server's event log.</summary>
		public string EventSourceName
		{
			get { return this.eventSourceName; }
			set
			{
				this.EnsureUniqueNames(this.ServiceName, value);
				this.eventSourceName = value;
			}
		}

		private void EnsureUniqueNames(string service, string source)
		{
			// The check is skipped until both names are set, so either may be assigned first.
			if (source == null || service == null)
			{
				return;
			}

			// The names are compared ignoring case, so "Fax" and "fax" count as equal.
			if (string.Compare(source, service, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				throw new ArgumentException("The event source name must be different from the service name.");
			}
		}

		/// <summary>Gets/Sets the instance to run the service as away from other instances running the same service. Null when no instance is given.</summary>
		public string Instance { get; set; }

		/// <summary>Gets/Sets whether to STOP the service (and log via the EventLog API) if any non-fatal exception prevents this service from operating normally?</summary>
		public bool FailHard { get; set; }

		/// <summary>Gets/Sets whether on install an .exe should be automatically wired to provide its own service create/start utility functions for use with the <em>Installutil</em> .NET utility for configuring Windows Services. Defaults to true.</summary>
		public bool ProvideCreationAndStartupInstallers { get; set; }

		/// <summary>The type of the settings of the service.</summary>
		public Type SettingsType { get; set; }

		/// <summary>The display name of the settings, the name of the service.</summary>
		public string SettingsDisplayName { get { return this.Name; } }

		/// <summary>Returns the value listed first on the command line after the command line option /Instance: if any.</summary>
		public static string GetCommandLineInstance()
		{
			var command = new ServiceCommandLineBuilder(Environment.GetCommandLineArgs());
			var instance = command.Instance;
			// An empty instance is turned into null, so callers only need to test for null.
			if (!String.IsNullOrEmpty(instance))
			{
				return instance;
			}
			return null;
		}
	}
}
