/*
 * Fills the ApplicationServices registry: Startup registers the built-in defaults, then looks for
 * ApplicationServices.xml in up to three folders and, if one is found, loads it and registers
 * every listed service. The ApplicationServices static constructor calls Default.Startup, so this
 * runs the first time the registry is touched. Registrations are keyed by type name plus optional
 * name, so a config entry for the same type and name replaces the default. Each config entry
 * becomes a singleton whose factory creates the implementation by reflection and then applies the
 * entry's property setters and adders in file order. GetConfig and SaveConfig go the other way,
 * building a config from the registry and writing it out as XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Metrics.Performance;
using Fax.Reflection;
using Fax.Storage;
using Fax.Text;

namespace Fax.Applications
{
	// This is in a separate file to prevent the ApplicationServices file from forcing all references
	// in the project to include System.Xml.Serialization.

    /// <summary>
    /// Searches for and loads configuration for use with <see cref="ApplicationServices"/>. If
    /// <see cref="ApplicationServicesConfig.DefaultConfigFileName"/> exists in the same directory as
    /// this class is defined in, that configuration will be used.
    /// </summary>
    public class ApplicationServicesConfig
    {
        /// <summary>
        /// Guards creation of the single ApplicationServicesConfig instance returned by Default.
        /// </summary>
        static readonly object SingletonLock = new object();

        /// <summary>
        /// File name searched for.
        /// </summary>
        public const string DefaultConfigFileName = "ApplicationServices.xml";

        /// <summary>
        /// Volatile, so the unlocked null check in Default sees a fully published instance.
        /// </summary>
        static volatile ApplicationServicesConfig singleton;

        public static ApplicationServicesConfig Default
        {
            get
            {
                // Double-checked locking: once the instance exists, the outer check skips the
                // lock; the inner check keeps two racing threads from each creating one.
                if (singleton == null)
                {
                    lock (SingletonLock)
                    {
                        if (singleton == null)
                        {
                            singleton = new ApplicationServicesConfig();
                        }
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// The order matters: defaults go in first so that config entries with the same key
        /// overwrite them. If no file is found, only the defaults stay registered.
        /// </summary>
        public void Startup()
        {
            RegisterDefaults();

            // LocateConfig appends each path it probes to this list.
            var locationsChecked = new List<string>();
            string source = LocateConfig(locationsChecked);

            if (source != null)
            {
                ApplicationServicesConfigRoot config = LoadConfig(source);
                ApplyConfig(config);
            }
        }

        /// <summary>
        /// Loads default configuration for application services.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not a good candidate for refactoring.")]
        public void RegisterDefaults()
        {
			// These two use the argument's own class as the registry key, while the four below are
			// keyed by their interfaces through the explicit type argument.
			ApplicationServices.Register(new ProfilerProvider());
			ApplicationServices.Register(new Logger());

			// Each default is registered as a singleton whose factory returns this already-built
			// object, so Register's immediate GetInstance creates nothing new.
			ApplicationServices.Register<ILanguageLicensor>(new NullLanguageLicensor());
			ApplicationServices.Register<ILocalizationProvider>(new NullLocalizationProvider());
			ApplicationServices.Register<IMacroExpander>(new NullMacroExpander());
			ApplicationServices.Register<IOemInfoProvider>(new DefaultOemInfoProvider());
        }

        /// <summary>
        /// Deserializes the file at the given path into an ApplicationServicesConfigRoot through
        /// XmlStorageProvider.
        /// </summary>
        public ApplicationServicesConfigRoot LoadConfig(string fullFilePath = null)
        {
            var storage = new XmlStorageProvider
            {
                Uri = fullFilePath
            };

            return storage.Load<ApplicationServicesConfigRoot>();
        }

        public void SaveConfig(ApplicationServicesConfigRoot config, string fullFilePath = null)
        {
            // Without a path, the file is written next to the assembly that defines
            // ApplicationServices, which is the first place LocateConfig probes.
            if (fullFilePath == null)
            {
				fullFilePath = Path.Combine(AssemblyHelper.GetFolder(typeof(ApplicationServices).Assembly), DefaultConfigFileName);
            }

            var storage = new XmlStorageProvider
            {
                Uri = fullFilePath
            };

            storage.Save(config);
        }

        public ApplicationServicesConfigRoot GetConfig()
        {
            var config = new ApplicationServicesConfigRoot();

            // GetRegisteredServices returns a copy taken under the registry lock, so registrations
            // made during this loop do not disturb it.
            foreach (var service in ApplicationServices.GetRegisteredServices())
            {
                if (service.IsSingleton == false)
                {
                    // GetInstance runs the factory here and creates a new object only to read its
                    // runtime type.
                    config.Services.Add(new ApplicationServicesConfigService
                    {
                        Type = service.Type,
                        Implementation = service.GetInstance().GetType()
                    });
                }
            }

            return config;
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Not ideal, but necessary.")]
        public void ApplyConfig(ApplicationServicesConfigRoot config)
        {
            // Each entry is registered on its own, so one bad entry is logged and the rest still
            // load.
            foreach (var service in config.Services)
            {
                try
                {
                    // When DeferInstantiation is false, Register calls GetInstance at once, so
                    // construction errors are caught and logged here. Deferred entries fail later,
                    // on their first Get.
                    ApplicationServices.Register(service.Type, () => InstantiateFromConfig(service), true, service.DeferInstantiation, service.Name);
                }
                catch (Exception ex)
                {
                    // The log is created only when a failure actually occurs.
                    var log = new Log(typeof(ApplicationServicesConfig).Name, typeof(ApplicationServicesConfig).Name);
                    log.Error(LogLevel.Critical, "Error instantiating application service {0}: {1}", service.Type.TypeName, ex);
                }
            }
        }

        object InstantiateFromConfig(ApplicationServicesConfigService config)
        {
            // The implementation type needs a parameterless constructor; modifiers run after
            // construction, in the order listed.
            object implementation = Activator.CreateInstance(config.Implementation.GetReferencedType());
            if (config.PropertyModifiers != null)
            {
                foreach (var modifier in config.PropertyModifiers)
                {
                    modifier.Modify(implementation);
                }
            }

            return implementation;
        }

        /// <summary>
        /// Probes three places in order: the folder of the ApplicationServices assembly, then its
        /// parent, then the current working directory. The first existing file wins, and null means
        /// none exists. For example, an assembly in …\bin is checked in …\bin first and then in the
        /// folder above it.
        /// </summary>
        public string LocateConfig(List<string> locationsChecked)
        {
			// Search in the current directory where this app service is defined:
            string dir = AssemblyHelper.GetFolder(typeof(ApplicationServices).Assembly);
            var source = Path.Combine(dir, DefaultConfigFileName);
            locationsChecked.Add(source);
            if (File.Exists(source))
            {
                return source;
            }

            // For unit tests, we need to look in the base directory, since the test will be running out of \bin\
            dir = Path.GetDirectoryName(dir);
            source = Path.Combine(dir, DefaultConfigFileName);
            locationsChecked.Add(source);
            if (File.Exists(source))
            {
                return source;
            }

            // Look for the configuration file in the current working directory.
            dir = Directory.GetCurrentDirectory();
            source = Path.Combine(dir, DefaultConfigFileName);
            locationsChecked.Add(source);
            if (File.Exists(source))
            {
                return source;
            }

            return null;
        }
    }

    /// <summary>
    /// Serialized as an ApplicationServices root element holding a Services list of Service
    /// elements.
    /// </summary>
    [XmlRoot("ApplicationServices")]
    public class ApplicationServicesConfigRoot
    {
        /// <summary>
        /// Starting with an empty list lets GetConfig add to it directly, and a file with no
        /// Services element loads as an empty list.
        /// </summary>
        public ApplicationServicesConfigRoot()
        {
            Services = new List<ApplicationServicesConfigService>();
        }

        [XmlArray("Services")]
        public List<ApplicationServicesConfigService> Services
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Type is the registry key type and Implementation is the class that gets instantiated.
    /// </summary>
    [XmlType("Service"), System.Diagnostics.DebuggerDisplay("Type={Type.TypeName}, Implementation={Implementation.TypeName})")]
    public class ApplicationServicesConfigService
    {
        public TypeReference Type
        {
            get;
            set;
        }

        public TypeReference Implementation
        {
            get; 
            set;
        }

        /// <summary>
        /// When true, the instance is created on the first Get instead of during ApplyConfig.
        /// </summary>
        [XmlAttribute]
        public bool DeferInstantiation
        {
            get;
            set;
        }

        /// <summary>
        /// The registry joins this to the type name with "~", so one type can be registered several
        /// times under different names.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Properties holds Setter and Adder elements, told apart by their XmlType names.
        /// </summary>
        [XmlArray("Properties")]
        [XmlArrayItem(typeof(ApplicationServicesConfigServicePropertySetter))]
        [XmlArrayItem(typeof(ApplicationServicesConfigServicePropertyAdder))]
        public List<ApplicationServicesConfigServicePropertyModifier> PropertyModifiers
        {
            get;
            set;
        }
    }
}
