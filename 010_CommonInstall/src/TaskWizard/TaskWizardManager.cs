/*
 * Runs a task wizard from start to exit code. Run attaches a log-file trace listener and calls
 * RunInSandbox, which builds settings from an optional settings file overlaid with command-line
 * arguments, lets the subclass initialize, and has it create its workers. The workers then run as
 * an interactive wizard, a passive progress dialog or silently, depending on the Unattended and
 * Quiet settings. A worker reboot flag or a TaskWizardRebootException becomes a reboot prompt and
 * possibly a scheduled Windows restart, and Run maps the outcome to a TaskWizardExitCode. The
 * mainForm field holds whichever window is currently running and is the default owner for message
 * boxes, common dialogs and the tweak dialog, each of which is marshalled onto that form's thread
 * when needed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Machine;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;
using WelleTec.Tools.Processes;
using WelleTec.Tools.UI.Wizard;
using System.Runtime.InteropServices;

namespace TaskWizard
{
	/// <summary>
	/// Contains the basic intelligence for a wizard factory.
	/// </summary>
	[ComVisible(false)]
	public abstract class TaskWizardManager
	{
		// initialize any text constant based properties ONLY on the static constructor
		private static readonly Localizer loc = new Localizer();
		private static readonly string defaultTitleText = loc.Get("DefaultTitleText", "Wizard");
		private static readonly string defaultTitleErrorText = loc.Get("DefaultTitleErrorText", "Wizard Error");
		/// <summary>
		/// Format for the fatal-error box that Run shows; {0} receives the formatted exception
		/// text.
		/// </summary>
		private static readonly string defaultExceptionFormat = loc.Get("DefaultExceptionFormat", "{0}\n\nThis application cannot continue and must be closed.");
		private static readonly Icon defaultApplicationIcon = Properties.Resources.WizardIcon;
		/// <summary>
		/// Created in Run after the listener is added, so it is null before Run; ShowMessageBox,
		/// ShowCommonDialog and ShowDialog write to it without a null check.
		/// </summary>
		private EzTrace log;
		private readonly string[] commandLineArgs;
		/// <summary>
		/// The window currently running (wizard form or progress dialog), or null; the
		/// parameterless show helpers use it as the owner.
		/// </summary>
		private Form mainForm;
		/// <summary>
		/// Null until GetSettings runs; LoadSettings, CreateSettings and the tweak dialog's load
		/// and revert handlers replace the whole object.
		/// </summary>
		TaskWizardSettings settings;
		private bool tweakable;
		/// <summary>
		/// Created on every run, whether or not the tweak switch is given, so the debug button and
		/// the page-change refresh can use it.
		/// </summary>
		private TweakDlg tweakDlg;
		/// <summary>
		/// Checked in the constructor; the settings factory creates or loads an instance of exactly
		/// this type.
		/// </summary>
		private readonly Type settingsType;
		private readonly TaskSettingsXmlFactory settingsFactory = new TaskSettingsXmlFactory();
		/// <summary>
		/// True when no settings file was named on the command line, false when one was loaded.
		/// </summary>
		private bool ignoreMissingTaskSettings;
		/// <summary>
		/// Set only while RunInSandbox has workers, so a save from the tweak dialog during the run
		/// also captures each worker's task settings.
		/// </summary>
		private TaskWorker[] workers;
		private string exceptionTitleText;

		/// <summary>
		/// RunInSandbox calls these in order: OnInitialize after settings exist, then
		/// OnCreateWorkers, and OnCreateSequence only for an attended run.
		/// </summary>
		protected abstract void OnInitialize();
		protected abstract TaskWorker[] OnCreateWorkers();
		protected abstract WizardSequence OnCreateSequence(TaskWorker[] workers);

		/// <summary>
		/// Creates the manager with the required information.
		/// </summary>
		/// <param name="settingsType">A TaskWizardSettings subclass that contains additional custom configuration. Must not be null.</param>
		/// <param name="args">Command line arguments.</param>
		protected TaskWizardManager(Type settingsType, string[] args)
		{
            if (settingsType == null)
            {
                throw new ArgumentNullException("settingsType");
            }

            // Accepts the base type itself or any subclass; an unrelated type is rejected here
            // instead of failing later in the settings factory.
            if (settingsType != typeof(TaskWizardSettings) && !settingsType.IsSubclassOf(typeof(TaskWizardSettings)))
            {
                throw new ArgumentOutOfRangeException("settingsType", "Must be TaskWizardSettings or derived from it.");
            }
            this.settingsType = settingsType;

            this.commandLineArgs = args;
		}

		/// <summary>
		/// Runs the task wizard and returns an exit code.
		/// </summary>
		/// <exception cref="ObjectDisposedException">When the current object has been previously disposed.</exception>
		[ComVisible(false)]
		public int Run(string logFileName, string traceDisplayName, string traceDescription)
		{
			// Starts as Error, so any exception that escapes RunInSandbox leaves the exit code at
			// Error.
			int exitcode = (int)TaskWizardExitCode.Error;
			// The default error title applies until RunInSandbox has run OnInitialize, after which
			// the subclass's TitleErrorText is used.
			this.exceptionTitleText = TaskWizardManager.defaultTitleErrorText;
			try
			{
				using (EzTraceListener tracelistener = new EzLogFileListener(new LogFile(logFileName, true), EzTraceFormat.Category))
				{
					// Added to the global Trace.Listeners collection, so the EzTrace created next
					// writes into the log file.
					System.Diagnostics.Trace.Listeners.Add(tracelistener);
					this.log = new EzTrace("TaskWizard", "Task Wizard Messages");
					this.log.Level = TraceLevel.Verbose;
					// Initialised here so the finally block can log a value even when RunInSandbox
					// throws.
					TaskWizardRebootStatus rebootstatus = TaskWizardRebootStatus.NotRequired;
					try
					{
						this.log.Info("Logging started.");
						rebootstatus = RunInSandbox(logFileName);
						if (rebootstatus == TaskWizardRebootStatus.Requested)
						{
							// Schedules the restart 15 seconds out, with software and installation
							// as the shutdown reasons.
							WindowsShutdown.Shutdown(string.Format(loc.Get("InitiatedRestart", "{0} initiated a restart"), this.TitleText), new TimeSpan(0, 0, 15), false, true, WindowsShutdownMajorReason.Software, WindowsShutdownMinorReason.Installation, true);
						}
						// Required (the user chose to restart later) and Requested (a restart was
						// scheduled) both map to RequiresReboot.
						if (rebootstatus == TaskWizardRebootStatus.NotRequired)
						{
							exitcode = (int)TaskWizardExitCode.Success;
						}
						else
						{
							exitcode = (int)TaskWizardExitCode.RequiresReboot;
						}
					}
					catch (Exception ex)
					{
						exitcode = (int)TaskWizardExitCode.Error;
						// Logged here while the listener is still attached, then rethrown so the
						// outer catch can show the error box.
						this.Log.Error("Unexpected problem", ex);
						throw;
					}
					finally
					{
						this.log.Info(string.Format("Reboot status = {0}", rebootstatus));
						this.log.Info(string.Format("Exitcode = {0}", exitcode));
						this.log.Info("Logging ended.");
					}
				}
			}
			catch (Exception ex)
			{
				DebugOnlyMessageBox(ex);
				// SafeQuiet falls back to the command line when settings were never created, so a
				// failure in GetSettings still honours a quiet run.
				if (!this.SafeQuiet)
				{
					MessageBoxPlus.Show(string.Format(TaskWizardManager.defaultExceptionFormat, Strings.FormatException(ex)), this.exceptionTitleText, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// Settings is null if creating or loading the settings failed.
			if (Settings != null && Settings.ShowLogOnExit)
			{
				try
				{
					// Opens the log file with the shell's Open verb.
					ProcessUtils.StartProcessWithVerb(logFileName, "Open");
				}
				catch (Exception ex)
				{
					ShowMessageBox(string.Format("Unable to open log file: \n\n{0}\n\nDetails: {1}", logFileName, ex.Message), "Log Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			return exitcode;
		}

		private TaskWizardRebootStatus RunInSandbox(string logFileName)
		{
			TaskWizardRebootStatus reboot = TaskWizardRebootStatus.NotRequired;
			// Must run first: the tweak dialog created below binds to the settings object, and the
			// log file name is stored in it.
			GetSettings();
			settings.LogFilename = logFileName;

			OnInitialize();
			// Read after OnInitialize so that a subclass's override of TitleErrorText can depend
			// on what OnInitialize set up.
			this.exceptionTitleText = this.TitleErrorText;

			this.tweakable = CommandLine.Contains(commandLineArgs, "tweak", false);
			this.tweakDlg = CreateTweakDialog();

			if (tweakable)
			{
				this.tweakDlg.Text = "Tweak Settings";
				this.tweakDlg.ShowInTaskbar = true;
				// Modal, so the run waits until the user closes it; ShowInTaskbar is on only while
				// the dialog stands alone without a main window.
				ShowTweakDialog(true);
				this.tweakDlg.ShowInTaskbar = false;
			}

			try
			{
				this.workers = OnCreateWorkers();

				ValidateWorkers();

				// The reboot status below depends only on each non-null worker's IsRebootRequired
				// flag; one such worker is enough.
				OnDoWork(this.workers);

				// determine status after ran
				foreach (TaskWorker worker in workers)
				{
					if (worker != null && worker.IsRebootRequired)
					{
						reboot = TaskWizardRebootStatus.Required;
					}
				}
			}
			catch (TaskWizardRebootException)
			{
				// A TaskWizardRebootException thrown while creating or running the workers ends
				// them and marks a reboot as required; other exceptions propagate to Run.
				reboot = TaskWizardRebootStatus.Required;
			}
			finally
			{
				this.workers = null; // prevent save settings from accidently using
			}

			if (reboot == TaskWizardRebootStatus.Required)
			{
				// Only Required prompts the user; Requested means they chose to restart now, which
				// Run turns into a shutdown.
				if (DetermineRebootNowOrLater())
				{
					reboot = TaskWizardRebootStatus.Requested;
				}
			}

			return reboot;
		}

		/// <summary>
		/// Gets whether or not the user wishes to reboot now, otherwise later.
		/// </summary>
		protected virtual bool DetermineRebootNowOrLater()
		{
			string yesText = loc.Get("RebootNow", "&Restart");
			string noText = loc.Get("RebootLater", "&Later");
			string message = loc.Get("RebootMessage", "The necessary changes have only been partially applied. Windows must be restarted to complete the process.\n\nClick {0} to allow the wizard to restart Windows now or click {1} if you will manually restart Windows later.");
			// Ampersands mark button access keys and are stripped for the message text, so
			// '&Restart' appears as 'Restart'.
			message = string.Format(message, yesText.Replace("&", string.Empty), noText.Replace("&", string.Empty));
			// No parent form is passed, so the prompt has no owner; Yes corresponds to the first
			// button text.
			return ShowMessageBox(null, message, this.TitleText, MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, yesText, noText, "") == DialogResult.Yes;
		}

		/// <summary>
		/// Throws if no worker classes were created or of they are not valid.
		/// </summary>
		private void ValidateWorkers()
		{
			if (this.workers == null)
			{
				throw new Exception("OnCreateWorkers cannot return null.");
			}

			if (this.workers.Length == 0)
			{
				throw new Exception("OnCreateWorkers cannot return an empty array.");
			}

			// A mix of null and non-null entries passes; for example {null, w} gives cntValid 1,
			// and every run path skips the null.
			int cntValid = 0;

			foreach (TaskWorker worker in this.workers) // verify non-null
			{
				if (worker != null)
				{
					cntValid++;
				}
			}

			if (cntValid == 0)
			{
				throw new Exception("OnCreateWorkers must contain at least one non-null element.");
			}
		}

		/// <summary>
		/// Override to determine the specific type of worker and run attended, unattended or powershell.
		/// </summary>
		/// <returns>True if all tasks and workflow ran successfully, false if user cancelled.</returns>
		protected virtual bool OnDoWork(TaskWorker[] currentWorkers)
		{
			bool completed;
			// Attended unless Unattended is set; among unattended runs, Quiet selects the path
			// without UI, otherwise a progress dialog is used.
			if (!settings.Unattended)
			{
				WizardSequence sequence = OnCreateSequence(currentWorkers);
				completed = DoWorkAsWizard(sequence);
			}
			else
			{
				if (settings.Quiet)
				{
					completed = DoWorkQuiet(currentWorkers);
				}
				else
				{
					completed = DoWorkPassive(currentWorkers);
				}
			}
			return completed;
		}

		/// <summary>
		/// Returns true if the entire sequence has been completed.
		/// </summary>
		protected bool DoWorkAsWizard(WizardSequence sequence)
		{
			try
			{
				TaskWizardForm form = new TaskWizardForm(sequence);
				form.WizardControl.Title = this.TitleText;
				form.WizardControl.ShowDebugButtonInDebugMode = true;
				// The debug button opens the tweak dialog modally over the wizard.
				form.WizardControl.DebugButtonClicked += new EventHandler(form_DebugButtonClicked);
				form.WizardControl.PageChanged += new WizardPageChangingEventHandler(WizardControl_PageChanged);
				form.Icon = ApplicationIcon;

				// The subclass hook runs before the form becomes the main form and starts its
				// message loop.
				OnCreatedForm(form);

				// Setting MainForm also makes the form the tweak dialog's owner.
				MainForm = form;

				// Blocks in a message loop until the form closes.
				System.Windows.Forms.Application.Run(MainForm);

				// Completion is read from the sequence, not from the form's dialog result.
				return sequence.IsCompleted;
			}
			finally
			{
				// Cleared even on an exception, so later dialogs are not owned by a closed form.
				MainForm = null;
			}
		}

		void WizardControl_PageChanged(object sender, WizardPageChangedEventArgs e)
		{
			// A null old or new page is logged as 'none', as is a missing error.
			string oldpageName = e.OldPage == null ? "none" : e.OldPage.Control.Name;
			string newpageName = e.NewPage == null ? "none" : e.NewPage.Control.Name;
			string exceptionText = e.Error == null ? "none" : e.Error.Message;
			this.Log.Info(string.Format("Page changed from '{0}' to '{1}' driven by result '{2}' and exception '{3}'", oldpageName, newpageName, e.Result, exceptionText));
			if (this.tweakDlg != null)
			{
				// Refreshes the tweak dialog so that it shows values a page may have changed.
				this.tweakDlg.RefreshObjects();
			}
		}

		void form_DebugButtonClicked(object sender, EventArgs e)
		{
			this.ShowTweakDialog(true);
		}

		/// <summary>
		/// Override for any custom post-events.
		/// </summary>
		protected virtual void OnCreatedForm(TaskWizardForm form)
		{
		}

		protected bool DoWorkPassive(params TaskWorker[] currentWorkers)
		{
			bool success = true;

			BackgroundWorkerProgressDialog progressdlg = new BackgroundWorkerProgressDialog();
			progressdlg.Icon = ApplicationIcon;
			progressdlg.ShowIcon = true;
			progressdlg.ShowInTaskbar = true;
			progressdlg.TopLevel = true;
			progressdlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			progressdlg.StartPosition = FormStartPosition.CenterScreen;
			progressdlg.Width = 400;
			progressdlg.Height = 114;
			try
			{
				// While this dialog runs it owns message boxes, including the error box shown
				// below.
				this.MainForm = progressdlg;

				foreach (TaskWorker worker in currentWorkers)
				{
					if (worker != null)
					{
						// set up title and description
						progressdlg.Text = string.Format("{0}: {1}", this.TitleText, worker.WorkDescription);

						// do work
						progressdlg.Run(null, worker);

						// detect fatal errors
						if (progressdlg.Error != null)
						{
							ShowMessageBox(progressdlg.Error.Message, this.TitleErrorText, MessageBoxButtons.OK, MessageBoxIcon.Error);
							success = false;
							// A fatal error or a cancel stops the remaining workers.
							break;
						}

						// detect user cancelled
						if (progressdlg.Cancelled)
						{
							success = false;
							break;
						}
					}
				}
			}
			finally
			{
				// Closed even when a worker throws, and MainForm is reset so no later dialog uses
				// it as owner.
				progressdlg.Close();
				this.MainForm = null;
			}

			return success;
		}

		/// <summary>
		/// The first worker error is rethrown wrapped, keeping the original as the inner exception,
		/// so later workers do not run and Run reports the failure; it never returns false.
		/// </summary>
		protected static bool DoWorkQuiet(params TaskWorker[] currentWorkers)
		{

			foreach (TaskWorker worker in currentWorkers)
			{
				if (worker != null)
				{
					TaskWorker.RunSilently(worker);
					if (worker.Error != null)
					{
						throw new Exception(worker.Error.Message, worker.Error);
					}
				}
			}

			return true;
		}

		private void GetSettings()
		{
			// The settings option names a file; when it is empty or absent, default settings are
			// created instead.
			string filename = CommandLine.GetOptionValue(commandLineArgs, "settings", "");
			if (!string.IsNullOrEmpty(filename))
			{
				if (!File.Exists(filename))
				{
					// Fails early with a clear message instead of a less specific failure inside
					// the settings factory.
					throw new Exception(string.Format("Specified settings file '{0}' does not exist.", filename));
				}

                // Exposed through IgnoreMissingTaskSettings.
                this.ignoreMissingTaskSettings = false;
				LoadSettings(filename);
			}
			else
			{
                this.ignoreMissingTaskSettings = true;
				CreateSettings();
			}

			// overlay settings with command line arguments
			settings.Parse(commandLineArgs);
		}

		[DebuggerHidden]
		[ComVisible(false)]
		public Form MainForm
		{
			[DebuggerStepThrough]
			get { return this.mainForm; }
			[ComVisible(false)]
			set
			{
				// Keeps the tweak dialog owned by whichever window is current, including null when
				// that window goes away.
				if (this.tweakDlg != null)
				{
					this.tweakDlg.Owner = value;
				}
				this.mainForm = value;
			}
		}

		[DebuggerHidden]
		[ComVisible(false)]
		public IntPtr MainFormHandle
		{
			[DebuggerStepThrough]
			get
			{
				if (this.mainForm == null)
				{
					return IntPtr.Zero;
				}

				return TaskWizardManager.GetControlHandle(this.mainForm);
			}
		}

		/// <summary>
		/// Thread safe method of retrieving the handle of a control.
		/// </summary>
		[DebuggerHidden]
		[DebuggerStepThrough]
		[ComVisible(false)]
		public static IntPtr GetControlHandle(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			IntPtr handle;
			// The handle is read on the control's own thread; Invoke re-enters this method there.
			if (control.InvokeRequired)
			{
				handle = (IntPtr)control.Invoke(new GetControlHandleDelegate(TaskWizardManager.GetControlHandle), control);
			}
			else
			{
				handle = control.Handle;
			}

			return handle;
		}

		private delegate IntPtr GetControlHandleDelegate(Control control);

		/// <summary>
		/// Shows a MessageBox form.
		/// </summary>
		/// <param name="message">Message text.</param>
		/// <param name="title">Title of the MessageBox dialog.</param>
		/// <param name="buttons">MessageBoxButtons enumeration holding indiviual buttons.</param>
		/// <param name="icon">MessageBoxIcon enumeration image.</param>
		/// <returns>DialogResult enum indicating what button the user clicked.</returns>
		[ComVisible(false)]
		public DialogResult ShowMessageBox(Form parentForm, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Passes Button1 as the default button and null for the three button texts.
			return this.ShowMessageBox(parentForm, message, title, buttons, icon, MessageBoxDefaultButton.Button1, null, null, null);
		}

		/// <summary>
		/// Shows a MessageBox form.
		/// </summary>
		/// <param name="message">Message text.</param>
		/// <param name="title">Title of the MessageBox dialog.</param>
		/// <param name="buttons">MessageBoxButtons enumeration holding indiviual buttons.</param>
		/// <param name="icon">MessageBoxIcon enumeration image.</param>
		/// <returns>DialogResult enum indicating what button the user clicked.</returns>
		[ComVisible(false)]
		public DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return this.ShowMessageBox(message, title, buttons, icon, MessageBoxDefaultButton.Button1, null, null, null);
		}

		/// <summary>
		/// Shows a MessageBox form.
		/// </summary>
		/// <param name="message">Message text.</param>
		/// <param name="title">Title of the MessageBox dialog.</param>
		/// <param name="buttons">MessageBoxButtons enumeration holding indiviual buttons.</param>
		/// <param name="icon">MessageBoxIcon enumeration image.</param>
		/// <param name="defaultbutton">MessageBoxDefaultButton enumeration holding individual buttons.</param>
		/// <param name="button1">First button text.</param>
		/// <param name="button2">Second button text.</param>
		/// <param name="button3">Third button text.</param>
		/// <returns>DialogResult enum indicating what button the user clicked.</returns>
		[ComVisible(false)]
		public DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton, string button1, string button2, string button3)
		{
			// Uses the current main form as owner, which is null when no window is running.
			return this.ShowMessageBox(this.mainForm, message, title, buttons, icon, defaultbutton, button1, button2, button3);
		}

		/// <summary>
		/// Shows a MessageBox form.
		/// </summary>
		/// <param name="parentForm">The parent form that the dialog will be centered on.</param>
		/// <param name="message">Message text.</param>
		/// <param name="title">Title of the MessageBox dialog.</param>
		/// <param name="buttons">MessageBoxButtons enumeration holding indiviual buttons.</param>
		/// <param name="icon">MessageBoxIcon enumeration image.</param>
		/// <param name="defaultbutton">MessageBoxDefaultButton enumeration holding individual buttons.</param>
		/// <param name="button1">First button text.</param>
		/// <param name="button2">Second button text.</param>
		/// <param name="button3">Third button text.</param>
		/// <returns>DialogResult enum indicating what button the user clicked.</returns>
		[ComVisible(false)]
		public DialogResult ShowMessageBox(Form parentForm, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton, string button1, string button2, string button3)
		{
			DialogResult result;

			// Marshals onto the parent's UI thread; the delegate re-enters this same overload
			// there.
			if (parentForm != null && parentForm.InvokeRequired)
			{
				result = (DialogResult)parentForm.Invoke(new MessageBoxDelegate(ShowMessageBox), parentForm, message, title, buttons, icon, defaultbutton, button1, button2, button3);
			}
			else
			{
				MessageBoxPlus mbp = new MessageBoxPlus();

				mbp.Owner = parentForm;
				mbp.Message = message;
				mbp.Caption = title;
				mbp.Buttons = buttons;
				mbp.Icon = icon;
				mbp.DefaultButton = defaultbutton;
				mbp.Button1Text = button1;
				mbp.Button2Text = button2;
				mbp.Button3Text = button3;
				mbp.MinimumSize = new Size(150, 50);

				result = mbp.Show();

				// Each box shown on this path is logged with its result.
				this.log.Info(string.Format("MessageBox: Title='{0}' Message='{1}' Result={2}.", title, message, result));
			}
			return result;
		}

		[ComVisible(false)]
		public delegate DialogResult MessageBoxDelegate(Form parentForm, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton, string button1, string button2, string button3);

		/// <summary>
		/// Shows the full description of the exception thrown but only in debug mode.
		/// </summary>
		[ComVisible(false)]
		public void DebugOnlyMessageBox(Exception e)
		{
			// Both properties fall back to the command line when settings are null, so this works
			// even if the settings failed to load.
			if (SafeDebug && !SafeQuiet)
			{
				string details = EzTrace.FormatException(e, true);
				MessageBoxPlus.ShowDetails("This dialog only appears in debug builds.", details, true, "Debug Details");
			}
		}

		[ComVisible(false)]
		public DialogResult ShowCommonDialog(CommonDialog dialog)
		{
			return this.ShowCommonDialog(this.mainForm, dialog);
		}

		[ComVisible(false)]
		public DialogResult ShowCommonDialog(Form parentForm, CommonDialog dialog)
		{
			DialogResult result;

			if (parentForm != null && parentForm.InvokeRequired)
			{
				// Same marshalling as ShowMessageBox: the call re-enters this overload on the
				// parent's thread.
				result = (DialogResult)parentForm.Invoke(new ShowCommonDialogDelegate(this.ShowCommonDialog), parentForm, dialog);
			}
			else
			{
				result = dialog.ShowDialog(parentForm);

				// File dialogs also log their title and the chosen file name.
				if (dialog is FileDialog)
				{
					this.log.Info(string.Format("{0}: Title='{1}' FileName='{2}' Result={3}.", dialog.GetType().Name, ((FileDialog)dialog).Title, ((FileDialog)dialog).FileName, result));
				}
				else
				{
					this.log.Info(string.Format("{0}: Result={1}.", dialog.GetType().Name, result));
				}
			}
			return result;
		}

		[ComVisible(false)]
		public delegate DialogResult ShowCommonDialogDelegate(Form parentForm, CommonDialog dialog);

		[ComVisible(false)]
		public DialogResult ShowDialog(Form dialog)
		{
			return this.ShowDialog(this.mainForm, dialog);
		}

		[ComVisible(false)]
		public DialogResult ShowDialog(Form parentForm, Form dialog)
		{
			DialogResult result;

			if (parentForm != null && parentForm.InvokeRequired)
			{
				result = (DialogResult)parentForm.Invoke(new ShowDialogDelegate(this.ShowDialog), parentForm, dialog);
			}
			else
			{
				result = dialog.ShowDialog(parentForm);

				// Logged under the MessageBox label with the dialog's caption text.
				this.log.Info(string.Format("MessageBox: Title='{0}' Result={1}.", dialog.Text, result));
			}
			return result;
		}

		[ComVisible(false)]
		public delegate DialogResult ShowDialogDelegate(Form parentForm, Form dialog);

		[ComVisible(false)]
		public EzTrace Log
		{
			[DebuggerStepThrough]
			get { return this.log; }
		}

		[ComVisible(false)]
		public TaskWizardSettings Settings
		{
			[DebuggerStepThrough]
			get { return this.settings; }
		}

		[ComVisible(false)]
		public string[] CommandLineArgs
		{
			[DebuggerStepThrough]
			get { return this.commandLineArgs; }
		}

		#region TweakDialog

		private TweakDlg CreateTweakDialog()
		{
			// Stored in the field as well as returned, so OnCreateTweakDialog overrides can also
			// reach it through the field.
			this.tweakDlg = new TweakDlg();
			OnCreateTweakDialog(this.tweakDlg);
			return this.tweakDlg;
		}

		protected virtual void OnCreateTweakDialog(TweakDlg dlg)
		{
			// Binds the current settings object; the load and revert handlers replace
			// this.settings and pass the new object back through tweakee.
			TweakCtrl ctrl = dlg.AddObject(settings, "Settings");
			ctrl.OnRevertObject += new TweakCtrl.EventHandler(ctrl_OnRevertObject);
			ctrl.OnLoadObject += new TweakCtrl.FileEventHandler(ctrl_OnLoadObject);
			ctrl.OnSaveObject += new TweakCtrl.FileEventHandler(ctrl_OnSaveObject);
		}

		private void ctrl_OnSaveObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			this.SaveSettings(strFileName);
		}

		private void ctrl_OnLoadObject(TweakCtrl tweaker, ref object tweakee, string strFileName)
		{
			this.LoadSettings(strFileName);
			// Assigning through the ref parameter makes the control switch to the newly loaded
			// object.
			tweakee = this.settings;
		}

		private void ctrl_OnRevertObject(TweakCtrl tweaker, ref object tweakee)
		{
			this.CreateSettings();
			tweakee = this.settings;
		}

		protected void ShowTweakDialog(bool modal)
		{
			// A dialog that is already visible is not shown again, so opening it twice does
			// nothing.
			if (!this.tweakDlg.Visible)
			{
				TaskWizardManager.SafeShow(this.tweakDlg, modal, this.MainForm);
			}
		}

		private static void SafeShow(Form form, bool modal, Form parent)
		{
			// The show call re-enters this method on the form's own thread.
			if (form.InvokeRequired)
			{
				form.Invoke(new SafeShowDelegate(TaskWizardManager.SafeShow), form, modal, parent);
				return;
			}

			if (modal)
			{
				// The parent may be null, in which case the dialog has no owner.
				form.ShowDialog(parent);
			}
			else
			{
				form.Show(parent);
			}
		}

		private delegate void SafeShowDelegate(Form form, bool modal, Form parent);

		#endregion

		[ComVisible(false)]
		public void SaveSettings(string file)
		{
			// The URI is shared by save and load, so each sets it before use.
			this.settingsFactory.URI = file;
			// Workers push their task settings into settings.TaskSettings before the file is
			// written.
			OnSavingSettings();
			try
			{
				this.settingsFactory.Save(settings);
			}
			catch (Exception ex)
			{
				// Wrapped with a prefix and the original as the inner exception.
				throw new Exception(string.Format("Unable to save settings: {0}", ex.Message), ex);
			}
		}

		/// <summary>
		/// Any preparation necessary to save settings.
		/// </summary>
		protected virtual void OnSavingSettings()
		{
			// Null outside the worker phase of RunInSandbox, so nothing is gathered then.
			if (this.workers != null)
			{
				foreach (TaskWorker worker in this.workers)
				{
					if (worker != null)
					{
						worker.Tasks.SaveSettings(this.settings.TaskSettings);
					}
				}
			}
		}

		private void LoadSettings(string file)
		{
			this.settingsFactory.URI = file;
			try
			{
				// OnInitSettings runs for both loaded and created settings, OnLoadedSettings only
				// after a load; exceptions from either hook are wrapped as load failures too.
				this.settings = (TaskWizardSettings)this.settingsFactory.Load(this.settingsType);
				OnInitSettings();
				OnLoadedSettings();
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Unable to load settings: {0}", ex.Message), ex);
			}
		}

		/// <summary>
		/// Any post-load initialization of settings.
		/// </summary>
		protected virtual void OnLoadedSettings()
		{
		}

		/// <summary>
		/// Any post-default constructor initialization of settings;
		/// </summary>
		protected virtual void OnInitSettings()
		{
		}

		private void CreateSettings()
		{
			try
			{
				// Creates an instance of settingsType through the factory.
				this.settings = (TaskWizardSettings)this.settingsFactory.Create(this.settingsType);
				OnInitSettings();
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Unable to create settings: {0}", ex.Message), ex);
			}
		}

		[ComVisible(false)]
		public bool IgnoreMissingTaskSettings
		{
			[DebuggerStepThrough]
			get { return this.ignoreMissingTaskSettings; }
		}


		/// <summary>
		/// Usable before settings exist: it then parses the command line instead of reading the
		/// settings object.
		/// </summary>
		protected bool SafeDebug
		{
			[DebuggerStepThrough]
			get
			{
				if (this.settings == null)
				{
					return TaskWizardSettings.ParseDebug(this.commandLineArgs, false);
				}
				else
				{
					return this.settings.Debug;
				}
			}
		}

		protected bool SafeUnattended
		{
			[DebuggerStepThrough]
			get
			{
				if (this.settings == null)
				{
					return TaskWizardSettings.ParseUnattended(this.commandLineArgs, false);
				}
				else
				{
					return this.settings.Unattended;
				}
			}
		}

		protected bool SafeQuiet
		{
			[DebuggerStepThrough]
			get
			{
				if (this.settings == null)
				{
					return TaskWizardSettings.ParseUnattended(this.commandLineArgs, false);
				}
				else
				{
					return this.settings.Quiet;
				}
			}
		}

		/// <summary>
		/// Used for the wizard title, the progress dialog titles, the reboot prompt and the restart
		/// reason; subclasses may override it.
		/// </summary>
		[ComVisible(false)]
		public virtual string TitleText
		{
			[DebuggerStepThrough]
			get { return TaskWizardManager.defaultTitleText; }
		}

		[ComVisible(false)]
		public virtual string TitleErrorText
		{
			[DebuggerStepThrough]
			get { return TaskWizardManager.defaultTitleErrorText; }
		}

		/// <summary>
		/// Taken from the embedded resources; the wizard form and the progress dialog both use it.
		/// </summary>
		[ComVisible(false)]
		public virtual Icon ApplicationIcon
		{
			[DebuggerStepThrough]
			get { return TaskWizardManager.defaultApplicationIcon; }
		}
	}
}
