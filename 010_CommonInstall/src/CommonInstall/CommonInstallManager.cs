/*
 * Drives the product suite's setup wizard through install, upgrade, modify, repair and removal.
 * OnInitialize must run first: it works out where the product is or will be installed, then loads
 * the file manifest, the OEM branding and the environment, picks the MSI and builds the feature
 * tree. OnDoWork then reads the saved install state from the registry, rejects unsupported
 * existing versions, and applies unattended or upgrade feature choices. After that it lets the
 * base wizard run the preparation, installation and configuration workers, and writes the state
 * back. The features collection, Settings and settingsRegistryPath are shared by all of these
 * steps, and the helpers for finding source files, launching tools and creating databases use them
 * too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using Fax.WindowsInstaller;
using CommonInstall.Features;
using TaskWizard;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;
using Strings = WelleTec.Tools.Text.Strings;

namespace CommonInstall
{
	/// <summary>
	/// Handles all WelleTec installation scenarios, including install, upgrade, modify, repair, or uninstall.
	/// </summary>
	public class CommonInstallManager : TaskWizardManager
	{
		//
		// static members
		//

		static readonly Localizer loc = new Localizer();

		/// <summary>
		/// InitOem looks for this file in the current directory; when it is missing, default OEM
		/// info is created instead of failing.
		/// </summary>
		const string OemFile = "oem.xml";

		/// <summary>
		/// InitManifest tries the plain name in the current directory first, then the Disk1
		/// subfolder, and throws only if both are missing.
		/// </summary>
		const string ManifestFile = "manifest.xml";
		const string ManifestFileAlt = @"Disk1\manifest.xml";

		/// <summary>
		/// Each format takes the OEM product name as {0}, so oem must be loaded before any title is
		/// built.
		/// </summary>
		static readonly string titleTextFormat = loc.Get("TitleTextFormat", "{0} Setup");
		static readonly string titleErrorTextFormat = loc.Get("TitleErrorTextFormat", "{0} Setup Error");
		static readonly string applicationShortName = loc.Get("ApplicationShortName", "Setup");

		/// <summary>
		/// GetFreshMsiInfo looks for these in Settings.SourcePath; the full suite is preferred, and
		/// the client-only package is the fallback.
		/// </summary>
		const string WelleTecMsi = "WelleTec Product Suite.msi";
		const string WelleTecClientMsi = "WelleTec Product Suite - Client.msi";

		/// <summary>
		/// Registry value names under settingsRegistryPath; SaveInstallState and LoadInstallState
		/// must use the same names for state to survive between runs.
		/// </summary>
		const string AcceptedEulaRegistryName = "AcceptedEula";
        const string SqlInstallTypeRegistryName = "SqlInstallType";
        const string InstallFolderRegistryName = "InstallFolder";
        const string WelleTecServerNameRegistryName = "WelleTecServerName";
        const string WebAppConfigurationModeName = "WebAppConfigurationMode";

		/// <summary>
		/// Relative to the product's base registry key; OnInitialize combines the two into
		/// settingsRegistryPath.
		/// </summary>
		public const string InstallSettingsRegistryPath = "Install\\Settings";

		//
		// members
		//

		public readonly TimeSpan SqlOperationTotalTime = new TimeSpan(0, 0, 0, 15);

		/// <summary>
		/// Each factory keeps the URI of the last file it loaded or saved, so environment, manifest
		/// and OEM use separate factories whose paths never overwrite one another.
		/// </summary>
		readonly TaskSettingsXmlFactory environmentFactory = new TaskSettingsXmlFactory();
		readonly FeatureCollection features = new FeatureCollection();
		readonly TaskSettingsXmlFactory manifestFactory = new TaskSettingsXmlFactory();
		readonly List<Exception> nonCriticalErrors = new List<Exception>();
		readonly TaskSettingsXmlFactory oemFactory = new TaskSettingsXmlFactory();

		// shared / accessible members
		CommonInstallEnvironment environment;
		/// <summary>
		/// These three stay null until OnInitialize runs, and a tweak-dialog reload replaces them
		/// with new instances.
		/// </summary>
		ProductManifest manifest;
		OEMInfo oem;

		/// <summary>
		/// Set only in OnInitialize; every install-state load and save reads and writes under this
		/// key, so they depend on OnInitialize having run.
		/// </summary>
		string settingsRegistryPath;

		//
		// methods
		//

		public CommonInstallManager(string[] args) : base(typeof(CommonInstallSettings), args)
		{
		}

		/// <summary>
		/// The base constructor is given typeof(CommonInstallSettings), which is why this cast
		/// holds.
		/// </summary>
		public CommonInstallSettings Settings { get { return (CommonInstallSettings)base.Settings; } }

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public FeatureCollection Features { get { return features; } }

		public CommonInstallEnvironment Environment { get { return environment; } }

		public ProductManifest Manifest { get { return manifest; } }

		public OEMInfo Oem { get { return oem; } }

		/// <summary>
		/// An upgrade counts even before install state shows any feature as fully set up.
		/// </summary>
		public bool WelleTecMightBeRunning { get { return features.IsAnythingFullySetup || Settings.IsUpgrade; } }

		public static string UpgradeAttemptedRegistryValueName
		{
			// must be unique per product version, since this is not up-upgrade safe
			get { return string.Format("UpgradeAttempted{0}", InstallVersionInfo.ThisVersion.ToString(3)); }
		}

		/// <summary>
		/// True when a server feature exists and it is being added, being removed, or left
		/// unchanged while already in some non-None state; any other combination, or no server
		/// feature, gives false.
		/// </summary>
		public bool IsLocalServer
		{
			get
			{
				var result = false;
				var server = features.Find<ServerFeature>();
				if (server != null)
				{
					if (server.RequestedChange == FeatureChange.Add)
						result = true;
					else if (server.RequestedChange == FeatureChange.Remove)
						result = true;
					else if (server.RequestedChange == FeatureChange.None && server.State != FeatureState.None)
						result = true;
				}

				return result;
			}
		}

		/// <summary>
		/// Only an explicit Remove request on the server feature counts; a server with no requested
		/// change gives false.
		/// </summary>
		public bool IsServerUninstall
		{
			get
			{
				var result = false;
				var server = features.Find<ServerFeature>();
				if (server != null && server.RequestedChange == FeatureChange.Remove)
					result = true;
				return result;
			}
		}

		protected virtual string TitleTextFormat
		{
			get { return titleTextFormat; }
		}

		protected virtual string TitleErrorTextFormat
		{
			get { return titleErrorTextFormat; }
		}

		/// <summary>
		/// Depends on oem, so this is only valid after OnInitialize has loaded or created the OEM
		/// info.
		/// </summary>
		public override string TitleText
		{
			get { return String.Format(titleTextFormat, oem.ProductName); }
		}

		public override string TitleErrorText
		{
			get { return String.Format(titleErrorTextFormat, oem.ProductName); }
		}

		public virtual string ApplicationShortName
		{
			get { return applicationShortName; }
		}

		public List<Exception> NonCriticalErrors
		{
			get { return nonCriticalErrors; }
		}

		public Tasks.WelleTecShutdown WelletecShutdown { get; set; }

		/// <summary>
		/// Turns on verbose, auto-flushed tracing and logs the version and command line before
		/// anything that can fail, so the log is useful even when initialization throws.
		/// </summary>
		protected override void OnInitialize()
		{
			Trace.AutoFlush = true;

			EzTrace.GlobalLevel = TraceLevel.Verbose;
			EzTrace.WizardTrace.Level = TraceLevel.Verbose;

			Log.Info(AboutAssembly.GetApplicationVersionText(ApplicationShortName));
			if (CommandLineArgs.Length > 0)
				Log.Info(String.Format("Command line: {0}", String.Join(" ", CommandLineArgs)));

			// determine initial settings location
			settingsRegistryPath =
				Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), InstallSettingsRegistryPath);

			// Modify and removal take their source and install folder from Windows Installer's
			// record of the product; if no install location is recorded, the product base folder
			// is used. The current directory becomes that folder's Setup subfolder, so the
			// manifest and OEM files are read from there.
			if (Settings.IsModify || Settings.IsRemoval)
			{
				string sourcePath, installLocation;
				bool clientOnly;
				GetInstalledMsiInfo(out sourcePath, out installLocation, out clientOnly);
				if (string.IsNullOrEmpty(installLocation))
					installLocation = ProductInfo.GetBaseFolder("");
				Settings.SourcePath = sourcePath;
				Settings.IsClientOnlyMsi = clientOnly;
				System.Environment.CurrentDirectory = Path.Combine(installLocation, "Setup");
			}

			// allow this, now that we've altered it for modify/removal
			// note that this doesn't affect where we search for the manifest (that's always AppDir) but the default location for --environment
			System.Environment.CurrentDirectory =
				CommandLine.GetOptionValue(CommandLineArgs, "manifest", Directory.GetCurrentDirectory());

			// Manifest and OEM must follow the directory change. The environment comes after them,
			// and GetFreshFeatures below needs it.
			InitManifest();
			InitOem();
			InitEnvironment(CommandLineArgs);

			// need for installation actions
			if (!Settings.IsModify && !Settings.IsRemoval)
			{
				string file;
				bool clientOnly;
				GetFreshMsiInfo(out file, out clientOnly);
				Settings.MsiFile = file;
				Settings.IsClientOnlyMsi = clientOnly;
			}

			// update features to point to the current manifest; this may also modify their instance list
			// the install state is applied later, when it is loaded
			features.Clear();
			// GetFreshFeatures reads the environment and IsClientOnlyMsi, both set above; saved
			// install state is applied later, in OnDoWork.
			features.AddRange(GetFreshFeatures());
		}

		protected override void OnInitSettings()
		{
			base.OnInitSettings();

			// Runs after the base has created Settings, so Init can reach both the settings object
			// and this manager.
			Settings.Init(this);
		}

		protected override bool OnDoWork(TaskWorker[] currentWorkers)
		{
			Log.Info("Loading install state at start of work.");
			// Saved state must be loaded before the checks below, since both IsModify and the
			// upgrade selection depend on which features are set up.
			LoadInstallState();

			// A modify request with nothing fully set up is treated as a plain install.
			if (Settings.IsModify && !features.IsAnythingFullySetup)
				Settings.IsModify = false;

			Log.Info(string.Format("IsUpgrade={0}, IsModify={1}, IsRemoval={2}, IsRepair={3}",
				Settings.IsUpgrade, Settings.IsModify, Settings.IsRemoval, Settings.IsRepair));

			if (Settings.ExistingVersion != null)
			{
				// Any existing version below the minimum is rejected before the switch, even
				// for upgrade, modify, removal or repair.
				if (Settings.ExistingVersion < InstallVersionInfo.MinimumUpgradeVersion)
				{
					throw new Exception(string.Format(loc.Get("CantUpgradeTooOld",
						"Cannot directly upgrade versions of {0} prior to {1}.  See the Installation Guide for information about migrating from older versions."),
						oem.ProductNameShort, InstallVersionInfo.MinimumUpgradeVersion.ToString(2)));
				}

				// The upgrade situation is consulted only on a plain run with none of the mode
				// flags set. Upgradable and NoNeedToUpgrade carry on, and every other value throws
				// with a localized message.
				if (!Settings.IsUpgrade && !Settings.IsModify && !Settings.IsRemoval && !Settings.IsRepair)
				{
					Log.Info(string.Format("Existing version: {0}", Settings.ExistingVersion));

					var upgradeSituation = InstallVersionInfo.GetUpgradeSituation(Settings.ExistingVersion);
					switch (upgradeSituation)
					{
						case UpgradeSituation.Upgradable:
							break;

						case UpgradeSituation.NoNeedToUpgrade:
							break;

						case UpgradeSituation.TooNew:
							throw new Exception(string.Format(loc.Get("CantInstallOverNewerVersion", "A newer version of {0} is installed."),
								oem.ProductNameShort));

						case UpgradeSituation.TooOld:
							throw new Exception(string.Format(loc.Get("CantUpgradeTooOld",
								"Cannot directly upgrade versions of {0} prior to {1}.  See the Installation Guide for information about migrating from older versions."),
								oem.ProductNameShort, InstallVersionInfo.MinimumUpgradeVersion.ToString(2)));

						case UpgradeSituation.NeedsServiceRelease:
							throw new Exception(string.Format(loc.Get("CantUpgradeWithoutUpdates",
								"The version of {0} currently installed, {1}, does not meet the minimum version requirement."
								+ "  To upgrade, your current version must have the latest feature or service pack and service release or hotfix."),
								oem.ProductNameShort, ProductInfo.GetVersionFormatted(Settings.ExistingVersion, false)));

						default:
							throw new Exception(string.Format("Unsupported value '{0} for UpgradeSituation.", upgradeSituation));
					}
				}
			}

			// On upgrade, already installed optional components are re-selected when the
			// collection allows quick selection.
			if (Settings.IsUpgrade && features.CanQuickSelect)
				SetUpgradeFeatures();

			// special cases where we need to manipulate the checked state of all features early
			if (Settings.Unattended && !Settings.IsUpgrade)
			{
				if (Settings.IsRemoval)
					Features.Checked = false;
				else
					ParseFeatures();
				LogFeatureSelection();
			}

			// State is saved only when the base reports the work as completed and this is not a
			// removal, so failed or removal runs leave the registry values as they were.
			var workCompleted = base.OnDoWork(currentWorkers);

			var saveInstallState = workCompleted && !Settings.IsRemoval;
			Log.Info(string.Format("Work {0} been completed; install state {1} be saved.",
				workCompleted ? "has" : "has not", saveInstallState ? "will" : "will not"));

			if (saveInstallState)
				SaveInstallState();

			return workCompleted;
		}

		protected override TaskWorker[] OnCreateWorkers()
		{
			// Slots are fixed: 0 preparation, 1 installation, 2 configuration. Config-only leaves
			// only slot 2, prepare-only leaves only slot 0, and setting both leaves all three
			// null.
			var workers = new TaskWorker[3];
			if (!Settings.IsConfigOnly)
				workers[0] = new PreparationWorker(this);
			if (!Settings.IsPrepareOnly && !Settings.IsConfigOnly)
				workers[1] = new InstallationWorker(this);
			if (!Settings.IsPrepareOnly)
				workers[2] = new ConfigurationWorker(this);
			return workers;
		}

		protected override WizardSequence OnCreateSequence(TaskWorker[] workers)
		{
			return new CommonInstallSequence(this, workers);
		}

		public void ProcessedActions(FeatureActions actions, bool ranTasks)
		{
			// Saves when tasks actually ran, or when nothing is fully set up yet, but never during
			// removal. Example: applying actions without running tasks while one feature is fully
			// set up does not save.
			features.ApplyActions(actions);
			var saveInstallState = (ranTasks || !features.IsAnythingFullySetup) && !Settings.IsRemoval;
			Log.Info(string.Format("Feature action(s) '{0}' have been applied; install state {1} be saved.",
				actions, saveInstallState ? "will" : "will not"));

			if (saveInstallState)
				SaveInstallState();
		}

		private void ParseFeatures()
		{
			// Add is applied before Drop. A missing option gives an empty string to ModifyChecked.
			ModifyFeatures("Add", true);
			ModifyFeatures("Drop", false);
		}

		private void ModifyFeatures(string optionName, bool check)
		{
			// Any parse failure is rethrown with the option name in its message; the original
			// exception is not kept as the inner exception.
			string msg = CommandLine.GetOptionValue(CommandLineArgs, optionName, "");
			try
			{
				Features.ModifyChecked(msg, check);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Problem in command line parameter '{0}': {1}", optionName, e.Message));
			}
		}

		private void SetUpgradeFeatures()
		{
			var installSkus = ProductInfo.QueryInstalledComponents("");
			// A fixed buffer of 50 collects the feature types, and only the filled prefix is
			// copied out. QuickSelect is skipped when no component bit matched.
			var types = new Type[50];
			int count = 0;

            if ((installSkus & ProductInfo.WelleTecComponents.ExchangeConnector) != 0)
                types[count++] = typeof(ExchangeConnectorFeature);

            if (count > 0)
			{
				var newSet = new Type[count];
				for (int i = 0; i < count; i++)
					newSet[i] = types[i];
				features.QuickSelect(newSet);
			}
		}

		public FeatureCollection GetFreshFeatures()
		{
			// A client-only MSI yields just the client feature; the full MSI adds the admin,
			// server, web and connector features first, in that order.
			var result = new FeatureCollection(environment);
			if (!this.Settings.IsClientOnlyMsi)
			{
				var adminUtils = new AdminUtilsFeature(null, result);
				result.Add(adminUtils);

				var server = new ServerComponentsFeature(null, result);
				result.Add(server);

				var webApps = new WebAppsFeature(null, result);
				result.Add(webApps);

				var connectors = new ConnectorsFeature(null, result);
				result.Add(connectors);
			}

			var client = new ClientFeature(null, result);
			result.Add(client);

			return result;
		}

		private static void GetInstalledMsiInfo(out string installSource, out string installLocation, out bool isClientOnly)
		{
			installSource = string.Empty;
			installLocation = string.Empty;

			isClientOnly = false;

			// The newer upgrade code is tried first and the older one second; when several
			// products match, the first GUID found is used.
			using (var helper = MsiHelper.Instance)
			{
				var guids = helper.EnumRelatedProducts("WelleTec Product Suite", ProductInfo.FullProduct10Fp1UpgradeCode);

				if (guids.Length == 0)
				{
					// if we didn't find the updated version for FP1 & FP2 we still want to return the FullProductUpgradeCode if it exists
					guids = helper.EnumRelatedProducts("WelleTec Product Suite", ProductInfo.FullProductUpgradeCode);
				}

				if (guids.Length > 0)
				{
					installSource = helper.GetProductInfo("WelleTec Product Suite", guids[0], "InstallSource");
					installLocation = helper.GetProductInfo("WelleTec Product Suite", guids[0], "InstallLocation");
				}
			}

			// An empty source means the full suite was not found, so the client-only package is
			// tried next; isClientOnly stays true even if that lookup also finds nothing, because
			// the method then throws.
			if (installSource == string.Empty)
			{
				isClientOnly = true;

				using (var helper = MsiHelper.Instance)
				{
					var guids = helper.EnumRelatedProducts("WelleTec Product Suite - Client", ProductInfo.ClientProductUpgradeCode);
					if (guids.Length > 0)
					{
						installSource = helper.GetProductInfo("WelleTec Product Suite", guids[0], "InstallSource");
						installLocation = helper.GetProductInfo("WelleTec Product Suite", guids[0], "InstallLocation");
					}
				}
			}

			if (installSource == string.Empty)
				throw new Exception(loc.Get("CantFindMsiInfo", "Windows Installer indicates this product is not installed."));
		}

		private void GetFreshMsiInfo(out string msiFile, out bool isClientOnly)
		{
			// msiFile holds the full-suite path on return when it exists; otherwise the client
			// path replaces it. If neither file exists, the exception lists both paths checked.
			msiFile = Path.Combine(Settings.SourcePath, WelleTecMsi);
			if (File.Exists(msiFile))
			{
				isClientOnly = false;
				return;
			}

			var clientMsiFile = Path.Combine(Settings.SourcePath, WelleTecClientMsi);
			if (!File.Exists(clientMsiFile))
				throw new Exception(string.Format("Unable to locate the msi file.\n\nChecked the following locations:\n- {0}\n- {1}", msiFile, clientMsiFile));

			msiFile = clientMsiFile;
			isClientOnly = true;
		}

		public void LogFeatureSelection()
		{
			Log.Info("The following feature change requests are being processed:");
			// Logs one line per feature with a pending change, as in "Add Client", or a single
			// "none" line.
			var changed = features.GetFeaturesBeingChanged();
			if (changed.Count > 0)
				foreach (Feature feature in changed)
					Log.Info(string.Format("  {0} {1}", feature.RequestedChange, feature.Name));
			else
				Log.Info("  none");
		}

		/// <summary>
		/// Replaces %keyword% on a per match basis.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public string ExpandMacros(string text)
		{
			try
			{
				// Group 1 captures the name between percent signs, made of letters, digits,
				// underscores and dots, and this manager is passed as the context. On any failure
				// the whole input comes back unchanged rather than partly expanded.
				return Strings.ExpandMacros(text, @"\%([a-zA-Z0-9_\.]*)\%", 1, this);
			}
			catch (Exception)
			{
				Log.Warning(string.Format("Unable to expand one or more macros in '{0}'", text));
				return text;
			}
		}

		public WorkMonitorFeatures FixWorkMonitorFeatures(WorkMonitorFeatures workFeatures)
		{
			var result = workFeatures;
			// Unattended runs have no one to press Cancel, so both cancel bits are cleared; every
			// other flag passes through.
			if (Settings.Unattended)
			{
				result &= ~WorkMonitorFeatures.CancelButton;
				result &= ~WorkMonitorFeatures.CancelHandling;
			}

			return result;
		}

		public string GetProbeServiceLocation()
		{
			return Path.Combine(Settings.InstallFolder, "Setup");
		}

		public bool CreateDatabaseWorker(SqlConnectionStringBuilder sqlConnection, string database, string account, WorkMonitorFeatures workFeatures)
		{
			// The work runs through WorkMonitor with the 15-second SqlOperationTotalTime budget,
			// and the connection details travel packed in CreateDatabaseArgs.
			workFeatures = FixWorkMonitorFeatures(workFeatures);
			var monitor = new WorkMonitor<CreateDatabaseArgs, bool>();
			var title = loc.Get("CreateDatabaseTitle", "Creating Database");
			var errorTitle = loc.Get("CreateDatabaseErrorTitle", "Creating Database Problem");
			var errorText = loc.Get("CreateDatabaseErrorText", "One or more problems were found while creating the database: {0}");
			return monitor.Run(CreateDatabase, new CreateDatabaseArgs(sqlConnection.ConnectionString, database, account), SqlOperationTotalTime, ShowMessageBox, MainForm, title, errorTitle, errorText, workFeatures);
		}

		/// <summary>
		/// Bundles the connection string, database name and optional service account for the single
		/// argument that WorkMonitor passes to CreateDatabase.
		/// </summary>
		private struct CreateDatabaseArgs
		{
			public readonly string connectString;
			public readonly string database;
			public readonly string serviceAcct;

			public CreateDatabaseArgs(string connectionString, string database, string account)
			{
				this.connectString = connectionString;
				this.database = database;
				this.serviceAcct = account;
			}
		}

		/// <summary>
		/// Reports its own failures in a message box and returns false instead of throwing. The
		/// service account is added to the database only when one is given.
		/// </summary>
		static bool CreateDatabase(CreateDatabaseArgs args)
		{
			var result = true;
			try
			{
				SqlConfig.CreateDatabase(args.connectString, args.database);
				if (!string.IsNullOrEmpty(args.serviceAcct))
					SqlConfig.AddUsertoDatabase(args.connectString, args.serviceAcct, args.database);
			}
			catch (Exception e)
			{
				var title = loc.Get("ErrorCreateTitle", "Error creating database");
				MessageBoxPlus.Show(string.Format(loc.Get("ErrorCreateText", "A problem occurred while attempting to create the database: {0}"),
					e.Message), title, MessageBoxButtons.OK);
				result = false;
			}

			return result;
		}

		public string LocateSourceFile(string uniqueFileName)
		{
			bool foundIt = false;

			// Find the file specified.  We have a manifest of files on each media.
			ManifestFileInfo mfi = manifest.FindFileInfo(uniqueFileName);
			string fullPath;
			if (mfi != null)
			{ // the file is in the manifest

				// try initial source path
				fullPath = Path.Combine(Settings.SourcePath, mfi.RelativePath);
				if (File.Exists(fullPath))
					foundIt = true;
				else
				{
					Log.Info(string.Format(loc.Get("ManifestFileNotFound", "Source file '{0}' does not exist"), fullPath));

					// Unattended runs never prompt, so a missing file there goes straight to the
					// final exception.
					if (!Settings.Unattended)
					{
						// Only a CD-ROM drive counts as removable; anything else, including UNC
						// paths, is treated as a network location.
						if (IsRemovable(Settings.SourcePath))
						{ // the source path is removable media

							// tell the user to insert our removable media
							var mediaForm = new InsertMediaForm(GetDriveLetter(Settings.SourcePath), mfi.Media.Name, mfi.Media.VolumeLabel);
							DialogResult res = ShowDialog(mediaForm);
							if (res == DialogResult.OK)
							{ // user claims media is inserted
								if (File.Exists(fullPath))
									foundIt = true; // and it really is
							}
							else if (res == DialogResult.Cancel)
							{ // canceled
								throw new Exception(loc.Get("UserCancelledMedia", "User has cancelled search for source files."));
							}
						}
						else
						{
							// the source path is the network
							// try a subdirectory near this folder, named in the manifest
							fullPath = Path.Combine(Path.Combine(Path.GetFullPath(Path.Combine(Settings.SourcePath, "..")), mfi.Media.AltFolder), mfi.RelativePath);
							if (File.Exists(fullPath))
								foundIt = true;
						}

						// let the user locate it manually if we haven't found it
						if (!foundIt)
						{
							var badFilename = Path.GetFileName(fullPath);
							fullPath = UserMustFindFile(badFilename);
							if (!String.IsNullOrEmpty(fullPath))
							{
								foundIt = true;

								// rare case where build process isn't self-consistent, but does match for our new sources
								if (fullPath.EndsWith(mfi.RelativePath))
								{
									var sourcePath = fullPath.Substring(0, fullPath.Length - mfi.RelativePath.Length);
									sourcePath = Path.GetFullPath(sourcePath);
									Settings.SourcePath = sourcePath;
								}
							}
						}

						if (foundIt)
							Log.Info(String.Format(loc.Get("ManifestFileLocated", "Source file has been found at new location '{0}'"), fullPath));
					}
				}
			}
			else
			{
				// the file isn't even in the manifest; look for it in the source path
				// this is a good error case, but if it's a network location the file could just have been copied there
				Log.Info(string.Format(loc.Get("NonManifestFileNotFound", "Source file '{0}' is not in the manifest. "), uniqueFileName));
				fullPath = Path.Combine(Settings.SourcePath, uniqueFileName);
				foundIt = File.Exists(fullPath);

				if (!Settings.Unattended && !foundIt)
				{
					// let the user locate it manually
					fullPath = UserMustFindFile(uniqueFileName);
					if (!string.IsNullOrEmpty(fullPath))
					{
						foundIt = true;
						Log.Info(String.Format(loc.Get("NonManifestFileLocated", "Source file has been found at new location '{0}'"), fullPath));
					}
				}
			}

			// fullPath can be null here when the user declined to browse, so the message falls
			// back to the path under SourcePath.
			if (!foundIt)
			{
				var msg = loc.Get("FileNotFound", "Cannot find file '{0}'");
				if (string.IsNullOrEmpty(fullPath))
					fullPath = Path.Combine(Settings.SourcePath, uniqueFileName);
				throw new Exception(string.Format(msg, fullPath));
			}

			return fullPath;
		}

		private string UserMustFindFile(string requiredFile)
		{
			// Returns null when the user declines to browse, cancels the file dialog, or picks a
			// wrongly named file and declines to retry; only a Yes to retrying loops again.
			string location = null;
			var prompt = loc.Get("OfferBrowseText", "The following file was not found in the original install location; if this is a network path, please verify it is available:\n\n   {0}\n\nThe process cannot continue without this file.  Would you like to attempt to manually locate this file?\n\nClick Yes if you want to locate the file yourself.\nClick No to cancel.");
			prompt = string.Format(prompt, requiredFile);
			var title = loc.Get("OfferBrowseTitle", "Cannot Locate File");
			if (ShowMessageBox(prompt, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				bool badFile;
				do
				{
					badFile = false;

					OpenFileDialog dialog = new OpenFileDialog();
					title = loc.Get("BrowseForFile", "Please locate file {0}.");
					dialog.Title = string.Format(title, requiredFile);
					if (ShowCommonDialog(dialog) == DialogResult.OK)
					{
						// Only the file name is compared, case-insensitively, so a file with the
						// right name in any folder is accepted.
						if (String.Compare(Path.GetFileName(dialog.FileName), requiredFile, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
							location = Path.GetFullPath(dialog.FileName);
						else
						{
							prompt = loc.Get("UserPickedWrongFileText", "The selected file did not have the correct name.\n\nWould you like to try again?");
							title = loc.Get("UserPickedWrongFileTitle", "Wrong File Selected");
							if (ShowMessageBox(prompt, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
							{
								badFile = true;
							}
						}
					}
				} while (badFile);
			}
			return location;
		}

		private static bool IsRemovable(string rootedPath)
		{
			var result = false;
			var drive = GetDriveLetter(rootedPath);
			// A path without a drive letter, such as a UNC share, yields '\0' and is never treated
			// as removable.
			if (drive != '\0' && new DriveInfo(drive.ToString(System.Globalization.CultureInfo.InvariantCulture)).DriveType == DriveType.CDRom)
				result = true;
			return result;
		}

		private static char GetDriveLetter(string rootedPath)
		{
			char result = '\0';
			// Expects at least two characters. Example: "C:\x" gives 'C', and "\\server\share"
			// gives '\0'.
			if (rootedPath[1] == System.IO.Path.VolumeSeparatorChar)
				result = rootedPath[0];

			return result;
		}

		private void SaveInstallState()
		{
			// Feature state is written first, then the setting values.
			features.SaveInstallState(settingsRegistryPath);

			// The upgrade marker is written only once per version and never overwritten.
			if (Settings.IsUpgrade && !WelleTec.Tools.Registry.RegistryUtil.Exists(settingsRegistryPath, UpgradeAttemptedRegistryValueName))
				WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, UpgradeAttemptedRegistryValueName, "ResumeUpgrade");

			WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, AcceptedEulaRegistryName, Settings.AcceptedEula);
			WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, SqlInstallTypeRegistryName, Settings.SqlInstallType);
			WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, InstallFolderRegistryName, Settings.InstallFolder);
			WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, WelleTecServerNameRegistryName, Settings.WelleTecServerName);
			WelleTec.Tools.Registry.RegistryUtil.SetValue(settingsRegistryPath, WebAppConfigurationModeName, Settings.WebAppConfigurationMode);
		}

		public void LoadInstallState()
		{
			// Feature state is loaded before the upgrade sub-feature checks below, which then add
			// installed web components on top of it.
			features.LoadInstallState(settingsRegistryPath, Settings.IsUpgrade);

			// for upgrades, see if any sub-features are already installed that we want to keep
			if (Settings.IsUpgrade && !Settings.IsClientOnlyMsi)
			{
				var installSkus = ProductInfo.QueryInstalledComponents("");

				// First() requires a feature named "Web Applications" and throws without one; the
				// inner FirstOrDefault gives null when the named sub-feature is absent, and the
				// null checks below handle that.
				var webAppsWebApi = (from w in features where w.Name == "Web Applications" select w.SubFeatures
										.FirstOrDefault(f => f.Name == "WelleTec Web API")).First();
								
				var webAppsWebReporter = (from w in features where w.Name == "Web Applications" select w.SubFeatures
										.FirstOrDefault(f => f.Name == "WelleTec Web Reporter")).First();

				if ((installSkus & ProductInfo.WelleTecComponents.WebApps_WelleTecGalaga) != 0 && webAppsWebApi != null)
					webAppsWebApi.Checked = true;
				if ((installSkus & ProductInfo.WelleTecComponents.WebApps_WebReporter) != 0 && webAppsWebReporter != null)
					webAppsWebReporter.Checked = true;
				if ((installSkus & ProductInfo.WelleTecComponents.WebApps_Web508) != 0 && webAppsWebApi != null)
					webAppsWebApi.Checked = true;
			}

			// Missing registry values fall back to these defaults, while empty folder or server
			// names leave the current settings untouched.
			Settings.AcceptedEula = WelleTec.Tools.Registry.RegistryUtil.GetValue(settingsRegistryPath, AcceptedEulaRegistryName, false);
			Settings.SqlInstallType = WelleTec.Tools.Registry.RegistryUtil.GetValue(settingsRegistryPath, SqlInstallTypeRegistryName, SqlInstallType.None);

			var text = WelleTec.Tools.Registry.RegistryUtil.GetValue(settingsRegistryPath, InstallFolderRegistryName, "");
			if (!string.IsNullOrEmpty(text))
				Settings.InstallFolder = text;

			text = WelleTec.Tools.Registry.RegistryUtil.GetValue(settingsRegistryPath, WelleTecServerNameRegistryName, "");
			if (!string.IsNullOrEmpty(text))
				Settings.WelleTecServerName = text;

			Settings.WebAppConfigurationMode = WelleTec.Tools.Registry.RegistryUtil.GetValue(settingsRegistryPath, WebAppConfigurationModeName, WebAppConfigurationMode.Automatic);
		}

		public void ResetInstallState(bool save)
		{
			// Clears all feature selections and the saved answers; the registry is updated only
			// when save is true.
			features.Checked = false;

			Settings.AcceptedEula = false;
			Settings.SqlInstallType = SqlInstallType.None;

			Settings.InstallFolder = string.Empty;
			Settings.WelleTecServerName = string.Empty;

			Log.Info(string.Format("Install state has been reset and {0} be saved.", save ? "will" : "will not"));

			if (save)
				SaveInstallState();
		}

		protected override void OnSavingSettings()
		{
			base.OnSavingSettings();

			// Pending feature change requests are copied into Settings so they persist with the
			// saved settings, and OnLoadedSettings applies them back to the features.
			var changeRequests = features.GetChangeRequests();
			Settings.FeatureChangeRequests.Clear();
			Settings.FeatureChangeRequests.AddRange(changeRequests);
		}

		protected override void OnLoadedSettings()
		{
			base.OnLoadedSettings();

			features.SetChangeRequests(Settings.FeatureChangeRequests);
		}

		//
		// support methods and events
		// note: these will generally prefer to throw rather than returning false, since this allows
		// us to show an actual error message over just an 'Error' result code, generally better for
		// diagnostics, and this executable should be written to expect failures
		//

		private void InitManifest()
		{
			// Reads the current directory, so it depends on the directory that OnInitialize has
			// just set.
			var manifestFileName = Path.Combine(System.Environment.CurrentDirectory, ManifestFile);
			if (!File.Exists(manifestFileName))
			{
				var altLocation = Path.Combine(System.Environment.CurrentDirectory, ManifestFileAlt);
				if (!File.Exists(altLocation))
					throw new Exception(string.Format("Unable to locate the manifest file describing the installation files.\n\nChecked the following locations:\n- {0}\n- {1}", manifestFileName, altLocation));
				manifestFileName = altLocation;
			}

			LoadManifest(manifestFileName);
		}

		private void InitEnvironment(string[] args)
		{
			// A relative environment path is resolved against the current directory by File.Exists
			// and by the loader alike.
			var specified = CommandLine.GetOptionValue(args, "environment", "");
			if (!string.IsNullOrEmpty(specified))
			{
				// honorary absolute path (accounts for CurrentDirectory, unlike Path.GetFullPath)
				if (!File.Exists(specified))
					throw new Exception(string.Format("Specified environment file '{0}' does not exist.", specified));
				LoadEnvironment(specified);
			}
			else
				CreateEnvironment();

			// Command-line values are parsed after the load or create, so they override anything
			// in the file.
			environment.Parse(args);
		}

		private void LoadEnvironment(string file)
		{
			try
			{
				// The URI must be set before Load, since the factory reads from it; failures are
				// rethrown with the original as inner exception.
				environmentFactory.URI = file;
				environment = environmentFactory.Load<CommonInstallEnvironment>();
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to load environment: {0}", e.Message), e);
			}
		}

		private void CreateEnvironment()
		{
			try
			{
				// Builds a default environment when no environment file is given; failures are
				// wrapped the same way as in LoadEnvironment.
				environment = environmentFactory.Create<CommonInstallEnvironment>();
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to create environment: {0}", e.Message), e);
			}
		}

		private void SaveEnvironment(string file)
		{
			try
			{
				// Setting the URI also redirects any later Load through this factory.
				environmentFactory.URI = file;
				environmentFactory.Save(environment);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to save environment: {0}", e.Message), e);
			}
		}

		private void InitOem()
		{
			// Looked for in the current directory only; when the file is absent, default OEM info
			// is created.
			var oemFileName = Path.Combine(System.Environment.CurrentDirectory, OemFile);
			if (File.Exists(oemFileName))
				LoadOem(oemFileName);
			else
				CreateOem();
		}

		private void LoadOem(string file)
		{
			try
			{
				this.oemFactory.URI = file;
				this.oem = this.oemFactory.Load<OEMInfo>();
				// The signature check runs after parsing, so a file that parses but fails the
				// check still aborts setup with the wrapped error.
				this.oem.ValidateSignature();
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to load OEM info: {0}", e.Message), e);
			}
		}

		private void CreateOem()
		{
			try
			{
				this.oem = this.oemFactory.Create<OEMInfo>();
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to create OEM info: {0}", e.Message), e);
			}
		}

		private void LoadManifest(string file)
		{
			try
			{
				// The URI must be set before Load; failures are wrapped with the original as inner
				// exception.
				this.manifestFactory.URI = file;
				this.manifest = this.manifestFactory.Load<ProductManifest>();
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to load manifest: {0}", e.Message), e);
			}
		}

		private void SaveManifest(string file)
		{
			try
			{
				// Setting the URI also redirects any later Load through this factory.
				this.manifestFactory.URI = file;
				this.manifestFactory.Save(manifest);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to save manifest: {0}", e.Message), e);
			}
		}

		protected override void OnCreateTweakDialog(TweakDlg dlg)
		{
			base.OnCreateTweakDialog(dlg);

			// The handlers return the new instance through tweakee, because each load or revert
			// replaces the object rather than changing it in place.
			var envControl = dlg.AddObject(environment, "Environment");
			envControl.OnRevertObject += ctrlEnv_OnRevertObject;
			envControl.OnLoadObject += ctrlEnv_OnLoadObject;
			envControl.OnSaveObject += ctrlEnv_OnSaveObject;

			var oemControl = dlg.AddObject(oem, "OEM");
			oemControl.OnLoadObject += new TweakCtrl.FileEventHandler(ctrlOem_OnLoadObject);

			var manifestControl = dlg.AddObject(manifest, "Manifest");
			manifestControl.OnLoadObject += ctrlManifest_OnLoadObject;
			manifestControl.OnSaveObject += ctrlManifest_OnSaveObject;

			dlg.AddObject(this, "Manager");
		}

		private void ctrlEnv_OnSaveObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			SaveEnvironment(strFileName);
		}

		private void ctrlEnv_OnLoadObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			LoadEnvironment(strFileName);
			// LoadEnvironment assigns a new object, so the dialog must be handed the replacement.
			tweakee = environment;
		}

		private void ctrlEnv_OnRevertObject(TweakCtrl tweaker, ref object tweakee)
		{
			CreateEnvironment();
			// Reverting means building a fresh default environment, without command-line parsing.
			tweakee = environment;
		}

		private void ctrlOem_OnLoadObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			LoadOem(strFileName);
			tweakee = oem;
		}

		private void ctrlManifest_OnLoadObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			LoadManifest(strFileName);
			tweakee = manifest;
		}

		private void ctrlManifest_OnSaveObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			SaveManifest(strFileName);
		}

		public int Launch(string friendlyName, string exe, string args, int simulatedFailureExitCode)
		{
			// Simulation is on when either flag is set.
			return Launch(friendlyName, exe, args, Settings.Simulate | Settings.SimulateLaunches, simulatedFailureExitCode, Settings.ShowLaunchParms,
				MainForm, ShowMessageBox, Log);
		}

		public int LaunchModeless(string friendlyName, string exe, string args)
		{
			// Starts the process without waiting and so always returns 0; the working directory is
			// the exe's folder, or the current directory for a bare name.
			var exeFolder = Path.GetDirectoryName(exe);
			exeFolder = string.IsNullOrEmpty(exeFolder) ? System.Environment.CurrentDirectory : exeFolder;

			return LaunchProcess(exe, exeFolder, args, friendlyName, GetControlHandle(MainForm), false, Log);
		}

		private static int Launch(string friendlyName, string exe, string args, bool simulateLaunch, int simulatedFailureExitCode, bool showLaunchParms,
			Form parentForm, MessageBoxDelegate messageBox, EzTrace log)
		{
			var result = 0;

			// note: some tools do their own reporting, which assumes the default working directory
			// so, if possible we want to keep the working directory the same unless we know the exe is elsewhere
			var exeFolder = Path.GetDirectoryName(exe);
			exeFolder = string.IsNullOrEmpty(exeFolder) ? System.Environment.CurrentDirectory : exeFolder;
			exe = Path.GetFileName(exe);

			var launchInfo = string.Format("Working Directory:\n\t{0}\n\nExecutable Path:\n\t{1}\n\nCommand Line Arguments:\n\t{2}", exeFolder, exe, args);

			// In simulation nothing starts: Yes returns 0 and No returns simulatedFailureExitCode.
			if (simulateLaunch)
			{
				launchInfo = "Launching executable:\n\n - Click Yes to simulate success.\n - Click No to simulate failure.\n\n" + launchInfo;
				var title = string.Format("Simulated Launch of {0}", friendlyName);
				if (messageBox(parentForm, launchInfo, title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, null, null, null) == DialogResult.No)
					result = simulatedFailureExitCode;
			}
			else
			{
				if (showLaunchParms)
					messageBox(parentForm, launchInfo, "Launch Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, null, null, null);

				result = LaunchProcess(exe, exeFolder, args, friendlyName, parentForm == null ?
					IntPtr.Zero : TaskWizardManager.GetControlHandle(parentForm), true, log);
			}

			return result;
		}

		private static int LaunchProcess(string exe, string workingDirectory, string args, string friendlyName, System.IntPtr parentHandle, bool wait, EzTrace log)
		{
			var result = 0;

			var launchLog = loc.Get("LaunchProcess", "Launching '{0}': exe = {1}, working directory = {2}, args = {3}, wait for exit = {4}");
			launchLog = string.Format(launchLog, friendlyName, exe, workingDirectory, args, wait);
			log.Info(launchLog);

			var program = new Process();
			try
			{
				program.StartInfo.FileName = exe;
				program.StartInfo.Arguments = args;
				// ErrorDialog is off, so a failed start surfaces as an exception handled below
				// rather than as a shell dialog.
				program.StartInfo.UseShellExecute = true;
				program.StartInfo.ErrorDialog = false;
				program.StartInfo.ErrorDialogParentHandle = parentHandle;
				program.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				program.StartInfo.WorkingDirectory = workingDirectory;
				program.Start();

				// Without waiting the result stays 0, because the exit code is unknown.
				if (wait)
				{
					program.WaitForExit();
					result = program.ExitCode;
				}
			}
			catch (Exception e)
			{
				// Native error 1223 is the Win32 "operation cancelled by the user" code, so it
				// becomes UserCancelledException instead of a launch failure.
				if (e is Win32Exception && ((Win32Exception)e).NativeErrorCode == 1223)
					throw new UserCancelledException(string.Format(loc.Get("AppLaunchCancelled", "The user cancelled the launch of {0}."), friendlyName));

				var msg = loc.Get("AppFailedToLaunch", "Unable to launch {0} from '{1}'.");
				var fullPath = Path.Combine(workingDirectory, exe);
				throw new Exception(string.Format(msg, friendlyName, fullPath), e);
			}
			finally
			{
				// Releases the process handle on every path, including after the rethrows above.
				program.Close();
			}

			return result;
		}
	}
}
