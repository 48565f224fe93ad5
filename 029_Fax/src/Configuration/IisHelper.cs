using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Fax.Localization;
using Fax.Machine;
using Fax.Storage;

namespace Fax.Configuration
{
    /// <summary>
    /// The IIS helper abstract class.
    /// </summary>
    public abstract class IisHelper
    {
        #region Const

        private const string VersionKeyPath = @"HKLM\SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
        private const string VersionMajorKeyName = "MajorVersion";
        private const string VersionMinorKeyName = "MinorVersion";

        /// <summary>
        /// The default site.
        /// </summary>
        public const string DefaultSite = "Default Web Site";

        /// <summary>
        /// The default FTP site.
        /// </summary>
        public const string DefaultFtpSite = "Default FTP Site";

        #endregion

        #region Properties

        /// <summary>
        /// The silverlight mime mappings.
        /// </summary>
        public readonly IList<IisMimeMapping> SilverlightMimeMappings = new[]
                                                                            {
                                                                                new IisMimeMapping
                                                                                    {
                                                                                        // These instances are per helper. They are readonly
                                                                                        // fields, but the list elements and the mappings
                                                                                        // themselves can still be changed by callers.
                                                                                        Extension = ".xap",
                                                                                        MimeType = "application/x-silverlight-app"
                                                                                    },
                                                                                new IisMimeMapping
                                                                                    {
                                                                                        Extension = ".xaml",
                                                                                        MimeType = "application/xaml+xml"
                                                                                    },
                                                                                new IisMimeMapping
                                                                                    {
                                                                                        Extension = ".xbap",
                                                                                        MimeType = "application/x-ms-xbap"
                                                                                    }
                                                                            };

