/*
 * Holds service state kept across invocations: run mode, instance number, quiet flag, timeout, and
 * the current service status and command. Create either deserializes a saved state from the file
 * named by the state option, or builds a fresh object of the given type and fills it from the
 * command line through Load. Load picks one run mode by checking options in a fixed order. It then
 * copies each "state."-prefixed option onto a matching property by reflection. Status fields are
 * volatile, so values written on another thread are seen through the read-only properties.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Specialized;
using System.ServiceProcess;
using System.Xml.Serialization;

using WelleTec.Tools.Text;
using WelleTec.Tools.Types;
using WelleTec.Tools.Security;
using WelleTec.Tools.Storage;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Configuration;

namespace WelleTec.Tools.Service {
	///<summary>A service state object for saving state across service invocations.</summary>
	[Serializable]
	public class StateBase {
		/// <summary>
		/// Names a saved state file; its text also forms the "state." prefix used for property
		/// overrides.
		/// </summary>
		internal const string OptionSettingsFile = "state";
		internal const string OptionPrefix = OptionSettingsFile + ".";
		internal const string OptionQuiet = "Quiet";
		internal const string OptionInstance = "Section";
		internal const string OptionInstall = "install";
		/// <summary>
		/// Each ...Min constant goes to CommandLine.Contains together with the option name above
		/// it.
		/// </summary>
		internal const int		OptionInstallMin = 2; 
		internal const string OptionUninstall = "uninstall";
		internal const int		OptionUninstallMin = 2; 
		internal const string OptionStart = "start";
		internal const int		OptionStartMin = 5; 
		internal const string OptionStop = "stop";
		internal const int		OptionStopMin = 4; 
		internal const string OptionInstallCpl = "addcpl";
		internal const int		OptionInstallCplMin = 6; 
		internal const string OptionDiagnostics = "diag";
		internal const string OptionStatus = "status";
		internal const int    OptionStatusMin = 4;
		internal const string OptionControlPanel = "control";
		internal const string OptionUpgrade = "upgrade";
		internal const int    OptionUpgradeMin = 2;
		internal const string OptionLocalize = "localize";
		internal const int    OptionLocalizeMin = 8;
		
		//application/instance settings
		internal string[]     OptionsUsage = new string[] { "?", "help" };
		/// <summary>
		/// True while a service command runs; read through IsCommandInProgress.
		/// </summary>
		internal volatile bool doingCommand = false;

		//service settings
		internal volatile ServiceControllerStatus stateCurrent = ServiceControllerStatus.Stopped;
		internal volatile string currentCommand = string.Empty;

		private const int DefServiceTimeout = 30;
		private int serviceTimeout = DefServiceTimeout;
		/// <summary>
		/// Set by int.TryParse in Load. It stays 0 without a Section option and becomes 0 when the
		/// value is not valid hex.
		/// </summary>
		internal int serviceInstance;

		internal string strServiceHostName;
		internal string[] commandLine = null;
		internal ManagerRunMode runMode = ManagerRunMode.Service;
		private const ManagerRunMode DefRunMode = ManagerRunMode.Service;

		private bool quiet = DefQuiet;
		private const bool DefQuiet = false;

		#region properties
		[Category("Service"), Description("Current service state")]
		public ServiceControllerStatus ServiceState {
			get {return stateCurrent;}
		}

		[Category("Service"), Description("Indicates whether a service command (such as Start) is in progress")]
		public bool IsCommandInProgress {
			get {return doingCommand;}
		}

		[Category("Service"), Description("String describing the current command.")]
		public string CurrentCommand {
			get {return currentCommand;}
		}

		[Category("Service"), DefaultValue(DefServiceTimeout), Description("Get service timeout (in seconds).")]
		public int ServiceTimeout {
			get {return serviceTimeout;}
		}

		[Category("Service"), Description("Get the instance of the service (used in suffix; specified with -s).  When there are multiple services of the same type executed at once instances identify each one and its configuration.")]
		public int Instance {
			get {return serviceInstance;}
		}

		[Category("Service"), Description("Service host name")]
		public string ServiceHostName {
			get {return strServiceHostName;}
		}

		[Category("Service"), Description("Name of the local computer running on.  When configuing, the control panel may be running on a computer that is not the Service Host.")]
		public string LocalComputerName {
			get {return Environment.MachineName;}
		}

		[Category("Service"), Description("The command line that was passed to the service.")]
		public string[] CommandLine {
			internal set {commandLine = value;}
			get {return commandLine;}
		}

		[Category("Service"), Description("The full name of the current app.config file")]
		public string AppConfigFile {
			// Built from the WinForms executable path, so C:\App\svc.exe gives
			// C:\App\svc.exe.config.
			get {return System.Windows.Forms.Application.ExecutablePath + ".config";}
		}

		[Category("Service"), Description("Indicates what execution mode to run in.")]
		public ManagerRunMode RunMode {
			set {runMode = value;}
			get {return runMode;}
		}

		[Category("Diagnostics"), Description("Diagnostics property is true when service is running in diagnostics mode.  This is a reflection of RunMode")]
		public bool Diagnostics {
			// Derived only from RunMode, so it is true exactly when RunMode is Diagnostics.
			get {return RunMode == ManagerRunMode.Diagnostics;}
		}

		[Category("Service"), DefaultValue(DefQuiet), Description("Whether to run in quiet mode, which trumps any request for any type of output.")]
		public bool Quiet {
			set {quiet = value;}
			get {return quiet;}
		}
		#endregion

		#region methods

		///<summary>Serialize the state to the specified location.</summary>
		///<param name="strFileName">File to write state to</param>
		public void XmlSerialize(string strFileName) {
			Serialization.XmlSerialize(this, strFileName);
		}

		///<summary>Deserialize state from the specified location.</summary>
		///<param name="strFileName">File to read state from</param>
		///<returns>State object</returns>
		public static StateBase XmlDeserialize(Type type, string strFileName) {
			// The type argument picks which StateBase subtype is read; the cast throws if that
			// type does not derive from StateBase.
			return (StateBase) Serialization.XmlDeserialize(type, strFileName);
		}

		///<summary>Load the state from initial conditions, such as command line args, defaults or local configuration.</summary>
		///<param name="args">Command line arguments</param>
		public void Load(string[] args) {

			// Set on every Load, so a missing Quiet option resets it to false.
			Quiet = Text.CommandLine.Contains(args, OptionQuiet, true, 1, false);

			// The Section value is parsed as hexadecimal, so "10" gives instance 16 and "1A" gives
			// 26.
			string strVal = Text.CommandLine.GetOptionValue(args, OptionInstance, true, 1, null);
			if (strVal != null)
				int.TryParse(strVal, System.Globalization.NumberStyles.AllowHexSpecifier, null, out serviceInstance);

			// Modes are tested in this order and the first match wins, so a command line with both
			// install and start runs Install. With none of them, RunMode keeps its value unless a
			// usage option (? or help) is present.
			if (Text.CommandLine.Contains(args, OptionInstall, true, OptionInstallMin, false))
				runMode = ManagerRunMode.Install;
			else if (Text.CommandLine.Contains(args, OptionUninstall, true, OptionUninstallMin, false))
				runMode = ManagerRunMode.Uninstall;
			else if (Text.CommandLine.Contains(args, OptionStart, true, OptionStartMin, false))
				runMode = ManagerRunMode.Start;
			else if (Text.CommandLine.Contains(args, OptionStop, true, OptionStopMin, false))
				runMode = ManagerRunMode.Stop;
			else if (Text.CommandLine.Contains(args, OptionInstallCpl, true, OptionInstallCplMin, false))
				runMode = ManagerRunMode.InstallControlPanel;
			else if (Text.CommandLine.Contains(args, OptionDiagnostics, true, 1, false))
				runMode = ManagerRunMode.Diagnostics;
			else if (Text.CommandLine.Contains(args, OptionStatus, true, OptionStatusMin, false))
				runMode = ManagerRunMode.Status;
			else if (Text.CommandLine.Contains(args, OptionControlPanel, true, 1, false))
				runMode = ManagerRunMode.ControlPanel;
			else if (Text.CommandLine.Contains(args, OptionUpgrade, true, OptionUpgradeMin, false))
				runMode = ManagerRunMode.Upgrade;
			else if (Text.CommandLine.Contains(args, OptionLocalize, true, OptionLocalizeMin, false))
				runMode = ManagerRunMode.Localize;
			else
				foreach (string strOption in OptionsUsage)
					if (Text.CommandLine.Contains(args, strOption, true, 1, false))
						runMode = ManagerRunMode.Usage;

			// These property assignments run after the run-mode checks, so a matching key
			// overrides any value set above.
			NameValueCollection options = Text.CommandLine.GetOptionsAndValues(args, OptionPrefix, true);

			for (int idx = 0; idx < options.Count; idx++) {
				string strProp = options.Keys[idx];
				if (Reflections.IsProperty(strProp, this)) {
					try {
						Reflections.SetPropertyValue(strProp, this, options[idx]);
					}
					catch (Exception) {
						// If the plain assignment throws, it is retried with the extra true
						// argument; a second failure propagates out of Load.
						Reflections.SetPropertyValue(strProp, this, options[idx], true);
					}
				}
			}
		}

		///<summary>Load the state from initial conditions, such as command line args, defaults or local configuration.</summary>
		public void Load(){
		}

		///<summary>Create the state object populated with the specified args/settings file.  In the latter case the settings will override the actual command line.</summary>
		///<param name="args">Command line arguments</param>
		///<returns>State object</returns>
		public static StateBase Create(System.Type type, string[] args) {

			string strFile = Text.CommandLine.GetOptionValue(args, OptionSettingsFile, true, -1, String.Empty);
			StateBase state;

			// A state read from a file is not loaded from the command line, apart from the
			// arguments stored below.
			if (strFile != String.Empty)
				state = StateBase.XmlDeserialize(type, strFile);
			else {
				// The type needs a public parameterless constructor for CreateInstance and must
				// derive from StateBase for the cast.
				state = (StateBase)System.Activator.CreateInstance(type);
				// The parameterless Load runs first and the argument form second, so command-line
				// values are applied last.
				state.Load();
				state.Load(args);
			}

			// Set in both paths, so CommandLine holds this process's arguments even for a
			// deserialized state.
			state.commandLine = args;

			return state;
		}
		#endregion
	}
}
