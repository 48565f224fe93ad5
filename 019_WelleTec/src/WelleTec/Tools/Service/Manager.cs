/*
 * Hosts a Windows service executable and picks its behaviour from the run mode parsed from the
 * command line. Depending on that mode it installs or uninstalls the service, starts or stops it
 * through a service controller, opens a diagnostics, status or control-panel window, prints usage,
 * or runs as the service itself. Run builds State from the arguments plus any arguments stored in
 * the registry, then builds Settings, dispatches in RunPerCommandLine and records the exit code in
 * a ServiceResult. While the service runs, Start, Stop, Pause, Resume and custom commands are
 * passed to the ServiceProcess list under one lock, raising StateChanged and CommandFinished.
 * Installer callbacks (Install, Commit, Rollback, Uninstall) write or remove registry values and
 * forward to each process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Web.UI;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Crypto;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Settings;
using WelleTec.Tools.Storage;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Derived classes hand every name, type and installer detail to the public constructor and add
	/// ServiceProcess objects in SetupProcesses; State and Settings stay null until Run has called
	/// InitCoreInfo, so most members below must not be used before that.
	/// </summary>
	public abstract class Manager
	{
		#region Private Members & Constants

		/// <summary>
		/// Caption used only while the tweak dialog is shown modally before startup; {0} receives
		/// ServiceName, so it includes the instance number when one is set.
		/// </summary>
		private const string TweakerTitlePrestartFormat = "Choose initial settings and close to start {0}";
		private const string TweakerTitle = "Diagnostic Settings";
		/// <summary>
		/// Name of the registry value under ServiceRegKey that holds extra arguments;
		/// InstallServiceEx writes or deletes it and InitCoreInfo appends its contents to the
		/// command line of every run.
		/// </summary>
		private const string ServiceArgsValueNameFormat = "Service Args";

		/// <summary>
		/// Static, so it is shared by all Manager instances and replaced by each constructor call;
		/// the static constructor below keeps localization inert until then.
		/// </summary>
		private static Localizer loc;

		static Manager()
		{
			// insure the loc is turned off until it has been set by the derived class
			Localizer.ApplicationLocalizationProvider = new DummyLocalizationProvider();
		}

		// must match servicebase name
		private readonly string serviceName;
		/// <summary>
		/// Format string with a {0} slot (enforced by the constructor) that ServiceDisplayName
		/// fills with the instance suffix.
		/// </summary>
		private readonly string serviceDisplayName;
		private readonly string serviceDescription;
		/// <summary>
		/// Title fields hold format strings with {0} for the instance suffix and {1} for the server
		/// suffix; GetTitleString fills both when the matching property is read.
		/// </summary>
		private readonly string controlPanelTitle;
		private readonly string controlPanelDesc;
		private readonly string diagnosticsTitle;
		private readonly string diagnosticsDesc;
		private readonly string statusTitle;
		private readonly string statusDesc;
		/// <summary>
		/// May be null or empty, in which case ServiceIcon falls back to the system application
		/// icon.
		/// </summary>
		private readonly string strIconResourceName;
		/// <summary>
		/// Lazily loaded and cached by ServiceIcon.
		/// </summary>
		private Icon iconService;

		// for conventional WelleTec ProductInfo registry reading
		private readonly string strServiceSubFolder;
		/// <summary>
		/// Always begins with a backslash after the constructor, because
		/// ServiceSettings.GetFullRegKey combines it into strServiceRegKey.
		/// </summary>
		private readonly string strServiceSubKey;

		/// <summary>
		/// Null until InitCoreInfo computes it from strServiceSubKey and State, so ServiceRegKey is
		/// only meaningful after Run has started.
		/// </summary>
		private string strServiceRegKey;

		// schema version; always static
		private readonly Version schemaVersion;

		// type information; set up in constructor
		private readonly Type typeControlPanel;
		private readonly Type typeDiag;
		private readonly Type typeSettings;
		private readonly Type typeState;

		// other service info; set up in constructor
		private readonly string[] astrServicesDependedOn;
		/// <summary>
		/// Defaults to a single restart after one minute when the constructor receives null.
		/// </summary>
		private readonly FailureAction[] aFailureActions;
		private readonly ServiceInstanceMode instanceMode;
		private readonly ServiceFeatures features;

		// information tidbits; initialized at startup run
		private readonly ServiceBase serviceBase;
		private ServiceDiag serviceDiag;		// may be required prior to diagnostics dialog
		private ServiceControlPanel serviceControlPanel;
		/// <summary>
		/// Changed only through the TraceListener setter, which keeps Trace.Listeners in step with
		/// this field.
		/// </summary>
		private EzTraceListener listenerTrace;
		/// <summary>
		/// Opened from the /error option in Run and flushed and closed in Run's finally block;
		/// SummaryErrorMessage writes to it when it is not null.
		/// </summary>
		private StreamWriter errorFileWriter;
		/// <summary>
		/// Opened from the /result option; WriteServiceResult closes it and sets it to null after
		/// writing, so Run's finally only closes it if writing never happened.
		/// </summary>
		private StreamWriter resultFileWriter;
		private ServiceResult serviceResult;

		private TweakDlg tweakDlg;
		private ServiceSettings settings;
		private StateBase state;
		/// <summary>
		/// Order of registration is the order in which commands reach the processes, within the
		/// critical and non-critical passes of Start.
		/// </summary>
		private readonly List<ServiceProcess> procs = new List<ServiceProcess>();
		/// <summary>
		/// Lock taken by DoCommandAsync so that commands queued from several threads run one at a
		/// time.
		/// </summary>
		private readonly object Synchronize = new object();

		protected ServiceStartMode ssmStartMode;
		#endregion

		/// <summary>
		/// Called in Install and Service modes before installation or ServiceBase.Run, so the
		/// process list exists when installer callbacks or commands reach it; implementations add
		/// processes with AddProcess, LoadProcess or LoadProcesses.
		/// </summary>
		public abstract void SetupProcesses();

		/// <summary>
		/// Being private, it cannot be called by derived classes, which must use the full
		/// constructor below.
		/// </summary>
		private Manager()
		{
		}

		/// <summary>
		/// Checks all required strings and the schema version first, throwing before any field is
		/// set, then localizes the descriptive strings, normalizes the registry subkey, substitutes
		/// defaults for null types, dependencies and failure actions, and finally creates the
		/// service base object with this instance.
		/// </summary>
		public Manager(
			string serviceName,
			string serviceDisplayName,
			string serviceDescription,
			string controlPanelTitle,
			string controlPanelDescription,
			string diagnosticsTitle,
			string diagnosticsDescription,
			string statusTitle,
			string statusDescription,
			string iconResourceName,
			string subFolder,
			string subKey,
			Version schemaVersion,
			Type controlPanelType,
			Type statusType,
			Type diagnosticsType,
			Type stateType,
			Type settingsType,
			ServiceStartMode serviceStartMode,
			string[] dependsOnServices,
			FailureAction[] failureActions,
			ServiceInstanceMode instanceMode,
			ServiceFeatures features,
			string eventLogName)
		{
			// check up on params
			if (string.IsNullOrEmpty(serviceName))
			{
				throw new ArgumentNullException("serviceName");
			}
			if (string.IsNullOrEmpty(serviceDisplayName))
			{
				throw new ArgumentNullException("serviceDisplayName");
			}
			// ServiceDisplayName formats the instance suffix into {0}; without the slot every
			// instance would get the same display name and event log source name.
			if (!serviceDisplayName.Contains("{0}"))
			{
				throw new ArgumentException("Must contain '{0}'.", "serviceDisplayName");
			}
			if (string.IsNullOrEmpty(serviceDescription))
			{
				throw new ArgumentNullException("serviceDescription");
			}
			if (string.IsNullOrEmpty(controlPanelTitle))
			{
				throw new ArgumentNullException("controlPanelTitle");
			}
			// GetTitleString passes the instance suffix as {0} and the server suffix as {1}, so
			// both slots are required in each title.
			if (!controlPanelTitle.Contains("{0}") || !controlPanelTitle.Contains("{1}"))
			{
				throw new ArgumentException("Must contain '{0}' and '{1}'.", "controlPanelTitle");
			}
			if (string.IsNullOrEmpty(controlPanelDescription))
			{
				throw new ArgumentNullException("controlPanelDescription");
			}
			if (string.IsNullOrEmpty(diagnosticsTitle))
			{
				throw new ArgumentNullException("diagnosticsTitle");
			}
			if (!diagnosticsTitle.Contains("{0}") || !diagnosticsTitle.Contains("{1}"))
			{
				throw new ArgumentException("Must contain '{0}' and '{1}'.", "diagnosticsTitle");
			}
			if (string.IsNullOrEmpty(diagnosticsDescription))
			{
				throw new ArgumentNullException("diagnosticsDescription");
			}
			if (string.IsNullOrEmpty(statusTitle))
			{
				throw new ArgumentNullException("statusTitle");
			}
			if (!statusTitle.Contains("{0}") || !statusTitle.Contains("{1}"))
			{
				throw new ArgumentException("Must contain '{0}' and '{1}'.", "statusTitle");
			}
			if (string.IsNullOrEmpty(statusDescription))
			{
				throw new ArgumentNullException("statusDescription");
			}
			if (string.IsNullOrEmpty(subFolder))
			{
				throw new ArgumentNullException("subFolder");
			}
			if (string.IsNullOrEmpty(subKey))
			{
				throw new ArgumentNullException("subKey");
			}
			if (schemaVersion == null)
			{
				throw new ArgumentNullException("schemaVersion");
			}


			// setup localizer
			loc = new Localizer(GetType());


			// set up params
			this.serviceName = serviceName;
			this.serviceDisplayName = serviceDisplayName;
			// Localized by fixed keys with the passed text as the fallback; the display name and
			// service name are not localized, keeping the names registered with Windows stable.
			this.serviceDescription = loc.Get("Description", serviceDescription);
			this.controlPanelTitle = loc.Get("ControlPanelTitle", controlPanelTitle);
			this.controlPanelDesc = loc.Get("ControlPanelDesc", controlPanelDescription);
			this.diagnosticsTitle = loc.Get("DiagnosticsTitle", diagnosticsTitle);
			this.diagnosticsDesc = loc.Get("DiagnosticsDesc", diagnosticsDescription);
			this.statusTitle = loc.Get("StatusTitle", statusTitle);
			this.statusDesc = loc.Get("StatusDesc", statusDescription);
			this.strServiceSubFolder = subFolder;
			// Normalizes "Fax" to "\Fax"; the earlier empty check makes subKey[0] valid here.
			if (subKey[0] != '\\')
				subKey = '\\' + subKey;
			this.strServiceSubKey = subKey;
			this.schemaVersion = schemaVersion;
			// A null type argument selects the base implementation, so a derived class only passes
			// types it actually replaces.
			this.typeControlPanel = controlPanelType != null ? controlPanelType : typeof(StandardServiceControlPanel);
			this.typeDiag = diagnosticsType != null ? diagnosticsType : typeof(ServiceDiag);
			this.typeState = stateType != null ? stateType : typeof(StateBase);
			this.typeSettings = settingsType != null ? settingsType : typeof(ServiceSettings);
			this.ssmStartMode = serviceStartMode;
			this.astrServicesDependedOn = dependsOnServices != null ? dependsOnServices : new string[0];
			this.strIconResourceName = iconResourceName;
			// 60 * 1000 is 60000 milliseconds, i.e. restart one minute after a failure.
			this.aFailureActions = failureActions != null ? failureActions :
				new FailureAction[] { new FailureAction(RecoverAction.Restart, 60 * 1000) };
			this.instanceMode = instanceMode;
			this.features = features;

			// status type arg > prevent compiler warning
			if (statusType != null)
			{
				statusType.ToString();
			}

			// make service base to initialize its own params
			this.serviceBase = new ServiceBase(this, eventLogName);
		}

		/// <summary>
		/// Owner of the tweak dialog; reading gives null when no dialog exists and writing is
		/// ignored in that case, so RunForm can set it unconditionally.
		/// </summary>
		private Form TweakOwner
		{
			get
			{
				if (tweakDlg == null)
				{
					return null;
				}
				return tweakDlg.Owner;
			}
			set
			{
				if (tweakDlg != null)
				{
					tweakDlg.Owner = value;
				}
			}
		}

		#region Tweakers

		/// <summary>
		/// Creates and shows the tweak dialog when none exists, otherwise closes it.
		/// </summary>
		internal void ToggleTweaker()
		{
			if (tweakDlg == null)
			{
				SetupTweaker();
			}
			else
			{
				HideTweaker();
			}
		}

		/// <summary>
		/// Forces Settings.Tweakable on, so the dialog opens even if the stored settings disabled
		/// it, and shows it modeless.
		/// </summary>
		internal void SetupTweaker()
		{
			Settings.Tweakable = true;
			this.SetupTweaker(false);
		}

		/// <summary>
		/// Does nothing unless Settings.Tweakable is true; the dialog is built once and reused by
		/// later calls until HideTweaker clears it.
		/// </summary>
		private void SetupTweaker(bool bStartModal)
		{
			if (Settings.Tweakable)
			{
				if (tweakDlg == null)
				{
					// tweakDlg is still null here, so TweakOwner yields null and the dialog starts
					// without an owner; RunForm assigns the owner later.
					tweakDlg = new TweakDlg(TweakOwner, TweakDlg.Flags.DockOwnerRight | TweakDlg.Flags.UseOwnerHeight);
					tweakDlg.Caption = String.Format(TweakerTitlePrestartFormat, ServiceName);
					if (State != null)
					{
						TweakCtrl tweaker = tweakDlg.AddObject(State, "State");
						tweaker.OnRevertObject += new TweakCtrl.EventHandler(tweaker_OnRevertState);
						tweaker.OnLoadObject += new TweakCtrl.FileEventHandler(tweaker_OnLoadState);
						tweaker.OnSaveObject += tweaker_OnSaveObject;
					}
					if (Settings != null)
					{
						TweakCtrl tweaker = tweakDlg.AddObject(Settings, "Settings");
						tweaker.OnRevertObject += new TweakCtrl.EventHandler(tweaker_OnRevertSettings);
						tweaker.OnLoadObject += new TweakCtrl.FileEventHandler(tweaker_OnLoadSettings);
						tweaker.OnSaveObject += tweaker_OnSaveObject;
					}
				}

				// When called from InitCoreInfo with Tweakable set, startup blocks here until the
				// user closes the dialog, letting State and Settings be edited before the run mode
				// executes; the dialog is then reshown modeless with the normal caption.
				if (bStartModal)
				{
					tweakDlg.ShowInTaskbar = true;
					tweakDlg.ShowDialog();
				}

				tweakDlg.Caption = TweakerTitle;
				tweakDlg.PrepareForShow();
				tweakDlg.Show();
			}
		}

		/// <summary>
		/// Clearing the field lets ToggleTweaker and SetupTweaker build a fresh dialog next time.
		/// </summary>
		internal void HideTweaker()
		{
			if (tweakDlg != null)
			{
				tweakDlg.Close();
				tweakDlg = null;
			}
		}

		public void RefreshTweaker()
		{
			if (tweakDlg != null)
			{
				tweakDlg.RefreshObjects();
			}
		}

		/// <summary>
		/// Reloads the live State object in place, so the tweak control keeps pointing at the same
		/// instance.
		/// </summary>
		void tweaker_OnRevertState(TweakCtrl tweaker, ref object tweakee)
		{
			State.Load();
		}

		/// <summary>
		/// Reloads Settings from the current command line and registry key, the same sources
		/// InitCoreInfo used to create them.
		/// </summary>
		void tweaker_OnRevertSettings(TweakCtrl tweaker, ref object tweakee)
		{
			Settings.Load(State.CommandLine, ServiceRegKey);
		}

		/// <summary>
		/// Replaces State with a new object read from the chosen XML file and hands it back through
		/// the ref parameter so the tweak control displays the new instance.
		/// </summary>
		void tweaker_OnLoadState(TweakCtrl tweaker, ref object tweakee, string strFilename)
		{
			State = StateBase.XmlDeserialize(typeState, strFilename);
			tweakee = State;
		}

		void tweaker_OnLoadSettings(TweakCtrl tweaker, ref object tweakee, string strFilename)
		{
			Settings = (ServiceSettings)SettingsBase.XmlDeserialize(typeSettings, strFilename);
			tweakee = Settings;
		}

		/// <summary>
		/// Compares by reference, so only the object currently held in State or Settings is
		/// written.
		/// </summary>
		void tweaker_OnSaveObject(TweakCtrl tweaker, ref object tweakee, string strFilename)
		{
			if (tweakee == State)
			{
				Serialization.XmlSerialize(State, strFilename);
			}
			if (tweakee == Settings)
			{
				Serialization.XmlSerialize(Settings, strFilename);
			}
		}

		#endregion

		#region Public Instance Members

		public ServiceSettings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				settings = value;
			}
		}

		public StateBase State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		/// <summary>
		/// Environment.GetCommandLineArgs includes the executable path as its first element, so the
		/// argument array passed on starts with it.
		/// </summary>
		public static int Run(Manager manager)
		{
			return manager.Run(Environment.GetCommandLineArgs());
		}

		/// <summary>
		/// Only acts in service mode; a setting of 0 does nothing, a negative value is only logged,
		/// and a positive value such as 30000 asks the service base for 30 more seconds; failures
		/// are logged and not rethrown.
		/// </summary>
		public void RequestAdditionalTime()
		{
			if (IsServiceMode(State.CommandLine))
			{
				try
				{
					int timeMS = Settings.ServiceAdditionalTime;
					if (timeMS == 0)
					{
						// zero means do nothing
						return;
					}
					else if (timeMS < 0)
					{
						EzTrace.ServiceTrace.Error(String.Format("RequestAdditionalTime has invalid value: {0} milliseconds", timeMS));
					}
					else
					{
						// leverage the service itself
						serviceBase.RequestAdditionalTime(timeMS);

						EzTrace.ServiceTrace.Info(String.Format("RequestAdditionalTime succeeded. {0} milliseconds", timeMS));
					}
				}
				catch (Exception x)
				{
					EzTrace.ServiceTrace.Error(String.Format("RequestAdditionalTime failed: {0}", x.Message));
				}
			}
		}

		/// <summary>
		/// Returns false when the source name is rejected, true when the search is denied for lack
		/// of rights.
		/// </summary>
		private bool EventLogSourceExists()
		{
			try
			{
				// The source is looked up among the registered event log sources; an
				// ArgumentException means the source name is not usable.
				return EventLog.SourceExists(EventLogSourceName);
			}
			catch (ArgumentException)
			{
			}
			catch (System.Security.SecurityException)
			{
				// Without admin rights some logs (Security) cannot be searched; the source is then
				// taken as registered, as creating it would need those rights too.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns 0 on success and -1 on any failure; exceptions from any mode are caught either
		/// here or in RunPerCommandLine, so callers only see the code.
		/// </summary>
		public int Run(string[] args)
		{
			bool bShowLog;
			string strLogFilePath;
			int iRet;

			try
			{
				Thread.CurrentThread.Name = ServiceDisplayName;

				// acquire listeners
				TraceListener = new EzQueueListener();

				// Works on the listener just created because the TraceListener setter stores it in
				// listenerTrace.
				listenerTrace.IndentSize = 3;

				bShowLog = CommandLine.Contains(args, "ShowLog", true, -1, false);

				// For C:\App\FaxSvc.exe this gives C:\App\FaxSvc.log, recreated on every run and
				// receiving everything written to the console.
				strLogFilePath = Path.Combine(
					Path.GetDirectoryName(Application.ExecutablePath),
					Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log");

				using (
					StreamWriter outFileWriter = new StreamWriter(
						File.Open(strLogFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
				{
					// Redirect stdout.
					Console.SetOut(outFileWriter);

					// Connect to event log.
					if (!EventLogSourceExists())
					{
						// Creating a source needs administrative rights; a missing source would
						// otherwise leave the event log below without a registered source.
						EventLog.CreateEventSource(EventLogSourceName, "WelleTec");
					}
					// The EventLog property is disposed when this block ends, so it is only usable
					// during RunPerCommandLine.
					using (EventLog = new EventLog("WelleTec", ".", EventLogSourceName))
					{
						try
						{
							// Must run before the output streams and result are set up, because it
							// builds State and Settings and may add arguments read from the
							// registry.
							args = InitCoreInfo(args);

							// create an error file if requested
							errorFileWriter = CreateOutputStream(CommandLine.GetOptionValue(args, "error", String.Empty));

							// create a result file if requested
							resultFileWriter = CreateOutputStream(CommandLine.GetOptionValue(args, "result", String.Empty));

							// setup result
							serviceResult = OnGetServiceResult();

							// RunPerCommandLine catches its own failures and stores the exit code
							// in serviceResult, so the finally block below mainly releases the
							// files.
							iRet = RunPerCommandLine(args);
						}
						finally
						{
							// Runs even when InitCoreInfo throws, in which case both writers are
							// still null.
							if (errorFileWriter != null)
							{
								errorFileWriter.Flush();
								errorFileWriter.Close();
							}
							if (resultFileWriter != null)
							{
								resultFileWriter.Flush();
								resultFileWriter.Close();
							}
						}
					}
					outFileWriter.Close();
				}

				// State is non-null here because InitCoreInfo succeeded; the log window opens
				// after the log file has been closed, so it can read the complete file.
				if ((!State.Quiet) && ((Settings.ShowLogOnExit) | (bShowLog)))
				{
					RunForm(new TextWindow(ServiceDisplayName, strLogFilePath));
				}
			}
			catch (Exception x)
			{
				EzTrace.ServiceTrace.Error(String.Format("Error starting {0}.", ServiceDisplayName), x);
				// State may be null when the failure happened before InitCoreInfo finished, so the
				// message box is then shown whenever the session is interactive.
				if (Environment.UserInteractive && ((State == null) || !State.Quiet))
				{
					MessageBoxPlus.ShowDetails(Strings.FormatException(x), EzTrace.FormatException(x, true), false, ServiceDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				iRet = -1;
			}

			return iRet;
		}

		/// <summary>
		/// Returns null for a null or empty name, so callers treat the option as not given; open
		/// failures are wrapped in an Exception that names the file.
		/// </summary>
		private static StreamWriter CreateOutputStream(string outFileName)
		{
			StreamWriter streamWriter = null;
			if (!String.IsNullOrEmpty(outFileName))
			{
				try
				{
					FileStream fs = File.Open(outFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
					streamWriter = new StreamWriter(fs);
				}
				catch (Exception x)
				{
					throw new Exception(
						String.Format("Unable to open specified resultFile '{0}'.", outFileName), x);
				}
			}
			return streamWriter;
		}

		/// <summary>
		/// Making the form the tweak dialog's owner keeps the dialog docked to it; Application.Run
		/// blocks until the form closes.
		/// </summary>
		protected void RunForm(Form form)
		{
			TweakOwner = form;
			Application.Run(form);
		}

		#endregion

		/// <summary>
		/// Dispatches on State.RunMode and maps the outcome to 0 or -1; every path, including
		/// failures, ends by writing the exit code into serviceResult and the result file.
		/// </summary>
		private int RunPerCommandLine(string[] args)
		{
			int iRet;

			try
			{
				// Localize mode skips all work and reports success.
				if (State.RunMode != ManagerRunMode.Localize)
				{
					if (State.RunMode == ManagerRunMode.Upgrade)
					{
						// Removes and then re-adds the control panel entry so its registry values
						// are rewritten, then updates the service configuration without a full
						// reinstall; PostSetup is not called on this path.
						OnUpgrade(args);
						InstallCPL(args, false);
						InstallCPL(args, true);
						UpdateServiceConfig();
					}
					else
					{
						// Runs for every mode except Upgrade and Localize, before any
						// mode-specific work.
						PostSetup(args);

						switch (State.RunMode)
						{
							case ManagerRunMode.Install:
								// Processes must exist before CommandLineInstall so that the
								// Install and Commit callbacks reach them.
								SetupProcesses();
								CommandLineInstall(args);
								InstallCPL(args, true);
								break;
							case ManagerRunMode.Uninstall:
								// The control panel entry is removed even when service
								// uninstallation fails.
								try
								{
									CommandLineUninstall();
								}
								finally
								{
									InstallCPL(args, false);
								}
								break;
							case ManagerRunMode.Start:
							case ManagerRunMode.Stop:
								ControlService();
								break;
							case ManagerRunMode.InstallControlPanel:
								InstallCPL(args, true);
								break;
							case ManagerRunMode.Diagnostics:
								// An existing window with the same title ends this run without
								// opening a second one.
								if (Apps.IsExistingAppInstance(DiagnosticsTitle, true))
									break;
								serviceDiag = (ServiceDiag)Activator.CreateInstance(typeDiag);	// can't do this more than once
								serviceDiag.SetManager(this);										// can't do this more than once
								RunForm(serviceDiag);
								EzTrace.SaveToConfig(EzTrace.Instances, false, State.AppConfigFile);
								break;
							case ManagerRunMode.ControlPanel:
								if (Apps.IsExistingAppInstance(ControlPanelTitle, true))
									break;
								OnConfigure();
								break;
							case ManagerRunMode.Status:
								if (Apps.IsExistingAppInstance(StatusTitle, true))
									break;
								OnShowStatus();
								break;
							case ManagerRunMode.Usage:
								ShowUsage();
								// Forces the log window at exit so the usage text written to the
								// console log becomes visible.
								Settings.ShowLogOnExit = true;
								break;
							case ManagerRunMode.Service:

								// in service mode, log to the service's event log
								TraceListener = new EzEventLogListener(serviceBase.EventLog, EzTraceFormat.ThreadName | EzTraceFormat.ThreadID);

								// Processes are set up before the interactive check so the service
								// runs with its full process list when started by the service
								// control manager.
								SetupProcesses();

								try
								{
									// In an interactive session no service control manager is
									// calling, so the run explains how to install and start
									// instead of calling ServiceBase.Run.
									if (Environment.UserInteractive)
									{
										string execname = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
										string strExplain = "Service cannot be started using the specified command line parameters (or lack thereof).\n\n";
										strExplain += String.Format("This service must first be installed using the following command line:\n\n     {0} /install\n\n", execname);
										strExplain += String.Format("Once installed, the service can be started using WelleTec Enterprise Fax Manager, Windows Service Manager, or the following command line:\n\n     {0} /start\n\n", execname);
										throw new InvalidOperationException(strExplain);
									}
									else
									{
										ServiceBase.Run(serviceBase);
									}
								}
								finally
								{
									// Trace settings are saved even if the service run throws.
									EzTrace.SaveToConfig(EzTrace.Instances, false, State.AppConfigFile);
								}
								break;
							default:
								System.Diagnostics.Debug.Assert(false);
								throw new Exception(
									String.Format("Unhandled execution mode: {0}", State.RunMode));
						}
					}
				}

				// success
				iRet = 0;
			}
			catch (SilentButDeadly silent)
			{
				// Only logged, with no message box or error file entry.
				EzTrace.ServiceTrace.Error(
					String.Format("Error starting {0} in {1} mode.", ServiceDisplayName, State.RunMode),
					silent);
				iRet = -1;
			}
			catch (CommandLineException x)
			{
				SummaryErrorMessage("Command line usage error: ", x, args);
				iRet = -1;
			}
			catch (Exception x)
			{
				// Builds a lead-in such as "A problem occurred while installing FaxSvc." from the
				// run mode before the exception details are added.
				string strMessage = GetApplicationAction();
				if (strMessage != null)
				{
					strMessage = String.Format("A problem occurred while {0}.\n\n", strMessage);
				}
				else
				{
					strMessage = Strings.FormatException(x);
				}
				SummaryErrorMessage(strMessage, x, args);
				iRet = -1;
			}

			// serviceResult is created in Run before this method, so it is available on every path
			// here.
			serviceResult.ExitCode = iRet;
			WriteServiceResult();

			return iRet;
		}

		/// <summary>
		/// Lets the derived class fill the result first, then writes it to the /result file if one
		/// was requested; errors are logged rather than thrown so the exit code is unaffected.
		/// </summary>
		protected void WriteServiceResult()
		{
			try
			{
				OnFillServiceResult();
				if (resultFileWriter != null)
				{
					OnWriteServiceResult(resultFileWriter);
					resultFileWriter.Close();
					resultFileWriter = null;
				}
			}
			catch (Exception x)
			{
				EzTrace.ServiceTrace.Error(String.Format("{0} {1} Details:{3}{2}",
					x.Message, Strings.FormatException(x), EzTrace.FormatException(x, true), Environment.NewLine));
			}
		}

		/// <summary>
		/// Serializes as XML straight to the underlying stream of the writer.
		/// </summary>
		protected virtual void OnWriteServiceResult(StreamWriter writer)
		{
			Serialization.XmlSerialize(serviceResult, writer.BaseStream);
		}

		/// <summary>
		/// Overridable so a derived class can return a subclass carrying extra fields for
		/// OnFillServiceResult to set.
		/// </summary>
		protected virtual ServiceResult OnGetServiceResult()
		{
			return new ServiceResult();
		}

		protected virtual void OnFillServiceResult()
		{
		}

		/// <summary>
		/// Order matters: State is created from the raw arguments, the registry key needs State,
		/// stored service arguments are then appended, and Settings is created from the combined
		/// list; the returned array replaces the caller's arguments.
		/// </summary>
		private string[] InitCoreInfo(string[] args)
		{
			this.State = StateBase.Create(this.typeState, args);

			// setup reg key
			this.strServiceRegKey = ServiceSettings.GetFullRegKey(strServiceSubKey, State);

			// CommandLine predates Settings, so we add in registry command line value
			string[] rgArgsRegistry = RegistryUtil.GetValue(ServiceRegKey, ServiceArgsValueName, new string[] {});
			// Arguments saved at install time through the serviceArgs option are added on every
			// run, including runs started by the service control manager.
			args = CommandLine.Add(args, rgArgsRegistry);
			State.CommandLine = args;

			this.Settings = (ServiceSettings)SettingsBase.Create(this.typeSettings, args, strServiceRegKey);

			// Multi-instance services require an instance from 1 to 15 (so /s 16 or no /s fails);
			// single-instance services reject any /s value.
			if (instanceMode != ServiceInstanceMode.Single)
			{
				if ((State.Instance < 1) || (State.Instance > 15))
				{
					throw new CommandLineException(String.Format(
						"Argument following /s must be an integer between 1 and {0}", 15));
				}
			}
			else
			{
				if (State.Instance != 0)
				{
					throw new CommandLineException("The /s option is not supported by this service.");
				}
			}

			// The host name taken from Settings is later used for controller, registry and control
			// panel paths.
			State.strServiceHostName = this.Settings.WelleTecServerName;

			// must follow command line above rollback
			// also must come before Load() for temorary editability
			SetupTweaker(Settings.Tweakable);

			return args;
		}

		/// <summary>
		/// Uses the service base's service name in the format, which GetServiceInstaller and the
		/// constructor tie to ServiceName.
		/// </summary>
		private string ServiceArgsValueName
		{
			get
			{
				return String.Format(ServiceArgsValueNameFormat, serviceBase.ServiceName);
			}
		}

		// called before Setup() in case there are required tweaks before other initializations
		protected virtual void PostSetup(string[] args)
		{
		}

		/// <summary>
		/// Called only in Upgrade mode, before the control panel entry is rebuilt and the service
		/// configuration updated.
		/// </summary>
		protected virtual void OnUpgrade(string[] args)
		{
		}

		/// <summary>
		/// Relies on the credential type's Equals to compare against the settings in memory.
		/// </summary>
		public bool CompareServiceCredentials(ServiceCredentials cred)
		{
			return Settings.ServiceCredentials.Equals(cred);
		}

		/// <summary>
		/// Copies into the existing settings object; with bSave true the credentials are also
		/// written to the service registry key.
		/// </summary>
		protected virtual void SetServiceCredentials(ServiceCredentials cred, bool bSave)
		{
			cred.CopyTo(Settings.ServiceCredentials);
			if (bSave)
			{
				Settings.SaveServiceCredentials(strServiceRegKey);
			}
		}

		public bool CompareWelleTecCredentials(WelleTecCredentials cred)
		{
			return Settings.WelleTecCredentials.Equals(cred);
		}

		/// <summary>
		/// Records the error in serviceResult and the error file, then reports it by mode: a
		/// message box for GUI, control or interactive service runs unless quiet, console lines for
		/// other non-service modes, and the trace log otherwise.
		/// </summary>
		private void SummaryErrorMessage(string message, Exception ex, string[] args)
		{
			string msg = Strings.FormatException(ex);
			string detailedMsg = EzTrace.FormatException(ex, true);

			serviceResult.ErrorDetails = msg;
			serviceResult.ErrorGoryDetails = detailedMsg;

			if (errorFileWriter != null)
			{
				errorFileWriter.WriteLine(message);
				errorFileWriter.WriteLine(detailedMsg);
			}

			// The args parameter is passed on, but the mode checks read only State.RunMode.
			if (IsAnyGuiMode(args))
			{
				if (!State.Quiet)
					MessageBoxPlus.ShowDetails(message + msg, detailedMsg, false, ServiceDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else if ((IsServiceMode(args) && Environment.UserInteractive) || IsControlMode(args))
			{
				if (!State.Quiet)
					MessageBoxPlus.ShowDetails(message + msg, detailedMsg, false, ServiceDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else if (IsAnyNonServiceMode(args))
			{
				// Console output goes to the log file, so ShowLogOnExit is set to show it when the
				// run ends.
				Console.WriteLine(message);
				Console.WriteLine(msg);
				// best to log in this case
				Settings.ShowLogOnExit = true;
			}
			else
			{
				// probably a startup error; print to log file
				EzTrace.ServiceTrace.Error(
					String.Format("{0} {1} Details:{3}{2}",
						message, msg, detailedMsg, Environment.NewLine));
			}
		}

		#region Process Management

		/// <summary>
		/// Registers the manager with the process before it joins the list that commands and
		/// installer callbacks iterate.
		/// </summary>
		protected void AddProcess(ServiceProcess proc)
		{
			proc.SetManager(this);
			procs.Add(proc);
		}

		/// <summary>
		/// Expects a root element containing ServiceProcessList/Process nodes, each with
		/// AssemblyName and ClassName children; a bad node is traced and skipped, while a failure
		/// to read the file means no processes are added.
		/// </summary>
		protected void LoadProcesses(string strXMLPath)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(strXMLPath);

				XmlNodeList nodeList = doc.DocumentElement.SelectNodes("ServiceProcessList/Process");
				foreach (XmlNode node in nodeList)
				{
					try
					{
						XmlNode nodeAssemblyName = node.SelectSingleNode("AssemblyName");
						if (nodeAssemblyName == null)
						{
							throw new ApplicationException("Missing <AssemblyName> tag");
						}
						string strAssemblyName = nodeAssemblyName.InnerText;

						XmlNode nodeClassName = node.SelectSingleNode("ClassName");
						if (nodeClassName == null)
						{
							throw new ApplicationException("Missing <ClassName> tag");
						}
						string strClassName = nodeClassName.InnerText;

						LoadProcess(strAssemblyName, strClassName);
					}
					catch (Exception x)
					{
						System.Diagnostics.Trace.WriteLine(
							String.Format(
								"A problem occurred while trying to read information about a process.\n   XML file: {0}\n   Service name: {1}\n   Details: {2}\n   This process will not be loaded.",
								strXMLPath, ServiceDisplayName, x.Message));
					}
				}
			}
			catch (Exception x)
			{
				System.Diagnostics.Trace.WriteLine(
					String.Format("A problem occurred while trying to load processes.\n   XML file: {0}\n   Details: {1}\n   No processes will be loaded.",
							strXMLPath, x.Message));
			}
		}

		/// <summary>
		/// A class that does not derive from ServiceProcess or whose constructor throws is traced
		/// and skipped; other failures, such as a missing assembly or class or a process declined
		/// by OnLoadedProcess, propagate to the caller.
		/// </summary>
		protected void LoadProcess(string strAssemblyName, string strClassName)
		{
			try
			{
				Assembly assembly = Assembly.Load(strAssemblyName);
				assembly.GetType(strClassName, true);			// check for assemblies of same name/different filenames
				ServiceProcess proc = (ServiceProcess)assembly.CreateInstance(strClassName);

				// A derived class can reject a process here, which raises the ApplicationException
				// below.
				if (OnLoadedProcess(proc))
				{
					AddProcess(proc);
				}
				else
					throw new ApplicationException("Service declined to accept this process.");
			}
			catch (System.InvalidCastException)
			{
				System.Diagnostics.Trace.WriteLine(
					String.Format("Could not load service process because class {0} is not derived from {1}.",
						strClassName,
						typeof(ServiceProcess)));
			}
			catch (TargetInvocationException x)
			{
				System.Diagnostics.Trace.WriteLine(
					String.Format("Could not instantiate service process {0}: Details: {1}",
						strClassName,
						x.InnerException.Message));
			}
		}

		// derived can override to do something else
		protected virtual bool OnLoadedProcess(ServiceProcess process)
		{
			return true;
		}

		#endregion

		#region Command Management

		/// <summary>
		/// In diagnostics mode the processes run inside this program, so stopping runs the Stop
		/// command synchronously; otherwise the installed service is asked to stop through the
		/// controller.
		/// </summary>
		public void Stop()
		{
			if (State.Diagnostics)
			{
				DoCommand(ManagerCommand.Stop, false);
			}
			else
			{
				Controller ctlr = new Controller();
				ctlr.SetService(State.ServiceHostName, ServiceName, ServiceDisplayName, State.ServiceTimeout);
				ctlr.SetServiceState(ServiceControllerStatus.Stopped);
			}
		}

		/// <summary>
		/// The enum overload skips the range check, so the built-in commands are accepted here.
		/// </summary>
		public ManagerCommandInfo DoCommand(ManagerCommand command, bool bAsync)
		{
			return DoCommandInternal((int)command, bAsync);
		}

		/// <summary>
		/// Only values from FirstCustom to LastCustom are accepted; anything else is traced and
		/// null is returned instead of a command info.
		/// </summary>
		public ManagerCommandInfo DoCommand(int iCommand, bool bAsync)
		{
			ManagerCommandInfo commandInfo = null;
			if ((iCommand >= (int)ManagerCommand.FirstCustom) && (iCommand <= (int)ManagerCommand.LastCustom))
			{
				commandInfo = DoCommandInternal(iCommand, bAsync);
			}
			else
			{
				System.Diagnostics.Trace.WriteLine("Illegal custom command is being ignored: " + iCommand);
			}
			return commandInfo;
		}

		/// <summary>
		/// The returned info is the same object passed to the worker, so an asynchronous caller can
		/// track it.
		/// </summary>
		private ManagerCommandInfo DoCommandInternal(int iCommand, bool bAsync)
		{
			ManagerCommandInfo commandInfo = new ManagerCommandInfo(this, iCommand);
			if (bAsync)
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(DoCommandAsync), commandInfo);
			}
			else
			{
				DoCommandAsync(commandInfo);
			}
			return commandInfo;
		}

		/// <summary>
		/// Static because it serves as the thread-pool callback; the manager comes from the command
		/// info. The whole command runs under Synchronize, and doingCommand is cleared before the
		/// final state is set.
		/// </summary>
		private static void DoCommandAsync(object data)
		{
			ManagerCommandInfo commandInfo = (ManagerCommandInfo)data;
			Manager service = commandInfo.Manager;
			int iCommand = commandInfo.Command;

			if (Thread.CurrentThread.Name == null)
			{
				Thread.CurrentThread.Name = service.ServiceDisplayName + " Command";
			}

			// A command queued while another runs waits here, so two Start or Stop sequences never
			// interleave.
			lock (service.Synchronize)
			{
				service.State.doingCommand = true;
				switch (iCommand)
				{
					case (int)ManagerCommand.Start:

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service starting...", service.ServiceDisplayName), "Info");
						service.SetState(ServiceControllerStatus.StartPending);
						commandInfo.Started();

						//Starting non-critical processes may trigger the failure of other processes, 
						//so it is necessary to start all critical processes before starting the non-critical ones.
						bool isCritcalfailed = false;
						// A failing critical process stops this pass at once; processes after it
						// in the list are not started.
						foreach (ServiceProcess proc in service.procs)
						{
							if (proc.Critical == true)
							{
								if (!proc.DoCommand(ManagerCommand.Start))
								{
									System.Diagnostics.Trace.WriteLine(String.Format("'{0}' service did not start.\nThis is often due to incorrect configuration; please check the service control panel.\nDetails: The '{1}' process reported that it did not start.",
										service.ServiceDisplayName, proc.DisplayName), "Error");
									isCritcalfailed = true;
									break;
								}
							}
						}
						
						// Stop is sent to every critical process, including those after the one
						// that failed, and the service reports Stopped instead of Running.
						if (isCritcalfailed == true)
						{
							//Stop all the critical processes if one of the critical processes fails. 
							foreach (ServiceProcess proc in service.procs)
							{
								if (proc.Critical == true)
								{
									proc.DoCommand(ManagerCommand.Stop);
								}

							}

							service.State.doingCommand = false;
							service.SetState(ServiceControllerStatus.Stopped);
							break;
						}
						
						// Return values of non-critical starts are ignored, so their failures
						// still leave the service Running.
						foreach (ServiceProcess proc in service.procs)
						{
							if (proc.Critical == false)
							{
								proc.DoCommand(ManagerCommand.Start);
							}
						}

						service.State.doingCommand = false;
						service.SetState(ServiceControllerStatus.Running);

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service started.", service.ServiceDisplayName), "Info");

						break;
					case (int)ManagerCommand.Stop:

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service stopping...", service.ServiceDisplayName), "Info");
						service.SetState(ServiceControllerStatus.StopPending);
						commandInfo.Started();

						foreach (ServiceProcess proc in service.procs)
						{
							proc.DoCommand(ManagerCommand.Stop);
						}

						service.State.doingCommand = false;
						service.SetState(ServiceControllerStatus.Stopped);

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service stopped.", service.ServiceDisplayName), "Info");

						break;
					case (int)ManagerCommand.Pause:

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service pausing...", service.ServiceDisplayName), "Info");
						service.SetState(ServiceControllerStatus.PausePending);
						commandInfo.Started();

						foreach (ServiceProcess proc in service.procs)
						{
							proc.DoCommand(ManagerCommand.Pause);
						}

						service.State.doingCommand = false;
						service.SetState(ServiceControllerStatus.Paused);

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service paused.", service.ServiceDisplayName), "Info");

						break;
					case (int)ManagerCommand.Resume:

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service resuming...", service.ServiceDisplayName), "Info");
						service.SetState(ServiceControllerStatus.ContinuePending);
						commandInfo.Started();

						foreach (ServiceProcess proc in service.procs)
						{
							proc.DoCommand(ManagerCommand.Resume);
						}

						service.State.doingCommand = false;
						service.SetState(ServiceControllerStatus.Running);

						System.Diagnostics.Trace.WriteLine(String.Format("{0} service resumed.", service.ServiceDisplayName), "Info");

						break;
					// Any other value is a custom command; it changes no service state and is
					// passed to each process in turn.
					default:
						service.State.currentCommand = "Custom";
						commandInfo.Started();
						foreach (ServiceProcess proc in service.procs)
						{
							proc.DoCustomCommand(iCommand);
						}
						service.State.doingCommand = false;
						break;
				}
			}
			// notify that this command is complete
			if (iCommand < (int)ManagerCommand.FirstCustom)
			{
				// Only commands numbered below FirstCustom raise CommandFinished, after the lock
				// has been released.
				if (service.CommandFinished != null)
				{
					service.CommandFinished(service, EventArgs.Empty);
				}
			}
		}

		public event EventHandler CommandFinished;

		public event ManagerStateChangedEventHandler StateChanged;

		/// <summary>
		/// Handlers receive the previous state and only run when the state actually changes.
		/// </summary>
		private void SetState(ServiceControllerStatus stateNew)
		{
			if (State.ServiceState != stateNew)
			{
				ServiceControllerStatus stateOld = State.ServiceState;
				State.stateCurrent = stateNew;
				if (StateChanged != null)
				{
					StateChanged(this, stateOld);
				}
			}
		}

		#endregion

		/// <summary>
		/// Start mode asks for Running and any other mode for Stopped; TestService fills
		/// strDisabled with the reason when the service cannot be controlled, and a timeout or
		/// refusal becomes an exception reported by RunPerCommandLine.
		/// </summary>
		private void ControlService()
		{
			Controller ctlr = new Controller();
			ctlr.SetService(State.ServiceHostName, ServiceName, ServiceDisplayName, State.ServiceTimeout);
			string strDisabled = "";
			if (ctlr.TestService(ref strDisabled))
			{
				if (ctlr.SetServiceState(
						State.RunMode == ManagerRunMode.Start ?
							ServiceControllerStatus.Running :
							ServiceControllerStatus.Stopped,
						!State.Quiet))
				{
					if (!State.Quiet)
						MessageBoxPlus.Show(String.Format("{0} is now {1}", ServiceName, ctlr.State), ServiceDisplayName);
				}
				else
				{
					throw new Exception(
						String.Format("{0} did not respond in a timely manner.", ServiceName));
				}
			}
			else
			{
				throw new Exception(
					String.Format("{0} cannot be controlled: {1}", ServiceName, strDisabled));
			}
		}

		/// <summary>
		/// Checks on State.ServiceHostName, so it reflects the host chosen in Settings.
		/// </summary>
		public bool IsServiceInstalled()
		{
			return Controller.ServiceExists(State.ServiceHostName, ServiceName, true);
		}

		/// <summary>
		/// An installed service only has its account changed; otherwise it is installed fresh. In
		/// both cases the credentials are then saved to the registry.
		/// </summary>
		public void InstallService(ServiceCredentials creds)
		{
			if (IsServiceInstalled())
			{
				Console.WriteLine(String.Format("Manager::InstallService(): Updating existing service: UserName:{0}", creds.Username));
				string errorMsg = null;
                if (!ServiceInfo.ChangeAccount(State.ServiceHostName, ServiceName, creds,  ref errorMsg))
				{
					throw new ApplicationException(errorMsg);
				}
			}
			else
			{
				Console.WriteLine(String.Format("Manager::InstallService(): Creating new service: UserName:{0}", creds.Username));
				InstallService(creds.Auth, creds.Username, creds.Password);
			}

            SetServiceCredentials(creds, true);
		}

        /// <summary>
		/// Installs service per command line, typically used only when command line args are found.
		/// </summary>
		/// <param name="args"></param>
		protected void CommandLineInstall(string[] args)
		{
			// Console output goes to the log file, and ShowLogOnExit makes it visible after the
			// install.
			ShowHeader();
			Settings.ShowLogOnExit = true;
			ServiceCredentials creds = GetCommandLineServiceCredentials(args);
			Console.WriteLine("Installing service via command line.");
			InstallService(creds.Auth, creds.Username, creds.Password);
			Console.WriteLine("Saving credentials.");
			SetServiceCredentials(creds, true);
		}

		/// <summary>
		/// System accounts are tried in order LocalSystem, LocalService, NetworkService; otherwise
		/// a user account needs a username plus a password or /nopassword, and a missing part opens
		/// a dialog unless quiet mode is on.
		/// </summary>
		protected ServiceCredentials GetCommandLineServiceCredentials(string[] args)
		{
			string failureMessage = null;
			bool bValidServiceCredentials = false;
			ServiceCredentials serviceCredentials = new ServiceCredentials();

			// Only the first matching system account option counts; giving /localsystem and
			// /networkservice together selects LocalSystem.
			if (CommandLine.Contains(args, "localsystem", true, -1, false))
			{
				serviceCredentials.Auth = ServiceAccount.LocalSystem;
				bValidServiceCredentials = true;
			}
			else if (CommandLine.Contains(args, "localservice", true, -1, false))
			{
				serviceCredentials.Auth = ServiceAccount.LocalService;
				bValidServiceCredentials = true;
			}
			else if (CommandLine.Contains(args, "networkservice", true, -1, false))
			{
				serviceCredentials.Auth = ServiceAccount.NetworkService;
				bValidServiceCredentials = true;
			}
			else
			{
				// A missing password overwrites the username message, so with neither given in
				// quiet mode the error asks for the password.
				serviceCredentials.Auth = ServiceAccount.User;
				serviceCredentials.Username = CommandLine.GetOptionValue(args, "username", true, -1, null);
				if ((serviceCredentials.Username == null) || (serviceCredentials.Username == String.Empty))
				{
					failureMessage = "You must specify a username if no system accounts are specified.";
				}

				bool fNoPassword = CommandLine.Contains(args, "nopassword", true, -1, false);
				if (fNoPassword)
				{
					serviceCredentials.Password = String.Empty;
				}
				else
				{
					serviceCredentials.Password = CommandLine.GetOptionValue(args, "password", true, -1, null);
					if (serviceCredentials.Password == null)
					{
						failureMessage = "You must specify a password or use the /nopassword option.";
					}
					else
					{
						// undo prior internal formatting
						serviceCredentials.Password = WelleTecCrypto.Password.DecryptCommandLinePassword(
							serviceCredentials.Password,
							null);
					}
				}

				// Reaching here with a complete user account keeps Auth as User and skips the
				// dialog.
				if ((serviceCredentials.Username != null) && (serviceCredentials.Username != String.Empty) && (serviceCredentials.Password != null))
				{
					bValidServiceCredentials = true;
				}
				else
				{
					// to prevent unwanted prompts, switch to LocalSystem account in this case
					serviceCredentials.Auth = ServiceAccount.LocalSystem;
					if (!State.Quiet)
					{
						// The dialog opens preset to LocalSystem, the account assigned just above.
						DlgServiceAccount credDialog = new DlgServiceAccount(State.ServiceHostName, serviceCredentials.Auth,
							serviceCredentials.Username, serviceCredentials.Password, false);
						credDialog.StartPosition = FormStartPosition.CenterParent;
						credDialog.TopMost = true;
						credDialog.ShowInTaskbar = true;
						SetUpServiceAccountDialog(credDialog);
						if (credDialog.ShowDialog() == DialogResult.OK)
						{
							serviceCredentials.Auth = credDialog.AccountType;
							serviceCredentials.Username = credDialog.Username;
							serviceCredentials.Password = credDialog.Password;
							bValidServiceCredentials = true;
						}
						else
						{
							failureMessage = "User cancelled credentials dialog.";
							// no harm in hiding window since typically tool is re-run if cancelled
							Settings.ShowLogOnExit = false;
						}
					}
				}
			}

			// In quiet mode with incomplete user details, this throws with the message collected
			// above; the LocalSystem fallback is never installed.
			if (!bValidServiceCredentials)
			{
				if ((failureMessage == null) || (failureMessage == String.Empty))
				{
					failureMessage = "Valid account information was not specified.";
				}
				throw new ApplicationException(failureMessage);
			}

			return serviceCredentials;
		}

		/// <summary>
		/// Public entry so callers outside this class can apply the derived class's dialog
		/// customization.
		/// </summary>
		public void SetUpServiceAccountDialog(DlgServiceAccount dialog)
		{
			OnSetUpServiceAccountDialog(dialog);
		}

		protected virtual void OnSetUpServiceAccountDialog(DlgServiceAccount dialog)
		{
		}

		/// <summary>
		/// Output is logged and shown at exit, as for installation.
		/// </summary>
		protected void CommandLineUninstall()
		{
			ShowHeader();
			Settings.ShowLogOnExit = true;
			UninstallService();
		}

		/// <summary>
		/// Passing bInstall false makes InstallServiceEx uninstall; the account argument is not
		/// used for that.
		/// </summary>
		protected virtual void UninstallService()
		{
			InstallServiceEx(false, null, ServiceAccount.LocalSystem, null, null);
		}

		protected virtual void InstallService(ServiceAccount serviceAccount, string strUsername, string strPassword)
		{
			InstallServiceEx(true, null, serviceAccount, strUsername, strPassword);
		}

		// lighter version of full reinstall
		protected void UpdateServiceConfig()
		{
			// Applies the name, start type, display name, dependencies and failure actions from
			// GetServiceInstaller through ServiceInstallerEx.UpdateServiceConfig rather than
			// through the transacted install used by InstallServiceEx.
			ServiceInstallerEx serviceInstaller = GetServiceInstaller();
			serviceInstaller.UpdateServiceConfig();
		}

		/// <summary>
		/// Shared by install and configuration update so both apply the same settings; failure
		/// actions are only added when the array is non-empty.
		/// </summary>
		private ServiceInstallerEx GetServiceInstaller()
		{
			ServiceInstallerEx serviceInstaller = new ServiceInstallerEx
			{
				ServiceName = ServiceName,
				StartType = ServiceStartMode,
				DisplayName = ServiceDisplayName,
				ServicesDependedOn = astrServicesDependedOn
			};
			if ((aFailureActions != null) && (aFailureActions.Length != 0))
			{
				serviceInstaller.FailureActions.AddRange(aFailureActions);
			}
			return serviceInstaller;
		}

		/// <summary>
		/// Builds the installer argument list, sets up the service and process installers under a
		/// ServiceCreator and runs them in a TransactedInstaller; on install it stores or clears
		/// the serviceArgs value in the registry, on uninstall it clears it.
		/// </summary>
		protected void InstallServiceEx(bool bInstall, string[] argsOriginal, ServiceAccount serviceAccount, string strUsername, string strPassword)
		{
			try
			{
				// create args for installer
				string[] args;

				// With no original arguments the list starts as a single empty string, to which
				// the assembly path option is then added at the front.
				if (argsOriginal == null)
				{
					args = new string[] { "" };
				}
				else
				{
					args = (string[])argsOriginal.Clone();
					args = CommandLine.RemoveAll(args, "install", true, StateBase.OptionInstallMin, false);
					args = CommandLine.RemoveAll(args, "uninstall", true, StateBase.OptionUninstallMin, false);
				}
				// The executable path tells the installer which assembly holds the service.
				args = CommandLine.Insert(args, 0,
					String.Format("/assemblypath={0}", Application.ExecutablePath));

				string serviceArgs = CommandLine.GetOptionValue(State.CommandLine, "serviceArgs", null);
				if (!string.IsNullOrEmpty(serviceArgs))
				{
					// "&quot;" in the serviceArgs option stands for a double quote, so quoted
					// values can pass through the outer command line.
					serviceArgs = serviceArgs.Replace("&quot;", "\"");
				}

				// Expands the option values in the array before it is handed to the install
				// context.
				CommandLine.ExpandAllValues(args);

				// create & init installer
				ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
				processInstaller.Account = serviceAccount;

				// Only a user account with a non-empty name gets credentials and the
				// logon-as-service right; other accounts ignore username and password.
				if ((serviceAccount == ServiceAccount.User) && (strUsername != null) && (strUsername != String.Empty))
				{
					processInstaller.Username = strUsername;
					processInstaller.Password = strPassword;

					// before setting up, get user right
					LSA.SetRight(strUsername, "SeServiceLogonRight");
				}

				ServiceInstallerEx serviceInstaller = GetServiceInstaller();

				// service creator is the parent installer to create proper WinNT event log source
				ServiceCreator serviceCreator = new ServiceCreator(this, !EventLogSourceExists());
				serviceCreator.Installers.Add(serviceInstaller);
				serviceCreator.Installers.Add(processInstaller);

				// Install.log is the log file name handed to the install context.
				TransactedInstaller transactedInstaller = new TransactedInstaller();
				transactedInstaller.Installers.Add(serviceCreator);
				transactedInstaller.Context = new InstallContext("Install.log", args);

				if (bInstall)
				{
					Console.WriteLine(String.Format("Manager::InstallServiceEx() ServiceName:{0} User:{1}", ServiceName, processInstaller.Username));
					transactedInstaller.Install(new Hashtable());

					// Saved as an argument array so InitCoreInfo can append it to the command line
					// of later runs.
					if (!String.IsNullOrEmpty(serviceArgs))
					{
						RegistryUtil.SetValue(ServiceRegKey, ServiceArgsValueName,
							CommandLine.ConvertToArgsArray(serviceArgs));
					}
					else
					{
						RegistryUtil.Delete(ServiceRegKey, ServiceArgsValueName);
					}

				}
				else
				{
					transactedInstaller.Uninstall(null);
					RegistryUtil.Delete(ServiceRegKey, ServiceArgsValueName);
				}
			}
			catch (Exception x)
			{
				// Exceptions from the installer that carry an inner exception are rethrown as that
				// inner exception, so the caller reports the underlying cause.
				if (x.InnerException != null)
				{
					throw x.InnerException;
				}
				throw;
			}
		}

		#region Installer Management

		/// <summary>
		/// Registry failures are logged as warnings; each process is still called, and a failing
		/// process does not stop the others.
		/// </summary>
		public void Install(IDictionary dictState)
		{
			// add ServiceDescription to the reg
			// note~ when service is gone, this key will be too
			try
			{
				// Placed under the service's own key, so deleting the service removes the value as
				// well.
				string strKey = @"\HKLM\SYSTEM\CurrentControlSet\Services\" + ServiceName;
				RegistryUtil.SetValue(strKey, "Description", this.serviceDescription);
				// The stored path lets RemoveInstalled find the description value again during
				// rollback or uninstall.
				dictState.Add("RfServiceDescriptionPath", strKey);

				// update reg with schema version
				RegistryUtil.SetValue(ServiceRegKey, "ServiceVersion", schemaVersion.ToString(2));
				dictState.Add("RfServiceVersion", strKey);
			}
			catch (Exception x)
			{
				EzTrace.ServiceTrace.Warning("Installing service description", x);
			}

			// notify each process
			foreach (ServiceProcess proc in procs)
			{
				try
				{
					proc.Install(dictState);
				}
				catch (Exception x)
				{
					EzTrace.ServiceTrace.Warning("Installing", x);
				}
			}
		}

		/// <summary>
		/// Each process commits independently; failures are only logged.
		/// </summary>
		public void Commit(IDictionary dictState)
		{
			foreach (ServiceProcess proc in procs)
			{
				try
				{
					proc.Commit(dictState);
				}
				catch (Exception x)
				{
					EzTrace.ServiceTrace.Warning("Committing install", x);
				}
			}
		}

		/// <summary>
		/// Registry values written by Install are removed before the processes roll back.
		/// </summary>
		public void Rollback(IDictionary dictState)
		{
			RemoveInstalled(dictState);		// clean up
			foreach (ServiceProcess proc in procs)
			{
				try
				{
					proc.Rollback(dictState);
				}
				catch (Exception x)
				{
					EzTrace.ServiceTrace.Warning("Rolling back install", x);
				}
			}
		}

		/// <summary>
		/// Registry cleanup runs before processes uninstall, and process failures are only logged.
		/// </summary>
		public void Uninstall(IDictionary dictState)
		{
			RemoveInstalled(dictState);		// clean up
			foreach (ServiceProcess proc in procs)
			{
				try
				{
					proc.Uninstall(dictState);
				}
				catch (Exception x)
				{
					EzTrace.ServiceTrace.Warning("Uninstalling", x);
				}
			}
		}

		/// <summary>
		/// The description is removed only when Install recorded its path in the saved state; the
		/// version value is always deleted from ServiceRegKey.
		/// </summary>
		private void RemoveInstalled(IDictionary dictState)
		{
			// remove service description; never complain
			try
			{
				if ((dictState != null) && dictState.Contains("RfServiceDescriptionPath"))
				{
					string strKey = (string)dictState["RfServiceDescriptionPath"];
					RegistryUtil.Delete(strKey, "Description");
				}
				// remove version key; never complain
				RegistryUtil.Delete(ServiceRegKey, "ServiceVersion");
			}
			catch (Exception x)
			{
				EzTrace.ServiceTrace.Warning("Removing service description", x);
			}
		}

		#endregion

		/// <summary>
		/// Overridable so the control panel entry can launch a different executable from the
		/// running one.
		/// </summary>
		protected virtual string GetApplicationPath()
		{
			return Application.ExecutablePath;
		}

		#region CPL

		/// <summary>
		/// Installing writes name, description, icon and launch data under the control panel host
		/// key for this service; removing deletes the whole key.
		/// </summary>
		protected void InstallCPL(string[] args, bool bInstall)
		{
			string keyCPL = GetControlPanelHostRegKey();
			if (bInstall)
			{
				string assemblyPath = GetApplicationPath();
				string cplName = RegistryUtil.GetValue<string>(keyCPL, "Name", ServiceDisplayName);

				// ugly hack slaps in a trailing space for now, as ControlPanelHost.1.1 compares 
				// on name and such, ServerDlg at the moment isn't built to replace the old one.
				if (cplName.Contains("WelleTec EWS Connector"))
				{
					if (!cplName.EndsWith(" "))
					{
						RegistryUtil.SetValue(keyCPL, "Name", ServiceDisplayName + " ");
					}
				}
				else
				{
					RegistryUtil.SetValue(keyCPL, "Name", ServiceDisplayName);
				}

				// Launching Exe with Parms "/control" starts this program in control panel mode.
				RegistryUtil.SetValue(keyCPL, "Desc", this.ControlPanelDescription);
				RegistryUtil.SetValue(keyCPL, "IconFile", assemblyPath);	// EXE with icons
				RegistryUtil.SetValue(keyCPL, "IconIndex", 0);
				RegistryUtil.SetValue(keyCPL, "Exe", assemblyPath);
				RegistryUtil.SetValue(keyCPL, "Parms", "/control");
			}
			else
			{
				// Removes the key and all values written above.
				RegistryUtil.Delete(keyCPL);
			}
		}

		/// <summary>
		/// Uses the service host so the entry can be written on a remote machine, and ServiceName
		/// so each instance gets its own key.
		/// </summary>
		private string GetControlPanelHostRegKey()
		{
			return RegistryUtil.MakeRemotePath(State.ServiceHostName,
				@"\HKLM\SOFTWARE\WelleTec\ControlPanelHost\" + this.ServiceName);
		}

		#endregion

		/// <summary>
		/// Default status mode only reports that the feature is missing; derived classes override
		/// it to show a real window.
		/// </summary>
		protected virtual void OnShowStatus()
		{
			MessageBoxPlus.Show(
				String.Format("{0} does not support the real-time status feature", ServiceDisplayName),
				String.Format("{0} Status", ServiceDisplayName),
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Creates the configured control panel form, links it to this manager, runs the
		/// SetupControlPanel hook and blocks until the form closes.
		/// </summary>
		protected virtual void OnConfigure()
		{
			serviceControlPanel = (ServiceControlPanel)Activator.CreateInstance(typeControlPanel);
			serviceControlPanel.SetManager(this);
			SetupControlPanel();
			RunForm(serviceControlPanel);
		}

		protected virtual void SetupControlPanel()
		{
		}

		#region Run Mode Accessors

		/// <summary>
		/// The run mode accessors ignore their args parameter and read State.RunMode, so they need
		/// State to be set.
		/// </summary>
		public bool IsControlMode(string[] args)
		{
			return State.RunMode == ManagerRunMode.Start || State.RunMode == ManagerRunMode.Stop;
		}

		public bool IsAnyGuiMode(string[] args)
		{
			return State.RunMode == ManagerRunMode.Diagnostics || State.RunMode == ManagerRunMode.Status || State.RunMode == ManagerRunMode.ControlPanel;
		}

		public bool IsAnyNonServiceMode(string[] args)
		{
			return !IsServiceMode(args);
		}

		public bool IsServiceMode(string[] args)
		{
			return State.RunMode == ManagerRunMode.Service;
		}

		/// <summary>
		/// Describes the current run mode as an action phrase, for example "installing FaxSvc", and
		/// falls back to "executing" when State is null or the mode is not listed.
		/// </summary>
		public string GetApplicationAction()
		{
			string strRet = String.Format("executing {0}", ServiceName);
			if (State != null)
			{
				switch (State.RunMode)
				{
					case ManagerRunMode.ControlPanel:
						strRet = String.Format("launching {0}", ControlPanelTitle);
						break;
					case ManagerRunMode.Diagnostics:
						strRet = String.Format("starting {0}", DiagnosticsTitle);
						break;
					case ManagerRunMode.Install:
						strRet = String.Format("installing {0}", ServiceName);
						break;
					case ManagerRunMode.InstallControlPanel:
						strRet = String.Format("installing {0} control panel", ServiceName);
						break;
					case ManagerRunMode.Localize:
						strRet = String.Format("localizing {0}", ServiceName);
						break;
					case ManagerRunMode.Service:
						strRet = String.Format("running {0}", ServiceName);
						break;
					case ManagerRunMode.Start:
						strRet = String.Format("starting {0}", ServiceName);
						break;
					case ManagerRunMode.Status:
						strRet = String.Format("launching {0}", StatusTitle);
						break;
					case ManagerRunMode.Stop:
						strRet = String.Format("stopping {0}", ServiceName);
						break;
					case ManagerRunMode.Uninstall:
						strRet = String.Format("uninstalling {0}", ServiceName);
						break;
					case ManagerRunMode.Upgrade:
						strRet = String.Format("upgrading {0}", ServiceName);
						break;
					case ManagerRunMode.Usage:
						strRet = String.Format("explaining {0}", ServiceName);
						break;
				}
			}
			return strRet;
		}

		/// <summary>
		/// Writes to the console, which Run redirects to the log file; ShowLogOnExit, set by the
		/// caller, displays it.
		/// </summary>
		public void ShowUsage()
		{
			ShowHeader();
			Console.WriteLine();
			Console.WriteLine("Usage: {0} [action] [additional options]", Path.GetFileNameWithoutExtension(Application.ExecutablePath));
			Console.WriteLine();
			Console.WriteLine("[action] is one of the following (or nothing when it's run as a service.)");
			Console.WriteLine();

			Console.WriteLine(@" /in[stall] <account options>");
			Console.WriteLine(@"               Install as Windows service using the specified account.");
			Console.WriteLine(@"               Also installs control panel (see /addcpl).");
			Console.WriteLine(@"               Dialog prompts for missing account info except in quiet mode.");
			Console.WriteLine(@"               /localsystem                Use local system account");
			Console.WriteLine(@"               /localservice               Use local service account");
			Console.WriteLine(@"               /networkservice             Use network service account");
			Console.WriteLine(@"               /username=name              Use specified user account name");
			Console.WriteLine(@"               /password=pwd               Use specified password");
			Console.WriteLine(@"               /nopassword                 Use a blank password");
			Console.WriteLine();
			Console.WriteLine(@" /un[install]  Uninstall this service");
			Console.WriteLine();
			Console.WriteLine(@" /addcpl       Install the control panel for this service.");
			Console.WriteLine();
			Console.WriteLine(@" /d[diag] [options]");
			Console.WriteLine(@"               Run in diagnostic mode with a user interface");
			Console.WriteLine(@"               /NoStart                    Don't start automatically");
			Console.WriteLine();
			Console.WriteLine(@" /c[ontrol]    Open Control Panel");
			Console.WriteLine();
			Console.WriteLine(@" /stat[us]     Open Status Window");
			Console.WriteLine();
			Console.WriteLine(@" /start        Start service (must already be installed)");
			Console.WriteLine();
			Console.WriteLine(@" /stop         Stop service");
			Console.WriteLine();
			Console.WriteLine(@" /h[elp] or /? Display this usage information");
			Console.WriteLine();
			Console.WriteLine("The following options apply to various actions:");
			Console.WriteLine();
			Console.WriteLine(@" /q[quiet]     Quiet mode for command line tasks");
			Console.WriteLine();
			Console.WriteLine(@" /f server     Specifies the WelleTec server.  Defaults to localhost.");
			Console.WriteLine();
			Console.WriteLine(@" /error=file   Summary error message (if any) is written to specified file.");
			Console.WriteLine();
			// The instance option is listed only for services that allow several instances.
			if (instanceMode != ServiceInstanceMode.Single)
			{
				Console.WriteLine(@" /s {1|2|...}  Specifies instance of service that command line refers to.");
				Console.WriteLine(@"               Each instance is named by appending specified number to service");
				Console.WriteLine(@"               name.  Each instance must be installed before it can be started.");
			}
			Console.WriteLine();

			ShowServiceUsage();

			Console.WriteLine();
		}

		protected virtual void ShowHeader()
		{
			Console.WriteLine("{0} ({1})", ServiceDisplayName, serviceName);
			Console.WriteLine(ProductInfo.Copyright);
		}

		protected virtual void ShowServiceUsage()
		{
		}

		#endregion

		#region Machinations

		// "FooBar" -> "Foo Bar", but "MyMTAService" remains same
		private static string Spacify(string str)
		{
			string strRet = string.Empty;
			char chPrevious = '\0';
			for (int i = 0; i < str.Length; i++)
			{
				char chCur = str[i];
				char chNext = i + 1 < str.Length ? str[i + 1] : '\0';
				// Inserts a space before a capital that follows or precedes a lowercase letter, so
				// "StartPending" becomes "Start Pending" and "ContinuePending" becomes "Continue
				// Pending".
				if ((i > 0) && (char.IsUpper(chCur)))
				{
					if (char.IsLower(chPrevious) || char.IsLower(chNext))
					{
						strRet += " ";
					}
				}
				strRet += chCur;
				chPrevious = chCur;
			}
			return strRet;
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Shows the current custom command while one is running, otherwise the service state
		/// spelled out by Spacify.
		/// </summary>
		public string StateDescription
		{
			get
			{
				if ((State.CurrentCommand != null) && (State.CurrentCommand.Length > 0))
				{
					return State.CurrentCommand;
				}
				return Spacify(State.ServiceState.ToString());
			}

		}

		/// <summary>
		/// Looks up the resource relative to the derived type's namespace first, then by its full
		/// name, in the entry assembly; the icon is loaded once and cached.
		/// </summary>
		public Icon ServiceIcon
		{
			get
			{
				if (iconService == null)
				{
					if ((this.strIconResourceName != null) && (this.strIconResourceName != String.Empty))
					{
						Stream iconStream = Assembly.GetEntryAssembly().GetManifestResourceStream(GetType(), this.strIconResourceName);
						if (iconStream == null)
						{
							iconStream = Assembly.GetEntryAssembly().GetManifestResourceStream(this.strIconResourceName);
						}
						iconService = new Icon(iconStream);
					}
					else
					{
						iconService = System.Drawing.SystemIcons.Application;
					}
				}
				return iconService;
			}
		}

		/// <summary>
		/// Uses the server name from Settings, so it is only valid after InitCoreInfo.
		/// </summary>
		public string ServiceFolder
		{
			get
			{
				// obtain initial folder from welletec product info registry key
				return Path.Combine(ProductInfo.GetBaseFolder(this.Settings.WelleTecServerName), strServiceSubFolder);
			}
		}

		public string ServiceRegKey
		{
			get
			{
				return strServiceRegKey;
			}
		}

		/// <summary>
		/// With instance 2, "FaxSvc" becomes "FaxSvc2"; no space is added because the base name has
		/// none.
		/// </summary>
		public string ServiceName
		{
			get
			{
				return serviceName + GetInstanceString(serviceName);		// winnt naming cannot handle Bob's Service...
			}
		}

		/// <summary>
		/// Empty when State is null or the instance is 0; a leading space is added only if the text
		/// it follows contains a space.
		/// </summary>
		private string GetInstanceString(string preceedingString)
		{
			string strRet = "";
			if ((State != null) && (State.Instance > 0))
			{
				if (preceedingString.IndexOf(' ') != -1)
				{
					strRet += " ";
				}
				strRet += State.Instance.ToString();
			}
			return strRet;
		}

		/// <summary>
		/// Empty without a server name; with server "srv" and a title containing a space it yields
		/// "  (srv)", two spaces then the name in parentheses.
		/// </summary>
		private string GetServerString(string preceedingString)
		{
			string strRet = "";
			if ((Settings != null) && (!String.IsNullOrEmpty(Settings.WelleTecServerName)))
			{
				if (preceedingString.IndexOf(' ') != -1)
				{
					strRet += "  ";
				}
				strRet += "(" + Settings.WelleTecServerName + ")";
			}
			return strRet;
		}

		/// <summary>
		/// For the title "Control Panel{0}{1}" with instance 2 and server "srv", the result is
		/// "Control Panel 2  (srv)".
		/// </summary>
		private string GetTitleString(string title)
		{
			// instance must follow server per licensing statement; will always specify trailing space or newline
			return String.Format(title, GetInstanceString(title), GetServerString(title));
		}

		/// <summary>
		/// Each instance has its own display name and therefore its own event log source.
		/// </summary>
		public string EventLogSourceName
		{
			get
			{
				return ServiceDisplayName;
			}
		}

		/// <summary>
		/// With format "Fax Service{0}" and instance 2 this gives "Fax Service 2"; without an
		/// instance it gives "Fax Service".
		/// </summary>
		public string ServiceDisplayName
		{
			get
			{
				return String.Format(serviceDisplayName, GetInstanceString(serviceDisplayName));
			}
		}

		/// <summary>
		/// The constructor rejects an empty description, so the fallback text is only a guard.
		/// </summary>
		public string ServiceDescription
		{
			get
			{
				return serviceDescription == null ? "No description was supplied." : serviceDescription;
			}
		}

		public string ControlPanelTitle
		{
			get
			{
				return GetTitleString(controlPanelTitle);
			}
		}

		public string ControlPanelDescription
		{
			get
			{
				return controlPanelDesc;
			}
		}

		public string DiagnosticsTitle
		{
			get
			{
				return GetTitleString(diagnosticsTitle);
			}
		}

		public string DiagnosticsDescription
		{
			get
			{
				return diagnosticsDesc;
			}
		}

		public string StatusTitle
		{
			get
			{
				return GetTitleString(statusTitle);
			}
		}

		public string StatusDescription
		{
			get
			{
				return statusDesc;
			}
		}

		#endregion

		#region Service Properties

		/// <summary>
		/// Start mode passed to the constructor, used when installing; ServiceStartModeActual reads
		/// what is registered.
		/// </summary>
		[Category("Service"),
		Description("The default service start mode")]
		public ServiceStartMode ServiceStartMode
		{
			get
			{
				return ssmStartMode;
			}
		}

		[Category("General"),
		DefaultValue(false),
		Description("True when the stored settings have changed since these settings were loaded.  Does not reflect when settings have been " +
			"changed in memory--see Dirty")]
		public bool StoreChanged
		{
			get
			{
				// Compares the in-memory settings with what is stored under ServiceRegKey.
				return SerializeAttribute.Serialize(SerializeAttribute.Mode.Compare, Settings, ServiceRegKey, "Change");
			}
		}

		/// <summary>
		/// Reads and writes the "Start" value under the service's registry key on the service host;
		/// -1 is used when the value is missing.
		/// </summary>
		public ServiceStartModeEx ServiceStartModeActual
		{
			get
			{
				int ival = RegistryUtil.GetValue<int>(GetServiceStartModeRegPath(), "Start", -1);
				return (ServiceStartModeEx)Enum.Parse(typeof(ServiceStartModeEx), ival.ToString());
			}
			set
			{
				RegistryUtil.SetValue(GetServiceStartModeRegPath(), "Start", (int)value);
			}
		}

		private string GetServiceStartModeRegPath()
		{
			return RegistryUtil.MakeRemotePath(State.ServiceHostName, @"\HKLM\SYSTEM\CurrentControlSet\Services\" + ServiceName);
		}

		/// <summary>
		/// Reflects the feature flags given to the constructor.
		/// </summary>
		public bool CanPauseAndContinue
		{
			get
			{
				return (features & ServiceFeatures.SupportsPauseAndContinue) != 0;
			}
		}

		#endregion

		#region Component Accessors

		protected Localizer Localizer
		{
			get
			{
				return loc;
			}
		}

		/// <summary>
		/// The new listener is added before the old one is removed; if the old one was a queue
		/// listener it is passed to the new listener's AddToOutput, as happens when service mode
		/// replaces Run's queue listener with the event log listener.
		/// </summary>
		public EzTraceListener TraceListener
		{
			get
			{
				return listenerTrace;
			}
			set
			{
				Trace.Listeners.Add(value);
				if (listenerTrace != null)
				{
					Trace.Listeners.Remove(listenerTrace);
				}
				EzQueueListener queueListener = listenerTrace as EzQueueListener;
				if (queueListener != null)
				{
					value.AddToOutput(queueListener);
				}
				listenerTrace = value;
			}
		}

		/// <summary>
		/// Set only by Run for the duration of RunPerCommandLine, and disposed when that block
		/// ends.
		/// </summary>
		public EventLog EventLog { get; private set; }

		#endregion

		/// <summary>
		/// Prefers the diagnostics window over the control panel and gives null when neither has
		/// been created.
		/// </summary>
		public Form CurrentForm
		{
			get
			{
				return serviceDiag == null ? (Form)serviceControlPanel : (Form)serviceDiag;
			}
		}

		public ServiceControlPanel ControlPanel
		{
			get
			{
				return serviceControlPanel;
			}
		}

		public Version SchemaVersion
		{
			get
			{
				return schemaVersion;
			}
		}

		public ServiceResult ServiceResult
		{
			get
			{
				return serviceResult;
			}
		}

		/// <summary>
		/// Lets the diagnostics window collect extra toolbar items from the derived class; the
		/// default is an empty array.
		/// </summary>
		internal ToolStripItem[] GetDiagTools()
		{
			return OnGetDiagTools();
		}

		protected virtual ToolStripItem[] OnGetDiagTools()
		{
			return new ToolStripItem[0];
		}
	}
}
