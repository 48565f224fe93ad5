using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
    /// <summary>
    ///     Represents an XML configuration for application services (overriding defaults). The file looks like this:
    /// 
    ///   <ApplicationServices>
    ///     <Services>
    ///       <Service Type="Fax.Logging.ILogger, WelleTec.Toolbox" Implementation="Fax.Logging.Logger, WelleTec.Toolbox" DeferInstantiation="true">
    ///         <Properties>
    ///           <Setter Property="FileName" Value="C:\WelleTec\AlternateLocation\Temp.log.xml"/>
    ///           <Adder Property="LogSegments" Instance="Fax.SmtpLogSegment, WelleTec.Toolbox" />
    ///           <Adder Property="LogSegments" Instance="Fax.FileLogSegment, WelleTec.Toolbox" />
    ///         </Properties>
    ///       </Service>
    ///     </Services>
    ///   </ApplicationServices>
    ///
    /// </summary>
    public class ApplicationServicesConfig
    {
        public const string DefaultConfigFileName = "ApplicationServices.xml";

        private static readonly object SingletonLock = new object();
        /// <summary>
        /// Volatile together with the double check in Default makes sure only one configuration
        /// object is created and published.
        /// </summary>
        private static volatile ApplicationServicesConfig singleton;

        public static ApplicationServicesConfig Default
        {
            get
            {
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

        public void Startup()
        {
            // Defaults go first so the XML file can replace any of them under the same service
            // key.
            RegisterDefaults();

            var locationsChecked = new List<string>();
            // The list collects every path tried so callers can report where the file was looked
            // for.
            var fullFilePath = LocateConfig(locationsChecked);
            if (fullFilePath != null)
            {
                var config = LoadConfig(fullFilePath);
                ApplyConfig(config);
            }
        }

        /// <summary>
        ///     Registers or sets the instances of the services the AppServices provides by default.
        /// </summary>
        public void RegisterDefaults()
        {
            ApplicationServices.Register(new ProfilerProvider());
            ApplicationServices.Register(new Logger());
            ApplicationServices.Register<ILanguageLicensor>(new NullLanguageLicensor());
            ApplicationServices.Register<ILocalizationProvider>(new NullLocalizationProvider());
            ApplicationServices.Register<IMacroExpander>(new NullMacroExpander());
            ApplicationServices.Register<IOemInfoProvider>(new DefaultOemInfoProvider());
        }

        /// <summary>
        ///     Loads the configuration from a file.
        /// </summary>
        /// <param name="fullFilePath">The full path of the file to load from (defaulted automatically if unspecified).</param>
        /// <returns>The configuration from the specified file.</returns>
        public ApplicationServicesConfigRoot LoadConfig(string fullFilePath = null)
        {
            // A null path is passed through unchanged, so the default location is left to
            // XmlStorageProvider.
            var provider = new XmlStorageProvider
                           {
                               Uri = fullFilePath,
                           };

            return provider.Load<ApplicationServicesConfigRoot>();
        }

        /// <summary>
        ///     Overwrites the configuration in the current location.
        /// </summary>
        /// <param name="config">The new configuration to save.</param>
        /// <param name="fullFilePath">The full path of the file to save to (defaulted automatically if unspecified).</param>
        public void SaveConfig(ApplicationServicesConfigRoot config, string fullFilePath = null)
        {
            if (fullFilePath == null)
            {
                // With no path the file is written beside this assembly, the first place
                // LocateConfig looks.
                fullFilePath = Path.Combine(AssemblyHelper.GetFolder(typeof(ApplicationServices).Assembly), DefaultConfigFileName);
            }

            var provider = new XmlStorageProvider
            {
                Uri = fullFilePath,
            };

            provider.Save(config);
        }

        /// <summary>
        ///     Builds a configuration object from the set of currently registered services.
        /// </summary>
        /// <returns>The configuration object.</returns>
        public ApplicationServicesConfigRoot GetConfig()
        {
            var result = new ApplicationServicesConfigRoot();

            foreach (var service in ApplicationServices.GetRegisteredServices())
            {
                // Singletons don't get included in the configuration
                if (!service.IsSingleton)
                {
                    result.Services.Add(new ApplicationServicesConfigService
                                        {
                                            Type = service.Type,
                                            Implementation = (TypeReference)service.GetInstance().GetType(),
                                        });
                }
            }

            return result;
        }

        /// <summary>
        ///     Applies the specified configuration by registering the configured services.
        /// </summary>
        /// <param name="config">The configuration to apply.</param>
        public void ApplyConfig(ApplicationServicesConfigRoot config)
        {
            foreach (var service in config.Services)
            {
                // A separate copy is taken so each deferred factory holds its own entry rather
                // than the shared loop variable.
                var serviceCapture = service;

                try
                {
                    // Entries from the file are always singletons; a failure to build or register
                    // one is logged as critical and the remaining entries still load.
                    ApplicationServices.Register(
                        service.Type,
                        () => InstantiateFromConfig(serviceCapture),
                        true,
                        service.DeferInstantiation,
                        serviceCapture.Name);
                }
                catch (Exception ex)
                {
                    // A deferred entry cannot fail here; its errors surface later from the first
                    // Get instead.
                    new Log(typeof(ApplicationServicesConfig).Name, typeof(ApplicationServicesConfig).Name).Error(LogLevel.Critical, "Error instantiating application service {0}: {1}", serviceCapture.Type.TypeName, ex);
                }
            }
        }

        private object InstantiateFromConfig(ApplicationServicesConfigService config)
        {
            // The implementation type must have a public parameterless constructor; modifiers then
            // run in file order on the new object.
            var implementation = Activator.CreateInstance(config.Implementation.GetReferencedType());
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
        ///     Locates the full path of the configuration file.
        /// </summary>
        /// <param name="locationsChecked">The locations checked.</param>
        /// <returns>Returns the full path of the configuration file, or null if no location has a configuration file..</returns>
        public string LocateConfig(List<string> locationsChecked)
        {
            // Search order is the assembly folder, its parent, then the process's current
            // directory; the first file found wins.
            var currentDirectory = AssemblyHelper.GetFolder(typeof(ApplicationServices).Assembly);

            // $(MyAssemblyBinDirectory)
            string fullFilePath = Path.Combine(currentDirectory, DefaultConfigFileName);
            locationsChecked.Add(fullFilePath);
            if (File.Exists(fullFilePath)) return fullFilePath;

            // $(MyAssemblyBinDirectory)\..
            currentDirectory = Path.GetDirectoryName(currentDirectory);
            fullFilePath = Path.Combine(currentDirectory, DefaultConfigFileName);
            locationsChecked.Add(fullFilePath);
            if (File.Exists(fullFilePath)) return fullFilePath;

            // $(CurrentDirectory)
            currentDirectory = Directory.GetCurrentDirectory();
            fullFilePath = Path.Combine(currentDirectory, DefaultConfigFileName);
            locationsChecked.Add(fullFilePath);
            if (File.Exists(fullFilePath)) return fullFilePath;

            return null;
        }
    }
}
