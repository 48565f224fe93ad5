using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;

using CommonInstall.Features;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Database;
using System.Windows.Forms;
using WelleTec.Tools.UI;
using Fax.WinForms;
using Dialog = Fax.WinForms.Dialog;
using TaskWizard;
using WelleTec.Tools.TypeConverters;
using WelleTec.Tools.Text;

namespace CommonInstall
{
	/// <summary>
	/// Holds the working settings for installation.
	/// </summary>
	public class CommonInstallSettings : TaskWizardSettings
	{
		private string installFolder;
		private string remoteImageFolder;
		private string queueServerName;
		private string licensingServerName;

		private bool isConfigOnly;
		private bool isModify;
		private bool isPrepareOnly;
		private bool isRemoval;
		private bool isRepair;

		private CommonInstallManager manager;
		private string programGroup;
		private string sourcePath;

		private Dialog profileResultViewerDialog;

		/// <summary>
		/// Initializes a new instance of the <see cref="CommonInstallSettings"/> class.
		/// </summary>
		public CommonInstallSettings()
		{
			// Defaults set here can be overridden later by Parse and then by ReadEnvironment,
			// which runs last.
			this.Suid = string.Empty;
			this.SharepointVersion = string.Empty;
			this.WebAppConfigurationMode = WebAppConfigurationMode.Automatic;
			this.RicTcpPort = "8088";
			this.RicAutoGeneratePort = true;
            this.DatabaseConfigurationMode = DatabaseConfigurationMode.None;

			this.sourcePath = string.Empty;
			this.programGroup = string.Empty;
			this.installFolder = string.Empty;
			this.remoteImageFolder = string.Empty;
			this.queueServerName = string.Empty;
			this.licensingServerName = string.Empty;
			this.isPrepareOnly = false;
			this.isConfigOnly = false;

			// Both come from the live install, so a product that is installed but not upgradable
			// leaves IsUpgrade false with ExistingVersion still set.
			this.ExistingVersion = this.RealExistingVersion;
			this.IsUpgrade = this.RealIsUpgrade;
			string upgradeAttemptedRegistryValue = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(
				Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"Install\Settings"),
				CommonInstallManager.UpgradeAttemptedRegistryValueName, string.Empty);
			// A leftover "ResumeUpgrade" marker forces upgrade mode even when RealIsUpgrade is
			// false, so an interrupted upgrade is taken up again. The match is ordinal and
			// case-sensitive.
			if (string.Compare(upgradeAttemptedRegistryValue, "ResumeUpgrade", StringComparison.Ordinal) == 0)
			{
				this.IsUpgrade = true;
			}

            this.WelleTecServerName = string.Empty;
			// LocalSystem is the default. Parse replaces it only when serviceAccountName is on the
			// command line.
			this.ServiceAccount = new ServiceCredentials(null, null, System.ServiceProcess.ServiceAccount.LocalSystem);
			this.ServiceTimeout = TimeSpan.FromSeconds(120);
			this.FeatureChangeRequests = new FeatureChangeRequestCollection();
			this.SqlConnectionStringInfo = new SqlConnectionStringInfo();

			// The server guid is always a new guid to force generation
			this.ServerGuid = Guid.NewGuid();
			// With no cluster, the collective guid equals the server guid. ReadEnvironment keeps
			// this rule when it reads an existing server.
			this.CollectiveGuid = this.ServerGuid;

			// Default common catalog to WelleTec.
			this.SqlConnectionStringInfo.CommonInitialCatalog = "WelleTec";

			this.Language = "English";
		}

		#region Public properties

		#region Debug-related properties

		/// <summary>
		/// Gets or sets whether to enable simulation mode.
		/// </summary>
		/// <remarks>
		/// Set when /simulate is on command line.
		/// </remarks>
		[Category("Debug"), Description("True to enable simulation mode.")]
		public bool Simulate { get; set; }

		/// <summary>
		/// Gets or sets whether to simulate launches of external processes.
		/// </summary>
		/// <remarks>
		/// Set when /simulateLaunches is on command line.
		/// </remarks>
		[Category("Debug"), Description("True to simulate launches of external processes.")]
		public bool SimulateLaunches { get; set; }

		/// <summary>
		/// Gets or sets whether whether to simulate an non-critical error during processing
		/// </summary>
		[Category("Debug"), Description("True to simulate non-critical error.")]
		public bool SimulateNonCriticalErrors { get; set; }