        /// <summary>
        /// The ASP.NET 2.0 script mappings.
        /// </summary>
        public readonly IList<IisScriptMapping> AspNet20ScriptMappings = new[]
                                                                             {
                                                                                 new IisScriptMapping
                                                                                     {
                                                                                         // The "*" extension together with the ScriptEngine
                                                                                         // flag maps every request, whatever its extension,
                                                                                         // to the 2.0 ISAPI. Its path is computed when the
                                                                                         // helper is constructed, so DotNetHelper must be
                                                                                         // able to resolve the 2.0 folder at that point.
                                                                                         Extension = "*",
                                                                                         Flags = IisScriptMappingFlags.ScriptEngine,
                                                                                         Path =
                                                                                             Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V20), @"aspnet_isapi.dll"),
                                                                                         Verbs = new[] { "OPTIONS,GET,HEAD,POST,PUT,DELETE,TRACE" }
                                                                                     }
                                                                             };

        /// <summary>
        /// The ASP.NET 4.0 script mappings.
        /// </summary>
        public readonly IList<IisScriptMapping> AspNet40ScriptMappings = new[]
                                                                             {
                                                                                 new IisScriptMapping
                                                                                     {
                                                                                         // As with the 2.0 map, this is a wildcard mapping to
                                                                                         // the 4.0 ISAPI. The folder is resolved when the
                                                                                         // helper is constructed.
                                                                                         Extension = "*",
                                                                                         Flags = IisScriptMappingFlags.ScriptEngine,
                                                                                         Path =
                                                                                             Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V40), @"aspnet_isapi.dll"),
                                                                                         Verbs = new[] { "OPTIONS,GET,HEAD,POST,PUT,DELETE,TRACE" }
                                                                                     }
                                                                             };

        /// <summary>
        /// Gets the installed IIS version.
        /// </summary>
        public static Version InstalledVersion
        {
            // The registry is read again on every access, and nothing is cached. A change made
            // during setup is therefore seen on the next read.
            get
            {
                // Each missing registry value reads as 0. So with no W3SVC parameters present, the
                // result is version 0.0, which IsInstalled treats as "not installed". For example,
                // MajorVersion 7 and MinorVersion 5 produce 7.5, which selects Iis75Helper.
                int major = Registry.Read(VersionKeyPath, VersionMajorKeyName, 0);
                int minor = Registry.Read(VersionKeyPath, VersionMinorKeyName, 0);

                return new Version(major, minor);
            }
        }

        /// <summary>
        /// The version.
        /// </summary>
        public Version Version
        {
            // This instance property simply rereads the registry. It does not report the version
            // the helper was chosen for, so the two can differ if IIS changes after construction.
            get
            {
                return InstalledVersion;
            }
        }

        /// <summary>
        /// Gets whether or not IIS is installed.
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                // new Version() is 0.0. Any installed version, including 0.1, compares greater
                // than it, so only a missing or zero entry counts as not installed.
                return InstalledVersion > new Version();
            }
        }

        public static bool IsIisSmtpInstalled
        {
            get
            {
                // Only the presence of the Start value of the SMTPSvc service key is checked. Its
                // value, which is the service start mode, is not inspected, so a disabled service
                // still counts as installed.
                return Registry.Exists("HKEY_LOCAL_MACHINE\\System\\CurrentControlSet\\Services\\SMTPSvc", "Start");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the helper for the installed IIS.
        /// </summary>
        /// <returns>A <see cref="IisHelper"/> instance.</returns>
        public static IisHelper GetHelperForInstalledIis()
        {
            // This check runs before the version ladder so that a missing IIS produces its own
            // message instead of the "only version 5.0 or later" one.
            if (!IsInstalled)
            {
                throw new InvalidOperationException(new LocalizedString(typeof(IisHelper), "CreateFailed.NoIIS", "Cannot create an instance because IIS is not installed.").Value);
            }

            Version version = InstalledVersion;
            // The checks must stay in descending order, because each one is a lower bound. For
            // example, 8.5 matches the first test and gets Iis8Helper. If 7.0 were tested first,
            // 7.5 and 8.x would wrongly get Iis7Helper.
            if (version >= new Version(8, 0))
            {
                return new Iis8Helper();
            }
            if (version >= new Version(7, 5))
            {
                return new Iis75Helper();
            }
            if (version >= new Version(7, 0))
            {
                return new Iis7Helper();
            }
            if (version >= new Version(6, 0))
            {
                return new Iis6Helper();
            }
            if (version >= new Version(5, 0))
            {
                return new Iis5Helper();
            }

            // This is reached only for versions above 0.0 and below 5.0, for example 4.0.
            throw new InvalidOperationException(
                new LocalizedString(
                    typeof(IisHelper), "CreateFailed.OldIIS",
                    "Cannot create an instance for IIS version {0} because only version {1} or later are supported.", version, new Version(5, 0)
                    ).Value);
        }

        /// <summary>
        /// Creates a web site.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="address">The IP address to listen on.</param>
        /// <param name="port">The port to listen on.</param>
        /// <param name="isFtp">Whether this is an FTP site.</param>
        public void CreateSite(string siteName, string address, int port, bool isFtp = false)
        {
            // Every public wrapper follows the same pattern. It delegates to the version-specific
            // On… override and converts any failure into an InvalidOperationException with a
            // localized message. Some wrappers keep the cause as InnerException, and others drop
            // it.
            try
            {
                OnCreateSite(siteName, address, port, isFtp);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "CreateSite.Failed", "Unable to create site.").Value, exception);
            }
        }

        /// <summary>
        /// Gets whether or not the specified site exists.
        /// </summary>
        /// <param name="siteName">The name of the site to check.</param>
        /// <returns>True if the site exists.</returns>
        public bool DoesSiteExist(string siteName)
        {
            try
            {
                return OnDoesSiteExist(siteName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "DoesSiteExist.Failed", "Unable to determine if site exists.").Value, exception);
            }
        }

        /// <summary>
        /// Gets the user name of the IIS anonymous user.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="subName">The sub name.</param>
        /// <returns>The user name.</returns>
        public string GetAnonymousUser(string siteName, string subName)
        {
            try
            {
                return OnGetAnonymousUser(siteName, subName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "GetAnonymousUser.Failed", "Unable to determine the IIS anonymous user name").Value, exception);
            }
        }

        /// <summary>
        /// Creates an application in a site.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="applicationName">The directory name for the new application.</param>
        /// <param name="physicalPath">The full path for the new application directory.</param>
        public void CreateApplication(string siteName, string applicationName, string physicalPath)
        {
            try
            {
                OnCreateApplication(siteName, applicationName, physicalPath);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "CreateApplication.Failed", "Unable to create web application '{0}' under '{1}'.", applicationName, siteName).Value, exception);
            }
        }

        /// <summary>
        /// Gets whether or not the specified application exists.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="applicationName">The application name to check.</param>
        /// <returns>True if the application exists.</returns>
        public bool DoesApplicationExist(string siteName, string applicationName)
        {
            try
            {
                return OnDoesApplicationExist(siteName, applicationName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "DoesApplicationExist.Failed", "Unable to determine if application '{0}' exists.", applicationName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Deletes an application.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="applicationName">The application name to delete.</param>
        /// <returns>True if the application was deleted.</returns>
        public bool DeleteApplication(string siteName, string applicationName)
        {
            try
            {
                return OnDeleteApplication(siteName, applicationName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "DeleteApplication.Failed", "Unable to delete application '{0}'.", applicationName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Creates a virtual directory.
        /// </summary>
        /// <param name="path">The parent application or virtual path.</param>
        /// <param name="directoryName">The directory name for the new virtual directory.</param>
        /// <param name="physicalPath">The full path for the new virtual directory.</param>
        public void CreateVirtualDirectory(string path, string directoryName, string physicalPath)
        {
            try
            {
                OnCreateVirtualDirectory(path, directoryName, physicalPath);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CreateVirtualDirectory.Failed", "Unable to create virtual directory '{0}'.", directoryName).Value,
                    exception);
            }
        }

        public void CreateFtpVirtualDirectory(string path, string directoryName, string physicalPath)
        {
            try
            {
                OnCreateFtpVirtualDirectory(path, directoryName, physicalPath);

            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CreateFtpDirectory.Failed", "Unable to create virtual directory '{0}'.", directoryName).Value,
                    exception);

            }
        }

        /// <summary>
        /// Gets whether or not the specified virtual directory exists.
        /// </summary>
        /// <param name="path">The parent application or virtual path.</param>
        /// <param name="directoryName">The name of the virtual directory to check.</param>
        /// <returns>True if the virtual directory exists.</returns>
        public bool DoesVirtualDirectoryExist(string path, string directoryName)
        {
            try
            {
                return OnDoesVirtualDirectoryExist(path, directoryName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "DoesVirtualDirectoryExist.Failed", "Unable to determine if virtual directory '{0}' exists.", directoryName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Deletes a virtual directory.
        /// </summary>
        /// <param name="path">The parent application or virtual path.</param>
        /// <param name="directoryName">The directory name to delete.</param>
        /// <returns>True if the virtual directory was deleted.</returns>
        public bool DeleteVirtualDirectory(string path, string directoryName)
        {
            try
            {
                return OnDeleteVirtualDirectory(path, directoryName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "DeleteVirtualDirectory.Failed", "Unable to delete virtual directory '{0}'.", directoryName).Value,
                    exception);
            }
        }

        public bool DeleteFtpVirtualDirectory(string path, string directoryName)
        {
            try
            {
                return OnDeleteFtpVirtualDirectory(path, directoryName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "DeleteFtpVirtualDirectory.Failed", "Unable to delete virtual directory '{0}'.", directoryName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Check existance of domain
        /// </summary>
        /// <param name="domainName">Domain alias name</param>
        /// <returns>True if the domain alias exists.</returns>
        public bool DoesSmtpAliasExist(string domainName)
        {
            try
            {
                return OnDoesSmtpAliasExist(domainName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                 new LocalizedString(GetType(), "DoesSmtpAliasExist.Failed", "Unable check status of '{0}'.domain alias.", domainName).Value, exception);

            }
        }

        /// <summary>
        /// Create a domain alias
        /// </summary>
        /// <param name="domainName">Domain alias name</param>
        public void CreateSmtpAliasDomain(string domainName)
        {
            try
            {
                OnCreateSmtpAliasDomain(domainName);

            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                 new LocalizedString(GetType(), "CreateSmtpAlias.Failed", "Unable to create domain alias '{0}'.", domainName).Value, exception);

            }
        }

        /// <summary>
        /// Delete a domain alias
        /// </summary>
        /// <param name="domainName">Domain alias name</param>
        public bool DeleteSmtpAliasDomain(string domainName)
        {
            try
            {
                return OnDeleteSmtpAliasDomain(domainName);

            }
            catch (Exception exception)
            {
                // The message text here says "create" even though this wraps a delete. Only the
                // resource key differs from the create wrapper.
                throw new InvalidOperationException(
                 new LocalizedString(GetType(), "DeleteSmtpAlias.Failed", "Unable to create domain alias '{0}'.", domainName).Value, exception);

            }
        }

        /// <summary>
        /// Sets the parent directory paths.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to enable parent paths for.</param>
        /// <param name="enable">True to enable.</param>
        public void SetParentPaths(string siteName, string directoryName, bool enable)
        {
            try
            {
                OnSetParentPaths(siteName, directoryName, enable);
            }
            catch (Exception)
            {
                // The original exception is not attached here, so the cause is lost to the caller.
                // The same holds for SetDefaultDocument, SetAccess, SetFtpAccess, both
                // SetAuthentication overloads, SetCredential and SetDefaultApplication.
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetParentPaths.Failed", "Unable to set parent paths for '{0}'.", directoryName).Value
                    );
            }
        }

        /// <summary>
        /// Sets the default document names.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set the default document for.</param>
        /// <param name="documentNames">The list of doucment names. e.g. default.aspx</param>
        public void SetDefaultDocument(string siteName, string directoryName, string documentNames)
        {
            try
            {
                OnSetDefaultDocument(siteName, directoryName, documentNames);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(
                        GetType(), "SetDefaultDocument.Failed",
                        "Unable to set default document for '{0}', siteName='{1}', directoryName='{2}', documentNames='{3}'."
                        , directoryName, siteName, directoryName, documentNames).Value
                    );
            }
        }

        /// <summary>
        /// Sets the access.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set the access for.</param>
        /// <param name="access">The required access.</param>
        public void SetAccess(string siteName, string directoryName, IisDirectoryAccess access)
        {
            try
            {
                OnSetAccess(siteName, directoryName, access);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetAccess.Failed", "Unable to set access for '{0}'.", directoryName).Value
                    );
            }
        }

        public void SetFtpAccess(string siteName, string directoryName, IisDirectoryAccess access)
        {
            try
            {
                OnSetFtpAccess(siteName, directoryName, access);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetFtpAccess.Failed", "Unable to set access for '{0}'.", directoryName).Value
                    );
            }
        }

        /// <summary>
        /// Sets the script maps.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set the script maps for.</param>
        /// <param name="mappings">The mappings to set.</param>
        public void SetScriptMaps(string siteName, string directoryName, IEnumerable<IisScriptMapping> mappings)
        {
            try
            {
                OnSetScriptMaps(siteName, directoryName, mappings);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetScriptMaps.Failed", "Unable to set script maps for '{0}'.", directoryName).Value, exception);
            }
        }

        /// <summary>
        /// Registers the MIME maps. This method is idempotent.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to register the MIME maps for.</param>
        /// <param name="mappings">The MIME maps to set.</param>
        /// <returns>The MIME maps that were actually registered.</returns>
        public IList<IisMimeMapping> RegisterMimeMaps(string siteName, string directoryName, IEnumerable<IisMimeMapping> mappings)
        {
            try
            {
                // The returned list comes from the override. According to the summary, it is the
                // subset of mappings actually registered, so calling this again with the same
                // mappings is expected to be harmless.
                return OnRegisterMimeMaps(siteName, directoryName, mappings);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RegisterMimeMaps.Failed", "Unable to register MIME maps for '{0}'.", directoryName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Sets whether or not to emulate IE7.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set IE7 emulation for.</param>
        /// <param name="enable">True to emulate IE7; otherwise false.</param>
        public void SetIe7Emulation(string siteName, string directoryName, bool enable)
        {
            try
            {
                OnSetIe7Emulation(siteName, directoryName, enable);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetIE7Emulation.Failed", "Unable to set IE7 emulation for '{0}'.", directoryName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Sets custom HTTP reponse header.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set the header for.</param>
        /// <param name="customHeader">Custom header.</param>
        public void SetCustomHeader(string siteName, string directoryName, string customHeader)
        {
            try
            {
                OnSetCustomHeader(siteName, directoryName, customHeader);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetCustomHeader.Failed", "Unable to set custom header {0} for '{1}'.", customHeader, directoryName)
                        .Value,
                    exception);
            }
        }

        /// <summary>
        /// Sets the pool name for the application.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="applicationName">The application to set the pool for.</param>
        /// <param name="pool">The required pool.</param>
        public void SetApplicationPool(string siteName, string applicationName, string pool)
        {
            try
            {
                OnSetApplicationPool(siteName, applicationName, pool);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetApplicationPool.Failed", "Unable to set application pool for '{0}'.", applicationName).Value,
                    exception);
            }
        }

        /// <summary>
        /// Sets whether authentication access mode should be enabled or disabled.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set authentication for.</param>
        /// <param name="access">The required access.</param>
        /// <param name="isEnable">Turns the authentication method on or off.</param>
        public void SetAuthentication(string siteName, string directoryName, IisAuthenticationAccess access, bool isEnable)
        {
            try
            {
                OnSetAuthentication(siteName, directoryName, access, isEnable);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetAuthentication.Failed", "Unable to set authentication method for '{0}'.", directoryName).Value
                    );
            }
        }

        /// <summary>
        /// Sets whether authentication access mode should be enabled.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to enable authentication for.</param>
        /// <param name="access">The required access.</param>
        public void SetAuthentication(string siteName, string directoryName, IisAuthenticationAccess access)
        {
            try
            {
                // This overload always enables the method. It passes isEnable true and uses its
                // own message key.
                OnSetAuthentication(siteName, directoryName, access, true);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetAuthenticationSignature2.Failed", "Unable to enable authentication method for '{0}'.", directoryName)
                        .Value
                    );
            }
        }

        /// <summary>
        /// Sets the user name and password of the credential to use for the apppool.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="directoryName">The directory to set the credential for.</param>
        /// <param name="userName">The account user name.</param>
        /// <param name="password">The account password.</param>
        public void SetCredential(string siteName, string directoryName, string userName, string password)
        {
            try
            {
                OnSetCredential(siteName, directoryName, userName, password);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetCredential.Failed", "Unable to set the App Pool credential for '{0}'.", directoryName).Value
                    );
            }
        }

        /// <summary>
        /// Sets the application as the default application.
        /// </summary>
        /// <param name="directoryName">The application name.</param>
        public void SetDefaultApplication(string directoryName)
        {
            try
            {
                OnSetDefaultApplication(directoryName);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "SetDefaultApplication.Failed", "Unable to set '{0}' as the default application.", directoryName)
                        .Value);
            }
        }

        /// <summary>
        /// Sets the smart host address for IIS SMTP
        /// </summary>
        /// <param name="hostAddress">Smart host address</param>
        public void SetSmtpSmartHost(string hostAddress)
        {
            try
            {
                OnSetSmtpSmartHost(hostAddress);
            }
            catch (Exception exception)
            {
                // The SMTP relay and smart-host wrappers throw a plain Exception, not
                // InvalidOperationException. Callers that catch only InvalidOperationException
                // will not catch these.
                throw new Exception(
                    new LocalizedString(GetType(), "SettingSmartHostFailed", "Setting smart host failed.").Value, exception);
            }
        }

        /// <summary>
        /// Gets smart host name
        /// </summary>
        public string GetSmtpSmartHost()
        {
            // The SMTP get and set calls that follow are not wrapped. Exceptions from the override
            // reach the caller unchanged and without a localized message.
            return OnGetSmtpSmartHost();
        }

        /// <summary>
        /// Gets smtp max message size
        /// </summary>
        public int GetSmtpMaxMessageSize()
        {
            return OnGetSmtpMaxMessageSize();
        }

        /// <summary>
        /// Sets smtp max message size
        /// </summary>
        public void SetSmtpMaxMessageSize(int maxMessageBytes)
        {
            OnSetSmtpMaxMessageSize(maxMessageBytes);
        }

        /// <summary>
        /// Gets smtp max session size
        /// </summary>
        public int GetSmtpMaxSessionSize()
        {
            return OnGetSmtpMaxSessionSize();
        }

        /// <summary>
        /// Sets smtp max session size
        /// </summary>
        public void SetSmtpMaxSessionSize(int maxSessionBytes)
        {
            OnSetSmtpMaxSessionSize(maxSessionBytes);
        }

        /// <summary>
        /// Removes the ip address of a server from the ip relay list.
        /// this will remove access to smtp if the ip address is not
        /// otherwised exempt from this setting (like the local machine).
        /// </summary>
        public void RemoveFromSmtpRelayIpList(string ipAddress)
        {
            try
            {
                OnRemoveFromSmtpRelayIpList(ipAddress);
            }
            catch (Exception exception)
            {
                throw new Exception(
                    new LocalizedString(GetType(), "RemoveSmptIpRelayFailed", "Error removing {0} from smtp relay list.", ipAddress).Value, exception);
            }
        }

        /// <summary>
        /// Adds specified ip address to the smtp ip relay list.
        /// </summary>
        public void AddToSmtpRelayIpList(string ipAddress)
        {
            try
            {
                OnAddToSmtpRelayIpList(ipAddress);
            }
            catch (Exception exception)
            {
                throw new Exception(
                    new LocalizedString(GetType(), "AddSmptIpRelayFailed", "Error adding {0} to smtp relay list.", ipAddress).Value, exception);
            }
        }

        /// <summary>
        /// Returns a list of all the ip addresses in the ip relay list
        /// </summary>
        public List<string> GetSmtpRelayIpList()
        {
            try
            {
                return OnGetSmtpRelayIpList();
            }
            catch (Exception exception)
            {
                throw new Exception(
                    new LocalizedString(GetType(), "GetSmtpRelayIpListFailed", "Error retrieving the smtp relay list.").Value, exception);
            }
        }

        /// <summary>
        /// Registers ASP.NET version 2.0 with IIS.
        /// </summary>
        /// <param name="directoryName">The directory name in which to scope ASP.NET.</param>
        public void RegisterAspNet20(string directoryName)
        {
            try
            {
                string fileName = Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V20), "aspnet_regiis.exe");
                // "-ir" registers ASP.NET with IIS first, and "-s" then scopes the script maps to
                // the directory. Both runs must exit with 0, otherwise the wrapped exception is
                // thrown.
                Run(fileName, "-ir");
                // The metabase path is always under site 1 (W3SVC/1). So the -s scope applies to
                // the application of that name in the first site, whatever site the other calls
                // used. For example, "Fax" gives W3SVC/1/ROOT/Fax/.
                var path = String.Format("W3SVC/1/ROOT/{0}/", directoryName);
                Run(fileName, String.Format("-s \"{0}\"", path));
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RegisterAspNet20.Failed", "Unable to register ASP.NET 2.0 application '{0}' with IIS.", directoryName).
                        Value, exception);
            }
        }

        /// <summary>
        /// Registers ASP.NET version 4.0 with IIS.
        /// </summary>
        /// <param name="directoryName">The directory name in which to scope ASP.NET.</param>
        public void RegisterAspNet40(string directoryName)
        {
            try
            {
                string fileName = Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V40), "aspnet_regiis.exe");
                // This is the same two-step order as the 2.0 registration, but it uses the 4.0
                // aspnet_regiis. The scope path is again fixed to site 1.
                Run(fileName, "-ir");
                var path = String.Format("W3SVC/1/ROOT/{0}/", directoryName);
                Run(fileName, String.Format("-s \"{0}\"", path));
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RegisterAspNet40.Failed", "Unable to register ASP.NET 4.0 application '{0}' with IIS.", directoryName).
                        Value, exception);
            }
        }

        /// <summary>
        /// Registers WCF version 3.0 with IIS.
        /// </summary>
        /// <param name="directoryName">The directory name in which to scope WCF. Not used with IIS 7.</param>
        public void RegisterWcf30(string directoryName)
        {
            try
            {
                // The 3.0 tool lives in a "Windows Communication Foundation" subfolder of the 3.0
                // folder. The 4.0 tool below sits directly in the 4.0 folder.
                string fileName = Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V30),
                    @"Windows Communication Foundation\ServiceModelReg.exe");
                Run(fileName, "-ir");
                // From IIS 7 onward, only the "-ir" step runs, and directoryName is ignored. Below
                // 7.0, the registration is also scoped to W3SVC/1/ROOT/<directoryName>/.
                if (InstalledVersion < new Version(7, 0))
                {
                    var path = String.Format("W3SVC/1/ROOT/{0}/", directoryName);
                    // ServiceModelReg takes its scope as "-s:" with a colon, unlike aspnet_regiis,
                    // which takes "-s" followed by a space.
                    Run(fileName, String.Format("-s:\"{0}\"", path));
                }
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RegisterWcf30.Failed", "Unable to register WCF 3.0 application '{0}' with IIS.", directoryName).
                        Value, exception);
            }
        }

        /// <summary>
        /// Registers WCF version 4.0 with IIS.
        /// </summary>
        /// <param name="directoryName">The directory name in which to scope WCF. Not used with IIS 7.</param>
        public void RegisterWcf40(string directoryName)
        {
            try
            {
                string fileName = Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V40),
                    @"ServiceModelReg.exe");
                Run(fileName, "-ir");
                // As in RegisterWcf30, the scope step is skipped on IIS 7 and later.
                if (InstalledVersion < new Version(7, 0))
                {
                    var path = String.Format("W3SVC/1/ROOT/{0}/", directoryName);
                    Run(fileName, String.Format("-s:\"{0}\"", path));
                }
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RegisterWcf40.Failed", "Unable to register WCF 4.0 application '{0}' with IIS.", directoryName).
                        Value, exception);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs a registration tool synchronously and hides its window. It throws
        /// InvalidOperationException if the tool cannot be started or if it returns any exit code
        /// other than zero. The caller's thread blocks until the tool exits.
        /// </summary>
        protected void Run(string exePath, string args)
        {
            var name = Path.GetFileName(exePath);
            int exitCode;
            Process process = null;
            try
            {
                // The shell is not used, so exePath must be a full path to an executable file, not
                // a document or a bare command resolved by file association. Standard output is
                // redirected only so it can be drained; its text is discarded.
                process = new Process
                              {
                                  StartInfo =
                                      {
                                          FileName = exePath,
                                          Arguments = args,
                                          UseShellExecute = false,
                                          CreateNoWindow = true,
                                          RedirectStandardOutput = true
                                      }
                              };

                process.Start();
                // Reading standard output to the end before waiting avoids a deadlock. With output
                // redirected, a child that fills the pipe buffer would block forever while this
                // thread waits for it to exit. Reversing these two lines can hang setup on a tool
                // that writes a lot of output.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The exit code is captured here because the process object is disposed in the
                // finally block below. After that, ExitCode can no longer be read, so the check
                // against zero is made on this local copy.
                exitCode = process.ExitCode;
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "Run.Error", "Error executing '{0}'.", exePath).Value, exception);
            }
            finally
            {
                if (process != null)
                    process.Dispose();
            }

            // A non-zero exit code is treated as failure, even though the process started and ran.
            // This check sits outside the try block, so the "Run.ExitCode" message is not wrapped
            // in the "Run.Error" exception.
            if (exitCode != 0)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "Run.ExitCode", "Process '{0}' returned exit code {1}.", name, exitCode).Value);
            }
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Each version-specific helper implements all of these. The public wrappers above add only
        /// the exception translation, so argument checks, idempotence and behaviour for a missing
        /// site are all up to each override.
        /// </summary>
        protected abstract void OnCreateSite(string siteName, string address, int port, bool isFtp);
        protected abstract bool OnDoesSiteExist(string siteName);
        protected abstract string OnGetAnonymousUser(string siteName, string subName);

        protected abstract void OnCreateApplication(string siteName, string applicationName, string physicalPath);
        protected abstract bool OnDoesApplicationExist(string siteName, string applicationName);
        protected abstract bool OnDeleteApplication(string siteName, string applicationName);

        protected abstract void OnCreateVirtualDirectory(string path, string directoryName, string physicalPath);
        protected abstract void OnCreateFtpVirtualDirectory(string path, string directoryName, string physicalPath);
        protected abstract bool OnDoesVirtualDirectoryExist(string path, string directoryName);
        protected abstract bool OnDeleteVirtualDirectory(string path, string directoryName);
        protected abstract bool OnDeleteFtpVirtualDirectory(string path, string directoryName);

        protected abstract bool OnDoesSmtpAliasExist(string domainName);
        protected abstract void OnCreateSmtpAliasDomain(string domainName);
        protected abstract bool OnDeleteSmtpAliasDomain(string domainName);

        protected abstract void OnSetParentPaths(string siteName, string directoryName, bool enable);
        protected abstract void OnSetDefaultDocument(string siteName, string directoryName, string documentNames);

        protected abstract void OnSetAccess(string siteName, string directoryName, IisDirectoryAccess access);
        protected abstract void OnSetFtpAccess(string siteName, string directoryName, IisDirectoryAccess access);

        protected abstract void OnSetScriptMaps(string siteName, string directoryName, IEnumerable<IisScriptMapping> mappings);
        protected abstract IList<IisMimeMapping> OnRegisterMimeMaps(string siteName, string directoryName, IEnumerable<IisMimeMapping> mappings);

        protected abstract void OnSetIe7Emulation(string siteName, string directoryName, bool enable);
        protected abstract void OnSetCustomHeader(string siteName, string directoryName, string customHeader);

        protected abstract void OnSetApplicationPool(string siteName, string applicationName, string pool);

        protected abstract void OnSetAuthentication(string siteName, string directoryName, IisAuthenticationAccess access, bool isEnable);
        protected abstract void OnSetCredential(string siteName, string directoryName, string userName, string password);

        protected abstract void OnSetDefaultApplication(string directoryName);

        protected abstract string OnGetSmtpSmartHost();
        protected abstract void OnSetSmtpSmartHost(string hostAddress);

        protected abstract int OnGetSmtpMaxMessageSize();
        protected abstract void OnSetSmtpMaxMessageSize(int maxMessageBytes);

        protected abstract int OnGetSmtpMaxSessionSize();
        protected abstract void OnSetSmtpMaxSessionSize(int maxSessionBytes);

        protected abstract void OnRemoveFromSmtpRelayIpList(string ipAddress);
        protected abstract void OnAddToSmtpRelayIpList(string ipAddress);
        protected abstract List<string> OnGetSmtpRelayIpList();

        #endregion

        #region Types

        /// <summary>
        /// This enum distinguishes web, FTP and SMTP sites for the subclasses. It is not used in
        /// this file.
        /// </summary>
        protected enum SiteType
        {
            Web,
            Ftp,
            Smtp
        }

        #endregion
    }
}
