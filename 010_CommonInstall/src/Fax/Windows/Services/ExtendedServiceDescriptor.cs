/*
 * Describes a service that can run as several named instances. The instance name is read from the
 * process command line and is appended to the service name and to the display name. The descriptor
 * also holds an event source name, which must differ from the service name without regard to case.
 * The settings display name follows Name.
 */
using System;

using Fax.Localization;
using Fax.Processes;

namespace Fax.Windows.Services {
    public class ExtendedServiceDescriptor : ServiceDescriptor, IExtendedServiceDescriptor {

        private string eventSourceName;


        public ExtendedServiceDescriptor() {
            // Instance is null when the command line gives none, and then both names fall back to
            // their base values.
            Instance = GetCommandLineInstance();
            ProvideCreationAndStartupInstallers = true;
        }


        public override string Name {
            get {
                if (string.IsNullOrEmpty(Instance))
                    return base.Name;

                // The resource can override the fallback format "{0} ({1})"; with base name "Svc"
                // and instance "Two", the fallback gives "Svc (Two)".
                return new LocalizedString(GetType(),
                    "ServiceDescriptorNameWithInstanceFormat",
                    "{0} ({1})",
                    base.Name,
                    Instance);
            }
            set {
                base.Name = value;
            }
        }

        // The ServiceName consists of the base service name plus the instance name.
        public override string ServiceName {
            get {
                if (string.IsNullOrEmpty(Instance)) {
                    return base.ServiceName;
                } else {
                    // With base name "Svc" and instance "Two", this returns "Svc.Two".
                    return string.Format("{0}.{1}", base.ServiceName, Instance);
                }
            }
            set {
                // The check uses the raw value, before any instance suffix is added, and it throws
                // before base.ServiceName changes.
                EnsureUniqueNames(value, EventSourceName);
                base.ServiceName = value;
            }
        }


        public string EventSourceName {
            get { return this.eventSourceName; }
            set {
                EnsureUniqueNames(ServiceName, value);
                this.eventSourceName = value;
            }
        }

        private void EnsureUniqueNames(string service, string source) {
            // A null on either side skips the check, so the two names can be set in either order.
            if (source == null || service == null)
                return;

            // Invariant culture with case ignored, so "svc" and "SVC" count as the same name.
            if (string.Compare(source, service, StringComparison.InvariantCultureIgnoreCase) == 0)
                throw new ArgumentException("The event source name must be different from the service name.");
        }

        public string Instance { get; set; }
        public bool FailHard { get; set; }
        public bool ProvideCreationAndStartupInstallers { get; set; }

        #region Configuration

        public Type SettingsType { get; set; }

        public string SettingsDisplayName {
            get { return this.Name; }
        }

        #endregion

        public static string GetCommandLineInstance() {
            ServiceCommandLineBuilder commandLineBuilder = new ServiceCommandLineBuilder(Environment.GetCommandLineArgs());
            string instance = commandLineBuilder.Instance;
            // An empty instance name from the command line is turned into null, so the callers'
            // IsNullOrEmpty checks see one value for "no instance".
            if (!string.IsNullOrEmpty(instance))
                return instance;

            return null;
        }
    }
}
