using System;
using System.ComponentModel;

using Microsoft.Win32;

using WelleTec.Tools.Text;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Settings;
using WelleTec.Tools.Security;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
    /// <summary>
    /// Provides shared serializable settings for services.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="ServiceApplication.Settings">Settings</see> property of your
    /// service returns a reference to the <see cref="ServiceSettings"/> object. You can
    /// override this behavior and access your own derived settings object in two ways:
    /// <list type="number">
    /// <item>Override <see cref="ServiceApplication.OnCreate"/>, set new settings
    /// <see cref="ServiceApplication.Settings">Settings</see> if you do so before
    /// invoking the inherited base class method OnCreate, your settings will be used
    /// throughout the application.</item>
    /// <item>Alternatively, you can use the keyword <b>new</b> in the property definition
    /// of your new property.</item>
    /// </list>
    /// </para>
    /// <note>The menus will be created using the most derived version of the settings object and not the return value ofthe property as defined in your application.
    /// </note>
    /// </remarks>
    /// <example>
    /// The following example demonstrates the two previously described approaches.
    /// <h3>The <see cref="OnCreate">OnCreate</see> Method Approach</h3>
    /// <code>
    /// protected override bool OnCreate()
    /// {
    ///     MyServiceSettings settings = new MyServiceSettings();
    ///     Settings = settings;
    ///
    ///     return base.OnCreate ();
    /// }
    /// </code>
    ///
    /// <h3>The Replaced Property Approach</h3>
    /// <code>
    /// public new MyServiceSettings Settings
    /// {
    ///     get { return (MyServiceSettings)base.Settings; }
    /// }
    /// </code>
    ///
    /// </example>
    [Serializable]
    public class ServiceSettings : SettingsBase
    {
        /// <summary>
        /// Command-line option that names the server.
        /// </summary>
        const string OptionWelleTecServer = "FaxServer";
        /// <summary>
        /// The server-name field below is serialized under this value name, and GetFullRegKey reads
        /// the same name to find a remote host.
        /// </summary>
        const string RemoteHostRegValueName = "RemoteHost";

        #region Member variables

        /// <summary>
        /// Full hostname or IP address of WelleTec server for connecting to WelleTec.
        /// </summary>
        /// <remarks>Empty means local machine</remarks>
        [Serialize(RemoteHostRegValueName)]
        string strWelleTecServerName = string.Empty;

        /// <summary>
        /// Credentials to use for accessing WelleTec API
        /// </summary>
        readonly WelleTecCredentials credWelleTec = new WelleTecCredentials();

        /// <summary>
        /// Windows account credentials under which to run service.
        /// </summary>
        ServiceCredentials credService = new ServiceCredentials();

        [Serialize("ShowLogOnExit")]
        private bool showLogOnExit;

        private const bool DefShowLogOnExit = false;

        [Serialize("ServiceAdditionalTime")]
        int serviceAdditionalTime = DefServiceAdditionalTime;

        /// <summary>
        /// Seconds, per the property description.
        /// </summary>
        private const int DefServiceAdditionalTime = 5;

        #endregion
        #region Properties

        /// <summary>
        /// WelleTec server name used for connecting to WelleTec.
        /// </summary>
        [Category("Service"), Description("The WelleTec server that this service works for.")]
        public string WelleTecServerName
        {
            get { return strWelleTecServerName; }
            set { strWelleTecServerName = value; }
        }

        /// <summary>
        /// WelleTec account credentials under which to run service.
        /// </summary>
        [Category("Service"), Description("Credentials used to log into the WelleTec server")]
        public WelleTecCredentials WelleTecCredentials
        {
            get { return credWelleTec; }
        }

        /// <summary>
        /// Windows account credentials under which to run service.
        /// </summary>
        [Category("Service"), Description("Credentials used to log into Windows on the service host")]
        public ServiceCredentials ServiceCredentials
        {
            get { return credService; }
        }

        /// <summary>
        /// Whether to show logs after exiting the application.
        /// </summary>
        [Category("Service"), Description("Whether to show log on exit from this application."), DefaultValue(DefShowLogOnExit)]
        public bool ShowLogOnExit
        {
            get
            {
                return showLogOnExit;
            }
            set
            {
                showLogOnExit = value;
            }
        }

        /// <summary>
        /// Adds extra time in second to allow the service to startup.
        /// </summary>
        [Category("Service"), Description("Add extra time for service to startup."), DefaultValue(DefServiceAdditionalTime)]
        public int ServiceAdditionalTime
        {
            get
            {
                return serviceAdditionalTime;
            }
            set
            {
                serviceAdditionalTime = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Builds the full canonical registry key string by resolving -server, --instance, and %WelleTecRoot%
        /// </summary>
        /// <param name="strServiceSubKey">Service subkey where prefixed MachineKey and server name are to be added.</param>
        /// <param name="state">StateBase object containing command line string.</param>
        /// <returns>(String) "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\WelleTec\7.1\Fax Server #\InboundProcess"</returns>
        public static string GetFullRegKey(string strServiceSubKey, StateBase state)
        {
            // Falls back to this machine's name when the option is absent.
            string strWelleTecServer = CommandLine.GetOptionValue(state.CommandLine,
                OptionWelleTecServer, true, 1, System.Environment.MachineName);
            // The prefix keeps the {server} placeholder so it can be filled twice, once for lookup
            // and once for the result.
            string pathPrefix = ProductInfo.GetBaseRegKey(@"{server}");
            // Instance 0 adds no suffix; instance 2 turns "InboundProcess" into "InboundProcess2".
            string key = strServiceSubKey + (state.Instance == 0 ? string.Empty : state.Instance.ToString());
            string fullKey = pathPrefix + key;
            fullKey = fullKey.Replace("{server}", strWelleTecServer);

            // now see if we should check for the remote host
            object remoteHostA = RegistryUtil.GetValue(fullKey, RemoteHostRegValueName, null);

            // verify remote host is valid
            string strWelleTecRemoteServer = null != remoteHostA && string.Empty != (string)remoteHostA ?
                (string)remoteHostA : strWelleTecServer;

            // Rebuilt from the unfilled prefix, so with server A and RemoteHost B the key points
            // under B.
            return (pathPrefix + key).Replace("{server}", strWelleTecRemoteServer);
        }

        /// <summary>
        /// Loads service credentials from registry key path.
        /// </summary>
        /// <param name="creds">Service credentials.</param>
        /// <param name="regKey">Path to settings.</param>
        private void LoadServiceCredentials(ServiceCredentials creds, string regKey)
        {
            // The "ServiceAuth" name must match SaveServiceCredentials.
            creds.Load(regKey, "ServiceAuth", false);
        }

        /// <summary>
        /// Loads WelleTec credentials from registry key path.
        /// </summary>
        /// <param name="creds">WelleTec credentials.</param>
        /// <param name="regKey">Path to settings.</param>
        protected virtual void LoadWelleTecCredentials(WelleTecCredentials creds, string regKey)
        {
            creds.Load(regKey, "WelleTecAuth", true);
        }

        /// <summary>
        /// Serialized fields load first, then both credential sets from the same key.
        /// </summary>
        public override void LoadRegistry(string regKeyPath, bool refresh)
        {
            base.LoadRegistry(regKeyPath, refresh);

            LoadServiceCredentials(ServiceCredentials, regKeyPath);
            LoadWelleTecCredentials(WelleTecCredentials, regKeyPath);
        }

        /// <summary>
        /// Saves service credentials to registry key path.
        /// </summary>
        /// <param name="regKeyPath">Path to settings.</param>
        public void SaveServiceCredentials(string regKeyPath)
        {
            ServiceCredentials.Save(regKeyPath, "ServiceAuth", false, false);
        }

        /// <summary>
        /// Saves WelleTec credentials to registry key path.
        /// </summary>
        /// <param name="regKeyPath">Path to settings.</param>
        public void SaveWelleTecCredentials(string regKeyPath)
        {
            // The "WelleTecAuth" name must match LoadWelleTecCredentials.
            WelleTecCredentials.Save(regKeyPath, "WelleTecAuth", true, true);
        }

        /// <summary>
        /// Only the WelleTec credentials are written here; service credentials are saved only
        /// through SaveServiceCredentials.
        /// </summary>
        public override void Save(string regKeyPath)
        {
            SaveWelleTecCredentials(regKeyPath);

            base.Save(regKeyPath);
        }

        /// <summary>
        /// Loads a fresh copy from the registry and compares it with the in-memory one; the
        /// registry is only read.
        /// </summary>
        private bool CompareServiceCredentials(string regKey)
        {
            ServiceCredentials creds = new ServiceCredentials();
            LoadServiceCredentials(creds, regKey);
            return ServiceCredentials.Equals(creds);
        }

        private bool CompareWelleTecCredentials(string regKey)
        {
            WelleTecCredentials creds = new WelleTecCredentials();
            LoadWelleTecCredentials(creds, regKey);
            return WelleTecCredentials.Equals(creds);
        }

        public override bool Compare(string regKeyPath)
        {
            bool baseChanged = base.Compare(regKeyPath);

            // Service credentials take no part in change detection.
            bool credsChanged = !CompareWelleTecCredentials(regKeyPath);

            // True means something differs from the registry.
            return baseChanged || credsChanged;
        }

        public override void LoadCommandLine(string[] args, string optionPrefix)
        {
            // An absent option gives the machine name, not the empty string the field starts with.
            WelleTecServerName = CommandLine.GetOptionValue(args, OptionWelleTecServer, true, 1, System.Environment.MachineName);

            base.LoadCommandLine(args, optionPrefix);
        }
        #endregion
    }
}