		/// <summary>
		/// Gets or sets whether to show all the parms before launching.
		/// </summary>
		/// <remarks>
		/// Set when /showLaunchParms is on command line.
		/// </remarks>
		[Category("Debug"), Description("True to show all the parms before launching.")]
		public bool ShowLaunchParms { get; set; }

		/// <summary>
		/// Gets or sets whether to show the MSI's UI.
		/// </summary>
		/// <remarks>
		/// Set when /showMsiUI is on command line.
		/// </remarks>
		[Category("Debug"), Description("True to show the MSI's UI.")]
		public bool ShowMsiUI { get; set; }

		/// <summary>
		/// Gets or sets whether to show the performance profiles
		/// </summary>
		[Category("Debug"), Description("Whether to show the performance profiles interface.")]
		public bool ShowPerformanceProfiles
		{
			get
			{
				// NOTE: If profileResultViewerDialog is null, Visible should return false
				return (profileResultViewerDialog != null) ? profileResultViewerDialog.Visible : false;
			}
			// Setting false before the dialog exists creates nothing. The getter then reports
			// false.
			set
			{
				// NOTE: If the dialog hasn't been created yet, we need to create it before it's setter will work
				if (profileResultViewerDialog == null)
				{
					if (value)
					{
						profileResultViewerDialog = new Dialog("Installation profiling", new ProfileResultViewer(), new DialogBarClose());
						profileResultViewerDialog.Show();
					}
				}
				else
				{
					profileResultViewerDialog.Visible = value;
				}
			}
		}

		#endregion // Debug-related properties

		#region Install-related properties

		/// <summary>
		/// Gets whether this is an upgrade
		/// </summary>
		[Category("Install"), Description("True if this is an upgrade, false if it is a fresh install.")]
		[XmlIgnore]
		public bool IsUpgrade { get; set; }

		/// <summary>
		/// Gets or sets whether whether to simulate PLU processing (across all installers as all the INI settings will match).
		/// </summary>
		[Category("Debug"), Description("True to enable PLU simulation mode.")]
		public bool SimulatePlu { get; set; }

		/// <summary>
		/// Gets or sets current installed version, assuming there is an installed version and that this is an upgrade.
		/// </summary>
		[Category("Install"), Description("Existing version or null if there is no existing version.")]
		[XmlIgnore]
		[TypeConverter(typeof(VersionTypeConverter))]
		public Version ExistingVersion { get; set; }

		/// <summary>
		/// Gets whether the user has requested to remove.
		/// </summary>
		/// <remarks>
		/// Set when /remove is on command line.
		/// </remarks>
		[Category("Install"), Description("True if this is a removal, false otherwise.")]
		public bool IsRemoval
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.isRemoval; }
			// Turning removal on clears modify and repair. Turning it off leaves them as they are.
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.isRemoval = value;
				if (this.isRemoval)
				{
					this.isModify = false;
					this.isRepair = false;
				}
			}
		}

		/// <summary>
		/// Gets whether the user has requested to modify.
		/// </summary>
		/// <remarks>
		/// Set when /modify is on command line.
		/// </remarks>
		[Category("Install"), Description("True if this is a modify, false otherwise.")]
		public bool IsModify
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.isModify; }
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.isModify = value;
				if (this.isModify)
				{
					this.isRepair = false;
					this.isRemoval = false;
				}
			}
		}

		/// <summary>
		/// Gets whether the user has requested to repair.
		/// </summary>
		/// <remarks>
		/// Set when /repair is on command line.
		/// </remarks>
		[Category("Install"), Description("True if this is a repair, false otherwise.")]
		public bool IsRepair
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.isRepair; }
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.isRepair = value;
				if (this.isRepair)
				{
					this.isModify = false;
					this.isRemoval = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to remove data too when removing.
		/// </summary>
		/// <remarks>
		/// Set when /removeDataToo is on command line.
		/// </remarks>
		[Category("Install"), Description("True to remove data during a removal, false otherwise.")]
		public bool RemoveDataToo { get; set; }

		/// <summary>
		/// True if using a client-only MSI.
		/// </summary>
		[Category("Install"), Description("True if using a client-only MSI.")]
		[XmlIgnore]
		public bool IsClientOnlyMsi { get; set; }

		/// <summary>
		/// Gets the MSI file name to install.
		/// </summary>
		[Category("Install"), Description("Full path to the MSI file.")]
		[XmlIgnore]
		public string MsiFile { get; set; }

		/// <summary>
		/// Gets whether the current installed version, assuming there is an installed version and that this is an upgrade, is an upgradable product.
		/// </summary>
		[Category("Install"), Description("True if the existing version is really upgradable.")]
		public bool RealIsUpgrade
		{
			// This is false when nothing is installed, because RealExistingVersion is then null.
			get
			{
				bool realIsUpgrade = false;
				Version version = this.RealExistingVersion;
				if (version != null)
				{
					realIsUpgrade = InstallVersionInfo.IsUpgradableVersion(version);
				}
				return realIsUpgrade;
			}
		}

		/// <summary>
		/// Gets current installed version, assuming there is an installed version and that this is an upgrade.
		/// </summary>
		[Category("Install"), Description("Existing version or null if there is no existing version.")]
		public Version RealExistingVersion
		{
			// This queries the installed product on every read; nothing is cached.
			get
			{
				if (!ProductInfo.IsInstalled(string.Empty))
				{
					return null;
				}
				else
				{
					return ProductInfo.GetInstalledVersion(string.Empty);
				}
			}
		}

		#endregion // Install-related properties

		#region Install folder properties

		/// <summary>
		/// Gets the selected program group.
		/// </summary>
		[Category("Install"), Description("The name of the program group.")]
		public string ProgramGroup
		{
			// A blank program group falls back to the OEM default at read time. The manager must
			// be set through Init before this is read, or the read throws.
			get { return string.IsNullOrEmpty(this.programGroup) ? this.manager.Oem.DefaultProgramGroup : this.programGroup; }
			set { this.programGroup = value; }
		}

		/// <summary>
		/// Gets the installation folder to install to.
		/// </summary>
		[Category("Install"), Description("The folder to install to.")]
		public string InstallFolder
		{
			// An explicit folder wins. Otherwise the installed base folder is used, then Program
			// Files plus the OEM product folder, then Program Files\WelleTec.
			get
			{
				string folder;
				if (string.IsNullOrEmpty(this.installFolder))
				{
					if (ProductInfo.IsInstalled(string.Empty))
					{
						folder = ProductInfo.GetBaseFolder(string.Empty);
					}
					else
					{
						// For fresh installs
						if (this.manager.Oem != null)
						{
							folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
								this.manager.Oem.DefaultProductFolder);
						} 
						else
						{
							folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
								"WelleTec");
						}
					}
				}
				else
				{
					folder = this.installFolder;
				}
				return folder;
			}

			set	{ this.installFolder = value;}
		}

		/// <summary>
		/// Gets the using specified remote image folder.
		/// </summary>
		[Category("Install"), Description("The folder for remote doc trans images.")]
		public string RemoteImageFolder
		{
			// The default follows InstallFolder, for example C:\Program Files\WelleTec gives
			// C:\Program Files\WelleTec\Image.
			get { return string.IsNullOrEmpty(this.remoteImageFolder) ? this.InstallFolder + @"\Image" : this.remoteImageFolder; }
			set { this.remoteImageFolder = value; }
		}

		/// <summary>
		/// Gets the using specified queue server name.
		/// </summary>
		[Category("Install"), Description("The name of the doc transport queue server")]
		public string DocTransportQueueServer
		{
			// An empty queue server name means "use the WelleTec server", so it follows later
			// changes to WelleTecServerName.
			get { return string.IsNullOrEmpty(this.queueServerName) ? this.WelleTecServerName : this.queueServerName; }
			set { this.queueServerName = value; }
		}

		/// <summary>
		/// Gets or sets the licensing server name.
		/// </summary>
		[Category("Install"), Description("The name of the WelleTec Licensing Server")]
		public string LicensingServerName
		{
			get { return string.IsNullOrEmpty(this.licensingServerName) ? this.WelleTecServerName : this.licensingServerName; }
			set { this.licensingServerName = value; }
		}

		#endregion // Install folder properties

		#region Required connectivity properties

		/// <summary>
		/// Gets the location of the installer's source files.
		/// </summary>
		[Category("Install"), Description("Location of the installer's source files, normally the application startup folder.")]
		public string SourcePath
		{
			// A blank source path means the current directory, read at access time. A later change
			// of working directory changes the result.
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				string full;
				if (string.IsNullOrEmpty(this.sourcePath))
				{
					full = Environment.CurrentDirectory;
				}
				else
				{
					full = this.sourcePath;
				}
				// GetFullPath resolves relative paths against the current directory, so the rooted
				// check after it only guards unusual results.
				full = Path.GetFullPath(full);
				if (!Path.IsPathRooted(full))
				{
					throw new Exception(string.Format("SourcePath must be rooted; relative paths are not allowed: '{0}'.", full));
				}
				return full;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set { this.sourcePath = value; }
		}

		/// <summary>
		/// Gets or sets the server name.
		/// </summary>
		[Category("Install"), Description("The WelleTec server name.")]
		public string WelleTecServerName { get; set; }

		/// <summary>
		/// Gets the service account credentials: name and password.
		/// </summary>
		[Category("Install"), Description("The account used by WelleTec services.")]
		public ServiceCredentials ServiceAccount { get; set; }

		/// <summary>
		/// Gets whether service account credentials were provided.
		/// </summary>
		[Category("Install"), Description("Whether the account used by WelleTec services is being updated.")]
		public bool ServiceAccountChanged { get; set; }

		/// <summary>
		/// Gets or sets the RIC TCP port for this installation.
		/// </summary>
		[Category("Install"), Description("The TCP port used by RIC.")]
		public string RicTcpPort { get; set; }

		/// <summary>
		/// Gets or sets whether to autogenerate the RIC TCP port.
		/// </summary>
		[Category("Install"), Description("Autogenerate the TCP port used by RIC.")]
		public bool RicAutoGeneratePort { get; set; }

		/// <summary>
		/// Gets or sets the RIC server for this installation.
		/// </summary>
		[Category("Install"), Description("The server where RIC receiver is installed.")]
		public string RicServer { get; set; }

		//
		// Server-wide settings
		//

		/// <summary>
		/// Gets or sets the WelleTec server guid.
		/// </summary>
		[Category("Install"), Description("The WelleTec server guid.")]
		public Guid ServerGuid { get; set; }

		[Category("Install"), Description("The guid for a WelleTec server collective.")]
		public Guid CollectiveGuid { get; set; }

		[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter)), Category("Install"), Description("Information for building SQL connection strings.")]
		public SqlConnectionStringInfo SqlConnectionStringInfo { get; set; }

		[Category("Install"), Description("Type of SQL install to be performed.")]
		public SqlInstallType SqlInstallType { get; set; }

        [Category("Install"), Description("The WelleTec database configuration mode.")]
        public DatabaseConfigurationMode DatabaseConfigurationMode { get; set; }

		#endregion // Required connectivity properties

		#region Feature-related properties

		/// <summary>
		/// Gets whether this is a preparation operation only.
		/// </summary>
		[Category("Install"), Description("True to only do preparation tasks, false to do all necessary tasks.")]
		public bool IsPrepareOnly
		{
			[System.Diagnostics.DebuggerStepThrough] 
			get { return this.isPrepareOnly; }
			// The flag is stored before the check, so after the exception both flags stay true.
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.isPrepareOnly = value;
				if (this.isPrepareOnly && this.isConfigOnly)
				{
					throw new InvalidOperationException("Cannot set both IsPrepareOnly and IsConfigOnly to true.");
				}
			}
		}

		/// <summary>
		/// Gets whether this is a configuration operation only.
		/// </summary>
		[Category("Install"), Description("True to only do coniguration tasks, false to do all necessary tasks.")]
		public bool IsConfigOnly
		{
			[System.Diagnostics.DebuggerStepThrough] 
			get { return this.isConfigOnly; }
			// As with IsPrepareOnly, the value is kept even when the exception is thrown.
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.isConfigOnly = value;
				if (this.isPrepareOnly && this.isConfigOnly)
				{
					throw new InvalidOperationException("Cannot set both IsPrepareOnly and IsConfigOnly to true.");
				}
			}
		}

		/// <summary>
		/// Gets the set of feature change requests.
		/// </summary>
		[Category("Install"), Description("Describes requests to change features.")]
		public FeatureChangeRequestCollection FeatureChangeRequests { get; set; }

		/// <summary>
		/// Gets whether the user has accepted the EULA.
		/// </summary>
		[Category("Install"), Description("True if the user has accepted the EULA.")]
		[XmlIgnore]
		public bool AcceptedEula { get; set; }

		[Category("Install"), Description("The System Unique Identifier (SUID) for this installation.")]
		public string Suid { get; set; }

		[Category("Install"), Description("The version of sharepoint installed.")]
		public string SharepointVersion { get; set; }

		#endregion // Feature-related properties

		[Category("Install"), Description("The maximum time to wait for service-related operations such as start and stop.")]
		public TimeSpan ServiceTimeout { get; set; }

		public string Language { get; set; }

		/// <summary>
		/// Gets or sets the web app configuration mode.
		/// </summary>
		[Category("Install"), Description("Web app configuration mode.")]
		public WebAppConfigurationMode WebAppConfigurationMode { get; set; }


		/// <summary>
		/// This is the SQL Command Timeout that is put in the config files. Defaults to 90 seconds.
		/// </summary>
		[Description("Defaults to 90 seconds for the SQL commands.")]
		public int SqlCommandTimeout { get; set; }

		/// <summary>
		/// Gets or sets whether the user has indicated that a restart should be scheduled if one is required.
		/// False by default.
		/// </summary>
		public bool UserRequestedRestart { get; set; }

		#endregion // Public properties

		#region Implementation

		/// <summary>
		/// Reads the current WelleTec-related environment (so that this can be used in custom UI, etc.
		/// </summary>
		private void ReadEnvironment()
		{
			// This runs after Validate, so values read here (guids, SUID, database mode) override
			// command-line and default values.
			ProductInfo.WelleTecComponents installed = ProductInfo.QueryInstalledComponents(string.Empty);

			if (this.IsUpgrade)
			{
				// Scrape existing the server guid from the server guid file, which wont be there on a client install
				if ((installed & ProductInfo.WelleTecComponents.Server) != 0)
				{
					// The server guid file exists only on server installs. Client upgrades keep
					// the fresh guid made in the constructor.
					this.ServerGuid = ProductInfo.GetServerGuid(string.Empty);
					string clusterGuid = ProductInfo.GetClusterGuid(string.Empty);
					if ( clusterGuid == string.Empty)
					{
						this.CollectiveGuid = this.ServerGuid;
					}
					else
					{
						this.CollectiveGuid = new Guid(clusterGuid);
					}
				}

				// A SUID from the license file replaces the registry SUID, and even the one given
				// with /SUID. If no SUID element exists, nodeList[0] is null and the read throws.
				this.Suid = ProductInfo.SystemUniqueIdentifier;

				// Read the license folder for a suid not tied to the registry as it may be a trial install.
				string licenseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					@"Lorvidex\Licenses\WelleTec.xml");
				if (File.Exists(licenseFile))
				{
					System.Xml.XmlDocument document = new System.Xml.XmlDocument();
					// A null resolver stops the license file from pulling in external DTDs or
					// entities.
					document.XmlResolver = null;
					document.Load(licenseFile);
					System.Xml.XmlNodeList nodeList = document.GetElementsByTagName("SUID");
					this.Suid = nodeList[0].InnerText;
				}
			}

			if (((installed & ProductInfo.WelleTecComponents.Server) != 0) || 
				((installed & ProductInfo.WelleTecComponents.DocTransport) != 0))
			{
				// The existing connection string seeds all three connection strings. The database
				// mode becomes Upgrade even on a fresh upgrade-less modify.
				string originalConnectionString = new RfDbConnection(true).GetNonDsnConnectionString(true);
				this.SqlConnectionStringInfo.SetConnectionStrings(originalConnectionString, originalConnectionString, originalConnectionString);
				this.DatabaseConfigurationMode = DatabaseConfigurationMode.Upgrade;
			}
		}

		public void Init(CommonInstallManager mgr)
		{
			this.manager = mgr;
		}

		#endregion // Implementation

		#region Core TaskWizardSettings overrides

		/// <summary>
		/// Customized variant of .Parse() that handles common settings.
		/// </summary>
		/// <param name="args">Command-line args to parse.</param>
		public override void Parse(string[] args)
		{
			// Base parsing runs first, so the options below override anything it set.
			base.Parse(args);

			//
			// Debug-related
			//

			this.Simulate = CommandLine.GetOptionValue<bool>(args, "simulate", this.Simulate);
			this.SimulateLaunches = CommandLine.GetOptionValue<bool>(args, "simulateLaunches", this.SimulateLaunches);
			this.ShowLaunchParms = CommandLine.GetOptionValue<bool>(args, "showLaunchParms", this.ShowLaunchParms);
			this.ShowMsiUI = CommandLine.GetOptionValue<bool>(args, "showMsiUI", this.ShowMsiUI);

			this.Suid = CommandLine.GetOptionValue(args, "SUID", Suid);
			
			//
			// Install-related
			//

			this.isRemoval = CommandLine.Contains(args, "remove", false);
			this.isModify = CommandLine.Contains(args, "modify", false);
			this.isRepair = CommandLine.Contains(args, "repair", false);
			this.RemoveDataToo = CommandLine.GetOptionValue<bool>(args, "removeDataToo", this.RemoveDataToo);

			//
			// Server-based settings
			//

			this.WelleTecServerName = CommandLine.GetOptionValue(args, "WelleTecServer", WelleTecServerName);

			//
			// Settings that can have their default values overriden, so only reset them if they appear on the command line
			//

			if (CommandLine.Contains(args, "serviceAccountName", true))
			{
				string serviceAccountName = CommandLine.GetOptionValue(args, "serviceAccountName", string.Empty);
				string serviceAccountPassword = CommandLine.GetOptionValue(args, "serviceAccountPassword", null);
				this.ServiceAccount = new ServiceCredentials(serviceAccountName, serviceAccountPassword);
			}
			// The timeout is in whole seconds. With no option, the current value (120 by default)
			// round-trips unchanged.
			int serviceTime = CommandLine.GetOptionValue<int>(args, "serviceTimeout", (int)this.ServiceTimeout.TotalSeconds);
			this.ServiceTimeout = TimeSpan.FromSeconds(serviceTime);
			this.DatabaseConfigurationMode = CommandLine.GetOptionValue<DatabaseConfigurationMode>(args, "databaseConfigurationMode", this.DatabaseConfigurationMode);

			//
			// Sql-related
			//

			this.SqlConnectionStringInfo.Parse("commonSqlConnectionString", "userSqlConnectionString", "installSqlConnectionString", args);
			this.WebAppConfigurationMode = CommandLine.GetOptionValue<WebAppConfigurationMode>(args, "webAppConfigurationMode", this.WebAppConfigurationMode);
			// The default is a literal 90, not the current value, so each Parse resets a timeout
			// loaded earlier.
			this.SqlCommandTimeout = CommandLine.GetOptionValue<int>(args, "sqlcommandtimeout", 90);

			//
			// Continue processing
			//

			this.Validate();
			// This is not called from OnLoaded, so loaded settings skip the environment scan.
			this.ReadEnvironment();
		}

		/// <summary>
		/// Continues to do more post-loading work.
		/// </summary>
		/// <param name="factory">The factory to use in determining settings types.</param>
		/// <remarks>
		/// Validates the settings after they have been loaded.
		/// </remarks>
		protected override void OnLoaded(TaskSettingsFactory factory)
		{
			base.OnLoaded(factory);
			this.Validate();
		}

		/// <summary>
		/// Validates current setting for interference.
		/// </summary>
		/// <exception cref="Exception">If in an invalid state.</exception>
		private void Validate()
		{
			// Disallow repair, unsupported
			if (this.isRepair)
			{
				throw new Exception(loc.Get("RepairNotSupported", "Repair is not supported."));
			}

			// Disallow some simultaneous operations
			if (this.IsUpgrade && this.isRemoval)
			{
				throw new Exception(loc.Get("CantMixUpgradeWithRemove", "Cannot remove until the upgrade has been completed; please complete the upgrade by running Setup."));
			}
			if (this.IsUpgrade && this.isModify)
			{
				throw new Exception(loc.Get("CantMixUpgradeWithModify", "Cannot modify until the upgrade has been completed; please complete the upgrade by running Setup."));
			}
			if (this.IsUpgrade && this.isRepair)
			{
				throw new Exception(loc.Get("CantMixUpgradeWithRepair", "Cannot repair until the upgrade has been completed; please complete the upgrade by running Setup."));
			}
			if (this.isRemoval && this.isModify)
			{
				throw new Exception(loc.Get("CantMixRemovalWithModify", "Cannot specify modify mode when removing."));
			}
			if (this.isRemoval && this.isRepair)
			{
				throw new Exception(loc.Get("CantMixRemovalWithRepair", "Cannot specify repair mode when removing."));
			}
			if (this.isModify && this.isRepair)
			{
				throw new Exception(loc.Get("CantMixModifyWithRepair", "Cannot specify repair mode when modifying."));
			}
		}

		#endregion // Core TaskWizardSettings overrides

		#region Localization

		private static readonly Localizer loc = new Localizer();

		#endregion // Localization
	}
}
