/*
 * Provides a window for controlling one Windows service and watching its trace output. The buttons
 * and the Service menu send start, stop, pause, resume and custom commands through a Manager, and
 * a timer drains the manager's trace listener into an EzTraceViewer. SetManager must run before
 * the form loads, because OnLoad reads the registry key that SetManager builds and UpdateControls
 * reads the manager. The first paint sets up processes and starts the service unless the command
 * line contains nostart. Closing stops the service and waits for that command before saving the
 * view settings to the registry. The commandLatest field allows only one command in flight and
 * drives which controls are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Input;
using WelleTec.Tools.Properties;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;
using Resource = WelleTec.Tools.Properties.Resource;

//This should look nearly identical to Microsoft's Service Control Manager.
//It lets you start, stop, and query the state of services.
namespace WelleTec.Tools.Service
{
    public class ServiceDiag : AppForm
    {
        #region Constructors

        /// <summary>
        /// Builds only the designer controls; the form cannot be loaded or painted usefully until
        /// SetManager has supplied the manager.
        /// </summary>
        public ServiceDiag()
        {
            InitializeComponent();
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must be called before the form is shown, since OnLoad, OnPaint and UpdateControls all
        /// read the manager and the registry key set here.
        /// </summary>
        public void SetManager(Manager newManager)
        {
            //Remember the manager, which controls the service we're diagnosing
            manager = newManager;

            //Setup the diag interface
            Text = manager.DiagnosticsTitle;
            Icon = manager.ServiceIcon;
            // The separator after the copy button is shown only when the manager contributes extra
            // tool strip items, so an empty array leaves no trailing divider.
            var diagTools = manager.GetDiagTools();
            if (diagTools.Length > 0)
            {
                toolStripSeparator1.Visible = true;
                toolStrip.Items.AddRange(diagTools);
            }
            else
            {
                toolStripSeparator1.Visible = false;
            }
            // This runs before strDiagRegKey is assigned, which is harmless because UpdateControls
            // reads only the manager and the in-memory flags, not the registry.
            UpdateControls();

            // Every saved setting for this form lives under a Diagnostics subkey of the service's
            // own key, so each service keeps its own layout.
            strDiagRegKey = manager.ServiceRegKey + @"\Diagnostics";

            // The tooltip mentions pausing only when the service supports pause and continue,
            // matching what buttonStartPause_Click will actually do.
            tooltipForm.SetToolTip(buttonStartPause, (manager.CanPauseAndContinue ? "Click to start or pause service." : "Click to start service."));
        }

        #endregion

        #region Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //Restore settings from Registry
            if (!DesignMode)
            {
                // Scroll Lock already on at startup means ProcessTraceLines will not drain the
                // listener, so the user is warned that the viewer will stay empty.
                if (IsScrollKeyOn())
                {
                    MessageBoxPlus.SupressModes mbpOption = MessageBoxPlus.SupressModes.DefaultNotSupressed | MessageBoxPlus.SupressModes.RememberUserChoice;
                    // Holding Shift while the form opens overrides a remembered "don't show again"
                    // choice, so a suppressed warning can be brought back.
                    if (KeyState.IsAsyncKeyDown(KeyState.VirtualKey.SHIFT))
                    {
                        mbpOption = mbpOption | MessageBoxPlus.SupressModes.OverrideSavedChoice;
                    }
                    MessageBoxPlus.Show(this, "The scroll lock key is on so the trace output will be initially suspended.\n\nHit the scroll lock key or push the scroll release button to release trace output.\n", "Scroll Lock Engaged", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, ref mbpOption);
                }

                // Resetting this flag makes the next OnPaint run the one-time process setup and
                // service start.
                bPainted = false;
                buttonStartPause.Focus();


                bShowTimes = RegistryUtil.GetValue(strDiagRegKey, "ShowTimes", true);
                bShowCategories = RegistryUtil.GetValue(strDiagRegKey, "ShowCategories", false);
                bShowThreadNames = RegistryUtil.GetValue(strDiagRegKey, "ShowThreadNames", true);
                bShowThreadIDs = RegistryUtil.GetValue(strDiagRegKey, "ShowThreadIDs", true);

                windowMode = RegistryUtil.GetValue(strDiagRegKey, "WindowMode", WindowModes.Single);

                // A stored -1 marks "never saved" and leaves the designer's column width in place;
                // any other value is applied as is.
                int nWidth = RegistryUtil.GetValue(strDiagRegKey, "WidthTimes", -1);
                if (nWidth != -1)
                {
                    viewer.WidthTimestamps = nWidth;
                }

                nWidth = RegistryUtil.GetValue(strDiagRegKey, "WidthCategories", -1);
                if (nWidth != -1)
                {
                    viewer.WidthCategories = nWidth;
                }

                nWidth = RegistryUtil.GetValue(strDiagRegKey, "WidthThreadNames", -1);
                if (nWidth != -1)
                {
                    viewer.WidthThreadNames = nWidth;
                }

                nWidth = RegistryUtil.GetValue(strDiagRegKey, "WidthThreadIDs", -1);
                if (nWidth != -1)
                {
                    viewer.WidthThreadIds = nWidth;
                }

                FormWindowState windowState = RegistryUtil.GetValue(strDiagRegKey, "FormWindowState", WindowState);
                //corruption may cause minimized state on startup, I don't think that is what the user wants or knows they will want, so i'm just going to bump that to normal
                if (windowState == FormWindowState.Minimized)
                    windowState = FormWindowState.Normal;
                WindowState = windowState;

                // Each fallback is the form's current value, so a missing registry entry keeps the
                // designer default.
                int nWidthForm = RegistryUtil.GetValue(strDiagRegKey, "FormWidth", Width);
                int nHeightForm = RegistryUtil.GetValue(strDiagRegKey, "FormHeight", Height);
                int nTopForm = RegistryUtil.GetValue(strDiagRegKey, "FormTop", Top);
                int nLeftForm = RegistryUtil.GetValue(strDiagRegKey, "FormLeft", Left);
                // Size and position are clamped before use; for example a saved width of 400
                // becomes the minimum 520, and a saved top of -30 becomes 0.
                if (nWidthForm < MinimumSize.Width) nWidthForm = MinimumSize.Width;
                if (nHeightForm < MinimumSize.Height) nHeightForm = MinimumSize.Height;
                if (nTopForm < 0) nTopForm = 0; //keep the title bar from vanishing off the top of the screen
                if (nLeftForm < 0) nLeftForm = 0; //keep it from moving off the edge of the screen
                Location = new Point(nLeftForm, nTopForm);
                Size = new Size(nWidthForm, nHeightForm);

                //Configure the user's chosen window(s)
                SetupTraceWindows(windowMode);

                KeyPreview = true;//so the tool can observe key taps particularly for the scroll lcok key

                // Subscribing here, after the manager is known, lets state changes from the
                // manager refresh the buttons and menus through UpdateControls.
                manager.StateChanged += Manager_OnStateChanged;
                UpdateControls();
            }
        }

        /// <summary>
        /// Scroll Lock taps reach this handler because OnLoad turns on KeyPreview, so the lock
        /// button image follows the key even when the viewer has focus.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            //act on scroll lock state change
            if (e.KeyCode == Keys.Scroll)
            {
                ObserveScrollLock();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Stops the service, waits for that command to finish, and only then saves the settings,
        /// so the registry holds the layout as it was at close.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Although it is generally bad form for an Application exit to leave the service down,
            //  it seems to lead to confusion for it to be able to be up without an app reporting its Trace messages
            if (manager != null)
            {
                // Assigning the stop command to commandLatest is what the wait loop below polls;
                // the loop relies on commandLatest being set here.
                this.commandLatest = manager.DoCommand(ManagerCommand.Stop, true);
            }

            // The timer is stopped first so that no trace lines are pulled into the viewer while
            // the form is closing.
            timerUpdate.Stop();

            // permit the service time to stop, but only for so long before continuing anyways
            var waitbox = new ProgressBox(new TimeSpan(0, 0, 1), new TimeSpan(0, 0, 0, 0, 500), ProgressBox.TimeMode.HalfLife);
            waitbox.Details = "Waiting for service to stop...";
            waitbox.Show(this);
            Application.DoEvents();

            // Polls every 200 ms and pumps messages so the progress box repaints and advances; the
            // loop ends only when the stop command reports finished.
            while (!this.commandLatest.IsFinished)
            {
                waitbox.TimerTick();
                System.Threading.Thread.Sleep(200);
                Application.DoEvents();
            }
            
            //Save settings to data store
            RegistryUtil.SetValue(strDiagRegKey, "ShowTimes", bShowTimes);
            RegistryUtil.SetValue(strDiagRegKey, "ShowCategories", bShowCategories);
            RegistryUtil.SetValue(strDiagRegKey, "ShowThreadNames", bShowThreadNames);
            RegistryUtil.SetValue(strDiagRegKey, "ShowThreadIDs", bShowThreadIDs);

            RegistryUtil.SetValue(strDiagRegKey, "WindowMode", windowMode);

            RegistryUtil.SetValue(strDiagRegKey, "FormWindowState", WindowState);
            RegistryUtil.SetValue(strDiagRegKey, "FormWidth", Width);
            RegistryUtil.SetValue(strDiagRegKey, "FormHeight", Height);
            RegistryUtil.SetValue(strDiagRegKey, "FormTop", Top);
            RegistryUtil.SetValue(strDiagRegKey, "FormLeft", Left);

            RegistryUtil.SetValue(strDiagRegKey, "WidthTimes", viewer.WidthTimestamps);
            RegistryUtil.SetValue(strDiagRegKey, "WidthCategories", viewer.WidthCategories);
            RegistryUtil.SetValue(strDiagRegKey, "WidthThreadNames", viewer.WidthThreadNames);
            RegistryUtil.SetValue(strDiagRegKey, "WidthThreadIDs", viewer.WidthThreadIds);

            base.OnClosed(e);
        }

        /// <summary>
        /// Process setup and the automatic start wait for the first paint, so the window is visible
        /// before the service begins; bPainted keeps it to once per load.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!bPainted && manager != null)
            {
                bPainted = true;
                manager.SetupProcesses();
                
                // Passing nostart on the service's command line opens the window without starting
                // the service, leaving the Start button enabled.
                if (!CommandLine.Contains(manager.State.CommandLine, "nostart", true, -1, false))
                {
                    commandLatest = manager.DoCommand(ManagerCommand.Start, true);
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// Disposes the designer's component container, which owns the timer, image list and main
        /// menu created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Turns the enabled flag into an offset into the image list: enabled adds 0 and disabled
        /// adds 5, which selects the greyed copy of the same icon.
        /// </summary>
        private static int EnabledIndexAdjust(bool bEnabled)
        {
            if (bEnabled == false)
            {
                return (int)ImageIndex.Disabled;
            }
            else
            {
                return (int)ImageIndex.Enabled;
            }
        }

        /// <summary>
        /// Only refreshes the controls; the trace pause itself comes from ProcessTraceLines
        /// checking the key state on every timer tick.
        /// </summary>
        private void ObserveScrollLock()
        {
            UpdateControls();
        }

        /// <summary>
        /// Recomputes every control from the manager state, the latest command and the view flags,
        /// so any handler that changes one of these simply calls it.
        /// </summary>
        private void UpdateControls()
        {
            // When called from a thread other than the form's, the call is re-sent through Invoke,
            // because the controls may only be touched on their own thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.UpdateControls));
                return;
            }

            // No command issued yet (null) counts as finished, so every state-appropriate command
            // is available at first.
            bool bCommandFinished = (commandLatest == null || commandLatest.IsFinished);
            bool bScrollKeyOn = IsScrollKeyOn();

            //Enable/Disable (allow) interface manipulations
            menuitemStart.Enabled = bCommandFinished && (manager.State.ServiceState == ServiceControllerStatus.Stopped);
            menuitemStop.Enabled = bCommandFinished && (manager.State.ServiceState != ServiceControllerStatus.Stopped) && (manager.State.ServiceState != ServiceControllerStatus.StopPending);
            menuitemPause.Enabled = bCommandFinished && (manager.State.ServiceState == ServiceControllerStatus.Running) && (manager.CanPauseAndContinue);
            menuitemResume.Enabled = bCommandFinished && (manager.State.ServiceState == ServiceControllerStatus.Paused);
            menuitemCustom.Enabled = bCommandFinished && (manager.State.ServiceState == ServiceControllerStatus.Running);

            //let the user start, pause, and resume, forget it if they're already going to override manually
            buttonStartPause.Enabled = menuitemStart.Enabled || menuitemPause.Enabled || menuitemResume.Enabled;
            // Shows Pause when pausing is possible and Play otherwise, then adds the disabled
            // offset; for example Pause while disabled is 1 + 5 = 6.
            buttonStartPause.ImageIndex = (menuitemPause.Enabled ? (int)ImageIndex.Pause : (int)ImageIndex.Play) + EnabledIndexAdjust(buttonStartPause.Enabled);

            buttonStop.Enabled = menuitemStop.Enabled;
            buttonStop.ImageIndex = (int)ImageIndex.Stop + EnabledIndexAdjust(buttonStop.Enabled); ;

            // The icon shows Unlock (4) while Scroll Lock is on and Lock (3) while it is off; a
            // disabled button would use 9 or 8.
            buttonScrollLock.ImageIndex = ((bScrollKeyOn ? (int)ImageIndex.Unlock : (int)ImageIndex.Lock) + EnabledIndexAdjust(buttonScrollLock.Enabled));

            pnlState.Text = manager.StateDescription;
            // The warning icon appears only while the latest command reports overdue and clears
            // once a later refresh finds it is not.
            pnlState.Icon = (commandLatest != null && commandLatest.IsOverdue ? Resource.Warning : null);

            //View > Window Mode
            menuitemShowTimes.Checked = bShowTimes;
            menuitemShowCategory.Checked = bShowCategories;
            menuitemShowThreadNames.Checked = bShowThreadNames;
            menuitemShowThreadIDs.Checked = bShowThreadIDs;

            //windows
            menuitemWindowCommon.Checked = (windowMode == WindowModes.Single);
            menuitemWindowPerCategory.Checked = (windowMode == WindowModes.ByCategory);
            menuitemWindowPerName.Checked = (windowMode == WindowModes.ByThreadName);
            menuitemWindowPerID.Checked = (windowMode == WindowModes.ByThreadID);

            menuitemSaveLog.Enabled = (viewer != null);
            menuitemClearAll.Enabled = (viewer != null);
            menuitemCopy.Enabled = (viewer != null);
            menuitemFind.Enabled = (viewer != null);

            // Pushing the flags to the viewer here is how the Show menu toggles reach the display.
            viewer.ShowTimestamps = bShowTimes;
            viewer.ShowCategories = bShowCategories;
            viewer.ShowThreadNames = bShowThreadNames;
            viewer.ShowThreadIds = bShowThreadIDs;
        }

        /// <summary>
        /// Requests made while the previous command is still running are dropped silently rather
        /// than queued.
        /// </summary>
        private void ServiceCommand(ManagerCommand command)
        {
            //Tell the Service Control Manager to do our bidding
            if (commandLatest == null || commandLatest.IsFinished)
            {
                commandLatest = manager.DoCommand(command, true);
                UpdateControls();
            }
        }

        /// <summary>
        /// The dialog is offered only when no command is in flight; cancelling it sends nothing and
        /// leaves commandLatest unchanged.
        /// </summary>
        private void ServiceCommandCustom()
        {
            //Tell the Service Control Manager to do our bidding
            if (commandLatest == null || commandLatest.IsFinished)
            {
                var dlg = new DlgCustomCommand();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    commandLatest = manager.DoCommand(dlg.Command, true);
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Only records the chosen mode; it is written to the registry on close and drives the
        /// radio checks in UpdateControls.
        /// </summary>
        private void SetupTraceWindows(WindowModes mode)
        {

            ///Remember our mode
            windowMode = mode;
        }

        /// <summary>
        /// While Scroll Lock is on the listener is not drained; tsMax is the time budget for this
        /// pass, the timer interval of 200 ms.
        /// </summary>
        private void ProcessTraceLines(TimeSpan tsMax)
        {
            //Since our listener queue is only for our control, this should be safe
            if (!IsScrollKeyOn())
            {
                // Lines are pulled only when the manager's listener is an EzQueueListener; any
                // other listener type leaves the viewer unchanged.
                if (manager.TraceListener is EzQueueListener)
                {
                    viewer.AddLines((EzQueueListener)manager.TraceListener, tsMax);
                }
            }
        }

        private static bool IsScrollKeyOn()
        {
            return KeyState.IsKeyToggled(KeyState.VirtualKey.SCROLL);
        }

        /// <summary>
        /// Builds a read-only, non-wrapping text box in an 8 point monospace font with the caret at
        /// the end; SaveAllTraces uses a hidden one to build the saved file.
        /// </summary>
        private static RichTextBoxPlus CreateTextBox(bool bInitiallyVisible)
        {
            RichTextBoxPlus tbRet = new RichTextBoxPlus();
            tbRet.Dock = DockStyle.Fill;
            tbRet.FirstVisibleLine = 0;
            tbRet.HideSelection = false;
            tbRet.Location = new Point(0, 0);
            tbRet.ReadOnly = true;
            tbRet.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
            tbRet.Size = new Size(200, 200);
            tbRet.TabIndex = 0;
            tbRet.Text = "";
            tbRet.WordWrap = false;
            tbRet.Font = new Font(FontFamily.GenericMonospace, DEFAULTFONTSIZE, FontStyle.Regular);
            tbRet.Select(tbRet.Text.Length, 0);
            tbRet.Visible = bInitiallyVisible;

            return tbRet;
        }

        /// <summary>
        /// Combines the four Show flags into one EzTraceFormat value; with only timestamps and
        /// thread IDs on, the result is Timestamp | ThreadID.
        /// </summary>
        private EzTraceFormat GetTraceFormat()
        {
            EzTraceFormat tcfFormat = EzTraceFormat.None;
            if (bShowTimes)
            {
                tcfFormat |= EzTraceFormat.Timestamp;
            }

            if (bShowCategories)
            {
                tcfFormat |= EzTraceFormat.Category;
            }

            if (bShowThreadNames)
            {
                tcfFormat |= EzTraceFormat.ThreadName;
            }

            if (bShowThreadIDs)
            {
                tcfFormat |= EzTraceFormat.ThreadID;
            }

            return tcfFormat;
        }
        
        /// <summary>
        /// Filter index 1 saves rich text, 3 saves Unicode plain text, and any other index,
        /// including 2, falls through to plain text.
        /// </summary>
        private void SaveAllTraces()
        {
            SaveFileDialog dlgSaveFile = new SaveFileDialog();
            dlgSaveFile.DefaultExt = "*.txt";
            dlgSaveFile.Filter = "Rich Text File|*.rtf|Plain Text File|*.txt|Unicode Plain Text File|*.txt";
            dlgSaveFile.FilterIndex = 1;
            dlgSaveFile.Title = "Save Trace Output to File";

            if (dlgSaveFile.ShowDialog(this) == DialogResult.OK)
            {
                RichTextBoxStreamType rtbtSaveIn = RichTextBoxStreamType.PlainText;

                switch (dlgSaveFile.FilterIndex)
                {
                    case(1): // Rich text 
                        rtbtSaveIn = RichTextBoxStreamType.RichText;
                        break;
                    case(3):
                        rtbtSaveIn = RichTextBoxStreamType.UnicodePlainText;
                        break;
                }

                try
                {
                    // The text box is never shown; it serves only as a buffer so
                    // RichTextBox.SaveFile can write the chosen format.
                    RichTextBox tb = CreateTextBox(false);
                    // LinesFull includes lines hidden by the viewer's filter, so the file holds
                    // everything kept, not just what is displayed.
                    foreach (EzTraceLine tl in viewer.LinesFull)
                    {
                        // Each line takes its category color before it is appended, which survives
                        // only in the rich text format; the three columns are written whatever the
                        // Show settings are.
                        tb.SelectionColor = tl.EzCategory.Color;
                        tb.AppendText(tl.Format(3, true, EzTraceFormat.Timestamp|EzTraceFormat.ThreadName|EzTraceFormat.ThreadID));
                    }
                    tb.SaveFile(dlgSaveFile.FileName, rtbtSaveIn);
                }
                catch (Exception e)
                {
                    // Any failure, from building the text to writing the file, is reported in a
                    // message box and the form stays open.
                    MessageBoxPlus.Show(this, String.Format("Trace information could not be saved.\n\nDetails: {0}", e.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ClearAll()
        {
            viewer.ClearLines();
        }

        /// <summary>
        /// Edits trace levels and viewer capacity in one dialog and, on OK, applies them to running
        /// traces and saves them to the service's config file.
        /// </summary>
        private void ChangeTraceSettings()
        {
            EzTraceForm tcf = new EzTraceForm();
            tcf.AddTraces(EzTrace.Instances);
            // Traces named in the config file but not already running are added as well; a config
            // entry whose DisplayName matches a live trace is skipped, so nothing is listed twice.
            tcf.AddTraces((
                    from trace in EzTrace.LoadFromConfig(manager.State.AppConfigFile)
                    where EzTrace.Instances.Cast<EzTrace>().All(existing => existing.DisplayName != trace.DisplayName)
                    select trace).ToList());
            tcf.ViewerLineCapacity = viewer.Capacity;

            if (tcf.ShowDialog(this) == DialogResult.OK)
            {
                // Only proxies backed by a live trace change a running level; config-only entries
                // reach the file through SaveToConfig below.
                foreach (EzTraceProxy tlProxy in tcf.Traces)
                {
                    if (tlProxy.Real != null)
                        tlProxy.Real.Level = tlProxy.Level;
                }

                EzTrace.SaveToConfig(tcf.Traces, true, manager.State.AppConfigFile);
                viewer.Capacity = tcf.ViewerLineCapacity;
            }
        }

        private void CopyToClipboard()
        {
            if (viewer != null)
            {
                viewer.CopyItemsToClipboard(true);            
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Stopped starts the service; otherwise, if it can pause, Paused resumes and Running
        /// pauses, while pending states do nothing.
        /// </summary>
        private void buttonStartPause_Click(object sender, EventArgs e)
        {
            if (manager.State.ServiceState == ServiceControllerStatus.Stopped)
            {
                ServiceCommand(ManagerCommand.Start);
            }
            else if (manager.CanPauseAndContinue)
            {
                if (manager.State.ServiceState == ServiceControllerStatus.Paused)
                {
                    ServiceCommand(ManagerCommand.Resume);
                }
                else if(manager.State.ServiceState == ServiceControllerStatus.Running)
                {
                    ServiceCommand(ManagerCommand.Pause);
                }
            }

        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            ServiceCommand(ManagerCommand.Stop);
        }

        /// <summary>
        /// The flag blocks re-entry if a tick arrives while the previous one is still running, so
        /// lines are never drained by two passes at once.
        /// </summary>
        private void timerUpdate_Tick(object sender, EventArgs e)
        {
            if (!bBlockTimerReentry)
            {
                bBlockTimerReentry = true;
                ProcessTraceLines(TimeSpan.FromMilliseconds(timerUpdate.Interval));

                panelErrors.Text = viewer.CountErrors.ToString();
                panelWarnings.Text = viewer.CountWarnings.ToString();
                // The filtered count is full minus displayed; for example 100 stored lines with 80
                // shown and 120 total gives "120(80 displayed,20 filtered)".
                panelTotal.Text = String.Format("{0}({1} displayed,{2} filtered)", viewer.CountTotalLines, viewer.LinesView.Count, (viewer.LinesFull.Count - viewer.LinesView.Count));
                if (viewer.IsScrollLocked)
                {
                    panelMessage.Text = "Press <End> to resume scrolling.";
                }
                else
                {
                    panelMessage.Text = "";
                }

                bBlockTimerReentry = false;
            }
        }

        private void menuitemStart_Click(object sender, EventArgs e)
        {
            ServiceCommand(ManagerCommand.Start);
        }

        private void menuitemStop_Click(object sender, EventArgs e)
        {
            ServiceCommand(ManagerCommand.Stop);
        }

        private void menuitemPause_Click(object sender, EventArgs e)
        {
            ServiceCommand(ManagerCommand.Pause);
        }

        private void menuitemResume_Click(object sender, EventArgs e)
        {
            ServiceCommand(ManagerCommand.Resume);
        }

        private void menuitemCustom_Click(object sender, EventArgs e)
        {
            ServiceCommandCustom();
        }

        /// <summary>
        /// Each Show toggle flips its own check mark, copies it into the flag, and lets
        /// UpdateControls pass the flag to the viewer.
        /// </summary>
        private void menuitemShowTimes_Click(object sender, EventArgs e)
        {
            menuitemShowTimes.Checked = !menuitemShowTimes.Checked;
            bShowTimes = menuitemShowTimes.Checked;
            UpdateControls();
        }

        private void menuitemShowCategory_Click(object sender, EventArgs e)
        {
            menuitemShowCategory.Checked = !menuitemShowCategory.Checked;
            bShowCategories = menuitemShowCategory.Checked;
            UpdateControls();
        }

        private void menuitemShowThreadNames_Click(object sender, EventArgs e)
        {
            menuitemShowThreadNames.Checked = !menuitemShowThreadNames.Checked;
            bShowThreadNames = menuitemShowThreadNames.Checked;
            UpdateControls();
        }

        private void menuitemShowThreadIDs_Click(object sender, EventArgs e)
        {
            menuitemShowThreadIDs.Checked = !menuitemShowThreadIDs.Checked;
            bShowThreadIDs = menuitemShowThreadIDs.Checked;
            UpdateControls();
        }

        private void menuitemExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuitemSaveLog_Click(object sender, EventArgs e)
        {
            SaveAllTraces();
        }

        private void menuitemCopy_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        private void menuitemFind_Click(object sender, EventArgs e)
        {
            if (viewer != null)
            {
                viewer.ShowFindDialog();
            }
        }

        private void menuitemClearAll_Click(object sender, EventArgs e)
        {
            ClearAll();
        }

        private void menuitemTraceSettings_Click(object sender, EventArgs e)
        {
            ChangeTraceSettings();
        }

        /// <summary>
        /// Choosing the mode that is already checked does nothing; each of the four window mode
        /// handlers follows this pattern.
        /// </summary>
        private void menuitemWindowCommon_Click(object sender, EventArgs e)
        {
            if (!menuitemWindowCommon.Checked)
            {
                SetupTraceWindows(WindowModes.Single);
                UpdateControls();
            }
        }

        private void menuitemWindowPerCategory_Click(object sender, EventArgs e)
        {
            if (!menuitemWindowPerCategory.Checked)
            {
                SetupTraceWindows(WindowModes.ByCategory);
                UpdateControls();
            }
        }

        private void menuitemWindowPerName_Click(object sender, EventArgs e)
        {
            if (!menuitemWindowPerName.Checked)
            {
                SetupTraceWindows(WindowModes.ByThreadName);
                UpdateControls();
            }
        }

        private void menuitemWindowPerID_Click(object sender, EventArgs e)
        {
            if (!menuitemWindowPerID.Checked)
            {
                SetupTraceWindows(WindowModes.ByThreadID);
                UpdateControls();
            }
        }

        /// <summary>
        /// Toggles the real keyboard Scroll Lock rather than a private flag, so the button and the
        /// physical key always agree.
        /// </summary>
        private void buttonScrollLock_Click(object sender, EventArgs e)
        {
            KeyState.ToggleKey(KeyState.VirtualKey.SCROLL);
            ObserveScrollLock();
        }

        /// <summary>
        /// Raised by the manager whenever the service state changes; UpdateControls copes with
        /// being reached from another thread.
        /// </summary>
        private void Manager_OnStateChanged(Manager mgr, ServiceControllerStatus stateOld)
        {
            UpdateControls();
        }

        /// <summary>
        /// Clicking the errors or warnings panel moves the viewer to the next line of that kind.
        /// </summary>
        private void statusBar_PanelClick(object sender, StatusBarPanelClickEventArgs e)
        {
            if (e.StatusBarPanel == panelWarnings)
            {
                viewer.ShowNextItem(new string[] { "Warning" });
            }
            if (e.StatusBarPanel == panelErrors)
            {
                viewer.ShowNextItem(new string[] { "Error" });
            }
        }

        
        #endregion

        #region Private, Static, and Constant Variables

        private const int DEFAULTFONTSIZE = 8;

        private Manager manager;
        /// <summary>
        /// Null until the first command; otherwise the most recent command, whose IsFinished gates
        /// new commands and whose IsOverdue drives the warning icon.
        /// </summary>
        private ManagerCommandInfo commandLatest = null;
        /// <summary>
        /// Guards timerUpdate_Tick against re-entry while a tick is still processing.
        /// </summary>
        private bool bBlockTimerReentry = false;
        private bool bPainted = false;
        /// <summary>
        /// Set by SetManager to the service's registry key plus Diagnostics; OnLoad and OnClosed
        /// read and write all saved settings under it.
        /// </summary>
        private string strDiagRegKey = null;
        private bool bShowTimes = true;
        private bool bShowCategories = false;
        private bool bShowThreadNames = true;
        private bool bShowThreadIDs = true;

        // a bunch of redundent buttons that represent multiple states for enable/disabled and on/off as appropriate
        // they should only be unique if they are semantically different then the other images on that same line
        private enum ImageIndex
        {
            /// <summary>
            /// Play, Pause, Stop, Lock and Unlock are the enabled images 0 to 4; their greyed
            /// copies sit five places later, at 5 to 9.
            /// </summary>
            Play = 0,
            Pause = 1,
            Stop = 2,
            Lock = 3,
            Unlock = 4, 
            /// <summary>
            /// Disabled is an offset, not an image of its own; EnabledIndexAdjust adds it to a base
            /// index.
            /// </summary>
            Disabled = 5,
            /// <summary>
            /// Enabled shares the value 0 with Play because it is an offset of zero, not an image.
            /// </summary>
            Enabled = 0
        }

        /// <summary>
        /// The value is saved in the registry as WindowMode and selects which View menu item shows
        /// the radio check.
        /// </summary>
        private enum WindowModes
        {
            Single,
            ByCategory,
            ByThreadName,
            ByThreadID,
        }

        private WindowModes windowMode = WindowModes.Single;

        #endregion

        #region Windows Forms Designer

        private System.ComponentModel.IContainer components;

        private StatusBar statusBar;
        private StatusBarPanel pnlState;
        private Timer timerUpdate;
        private MainMenu menuMain;

        private MenuItem menuItem1;
        private MenuItem menuItem11;
        private MenuItem menuItem15;
        private MenuItem menuitemStart;
        private MenuItem menuitemStop;
        private MenuItem menuitemPause;
        private MenuItem menuitemResume;
        private MenuItem menuitemCustom;
        private MenuItem menuitemWindowPerID;
        private MenuItem menuitemWindowPerName;
        private MenuItem menuitemWindowCommon;
        private MenuItem menuitemShowTimes;
        private MenuItem menuitemShowThreadNames;
        private MenuItem menuItem2;
        private MenuItem menuitemSaveLog;
        private MenuItem menuItem4;
        private MenuItem menuitemExit;
        private MenuItem menuItem3;
        private MenuItem menuitemTraceSettings;
        private MenuItem menuItem6;
        private MenuItem menuItem5;
        private MenuItem menuitemCopy;
        private MenuItem menuitemFind;
        private MenuItem menuItem8;
        private MenuItem menuItem9;
        private MenuItem menuitemWindowPerCategory;
        private MenuItem menuitemShowCategory;
        private MenuItem menuitemClearAll;
        private Button buttonStartPause;
        private Button buttonStop;
        private ImageList imagelistControlIcons;
        private Button buttonScrollLock;
        private EzTraceViewer viewer;
        private MenuItem menuitemShowThreadIDs;
        private StatusBarPanel panelMessage;
        private StatusBarPanel panelErrors;
        private StatusBarPanel panelWarnings;
        private StatusBarPanel panelTotal;
        private StatusBarPanel panelDummy;
        private ToolStrip toolStrip;
        private ToolStripButton saveToolStripButton;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton copyToolStripButton;
        private ToolStripSeparator toolStripSeparator1;

        /// <summary>
        /// Builds the controls; the image list order must match the ImageIndex values, and the
        /// timer ticks every 200 ms from creation, before any manager is set.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceDiag));
            this.buttonStartPause = new System.Windows.Forms.Button();
            this.imagelistControlIcons = new System.Windows.Forms.ImageList(this.components);
            this.buttonStop = new System.Windows.Forms.Button();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.panelMessage = new System.Windows.Forms.StatusBarPanel();
            this.panelErrors = new System.Windows.Forms.StatusBarPanel();
            this.panelWarnings = new System.Windows.Forms.StatusBarPanel();
            this.panelTotal = new System.Windows.Forms.StatusBarPanel();
            this.panelDummy = new System.Windows.Forms.StatusBarPanel();
            this.pnlState = new System.Windows.Forms.StatusBarPanel();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.menuMain = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuitemSaveLog = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuitemExit = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuitemCopy = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuitemFind = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuitemClearAll = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuitemTraceSettings = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuitemWindowCommon = new System.Windows.Forms.MenuItem();
            this.menuitemWindowPerName = new System.Windows.Forms.MenuItem();
            this.menuitemWindowPerID = new System.Windows.Forms.MenuItem();
            this.menuitemWindowPerCategory = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuitemShowTimes = new System.Windows.Forms.MenuItem();
            this.menuitemShowCategory = new System.Windows.Forms.MenuItem();
            this.menuitemShowThreadNames = new System.Windows.Forms.MenuItem();
            this.menuitemShowThreadIDs = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuitemStart = new System.Windows.Forms.MenuItem();
            this.menuitemStop = new System.Windows.Forms.MenuItem();
            this.menuitemPause = new System.Windows.Forms.MenuItem();
            this.menuitemResume = new System.Windows.Forms.MenuItem();
            this.menuitemCustom = new System.Windows.Forms.MenuItem();
            this.buttonScrollLock = new System.Windows.Forms.Button();
            this.viewer = new WelleTec.Tools.Diagnostics.EzTraceViewer();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelErrors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelWarnings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTotal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelDummy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlState)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStartPause
            // 
            this.buttonStartPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStartPause.ImageIndex = 0;
            this.buttonStartPause.ImageList = this.imagelistControlIcons;
            this.buttonStartPause.Location = new System.Drawing.Point(492, 445);
            this.buttonStartPause.Name = "buttonStartPause";
            this.buttonStartPause.Size = new System.Drawing.Size(24, 20);
            this.buttonStartPause.TabIndex = 1;
            this.tooltipForm.SetToolTip(this.buttonStartPause, "Click to start or pause service.");
            this.buttonStartPause.Click += new System.EventHandler(this.buttonStartPause_Click);
            // 
            // imagelistControlIcons
            // 
            this.imagelistControlIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelistControlIcons.ImageStream")));
            this.imagelistControlIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagelistControlIcons.Images.SetKeyName(0, "");
            this.imagelistControlIcons.Images.SetKeyName(1, "");
            this.imagelistControlIcons.Images.SetKeyName(2, "");
            this.imagelistControlIcons.Images.SetKeyName(3, "");
            this.imagelistControlIcons.Images.SetKeyName(4, "ScrollUnlock.ico");
            this.imagelistControlIcons.Images.SetKeyName(5, "");
            this.imagelistControlIcons.Images.SetKeyName(6, "");
            this.imagelistControlIcons.Images.SetKeyName(7, "");
            this.imagelistControlIcons.Images.SetKeyName(8, "");
            this.imagelistControlIcons.Images.SetKeyName(9, "ScrollUnlockGreyed.ico");
            // 
            // buttonStop
            // 
            this.buttonStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStop.ImageIndex = 2;
            this.buttonStop.ImageList = this.imagelistControlIcons;
            this.buttonStop.Location = new System.Drawing.Point(516, 445);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(24, 20);
            this.buttonStop.TabIndex = 2;
            this.tooltipForm.SetToolTip(this.buttonStop, "Click to stop service.");
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 441);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.panelMessage,
            this.panelErrors,
            this.panelWarnings,
            this.panelTotal,
            this.panelDummy,
            this.pnlState});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(660, 24);
            this.statusBar.TabIndex = 4;
            this.tooltipForm.SetToolTip(this.statusBar, "Service\'s current status.");
            this.statusBar.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBar_PanelClick);
            // 
            // panelMessage
            // 
            this.panelMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.panelMessage.Name = "panelMessage";
            this.panelMessage.Width = 168;
            // 
            // panelErrors
            // 
            this.panelErrors.Icon = ((System.Drawing.Icon)(resources.GetObject("panelErrors.Icon")));
            this.panelErrors.Name = "panelErrors";
            this.panelErrors.Text = "00000";
            this.panelErrors.Width = 60;
            // 
            // panelWarnings
            // 
            this.panelWarnings.Icon = ((System.Drawing.Icon)(resources.GetObject("panelWarnings.Icon")));
            this.panelWarnings.Name = "panelWarnings";
            this.panelWarnings.Text = "00000";
            this.panelWarnings.Width = 60;
            // 
            // panelTotal
            // 
            this.panelTotal.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.panelTotal.Name = "panelTotal";
            this.panelTotal.Text = "00000(00000 displayed,00000 filtered)";
            this.panelTotal.Width = 200;
            // 
            // panelDummy
            // 
            this.panelDummy.Name = "panelDummy";
            this.panelDummy.Width = 80;
            // 
            // pnlState
            // 
            this.pnlState.Name = "pnlState";
            this.pnlState.Text = "Starting";
            this.pnlState.Width = 75;
            // 
            // timerUpdate
            // 
            this.timerUpdate.Enabled = true;
            this.timerUpdate.Interval = 200;
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            // 
            // menuMain
            // 
            this.menuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem5,
            this.menuItem11,
            this.menuItem1});
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuitemSaveLog,
            this.menuItem4,
            this.menuitemExit});
            this.menuItem2.Text = "File";
            // 
            // menuitemSaveLog
            // 
            this.menuitemSaveLog.Index = 0;
            this.menuitemSaveLog.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuitemSaveLog.Text = "Save...";
            this.menuitemSaveLog.Click += new System.EventHandler(this.menuitemSaveLog_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            // 
            // menuitemExit
            // 
            this.menuitemExit.Index = 2;
            this.menuitemExit.Text = "Exit";
            this.menuitemExit.Click += new System.EventHandler(this.menuitemExit_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuitemCopy,
            this.menuItem8,
            this.menuitemFind,
            this.menuItem9,
            this.menuitemClearAll});
            this.menuItem5.Text = "Edit";
            // 
            // menuitemCopy
            // 
            this.menuitemCopy.Index = 0;
            this.menuitemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuitemCopy.Text = "Copy";
            this.menuitemCopy.Click += new System.EventHandler(this.menuitemCopy_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 1;
            this.menuItem8.Text = "-";
            // 
            // menuitemFind
            // 
            this.menuitemFind.Index = 2;
            this.menuitemFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuitemFind.Text = "Find...";
            this.menuitemFind.Click += new System.EventHandler(this.menuitemFind_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "-";
            // 
            // menuitemClearAll
            // 
            this.menuitemClearAll.Index = 4;
            this.menuitemClearAll.Text = "Clear All";
            this.menuitemClearAll.Click += new System.EventHandler(this.menuitemClearAll_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 2;
            this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuitemTraceSettings,
            this.menuItem3,
            this.menuitemWindowCommon,
            this.menuitemWindowPerName,
            this.menuitemWindowPerID,
            this.menuitemWindowPerCategory,
            this.menuItem15,
            this.menuitemShowTimes,
            this.menuitemShowCategory,
            this.menuitemShowThreadNames,
            this.menuitemShowThreadIDs,
            this.menuItem6});
            this.menuItem11.Text = "View";
            // 
            // menuitemTraceSettings
            // 
            this.menuitemTraceSettings.Index = 0;
            this.menuitemTraceSettings.Text = "Trace Settings...";
            this.menuitemTraceSettings.Click += new System.EventHandler(this.menuitemTraceSettings_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // menuitemWindowCommon
            // 
            this.menuitemWindowCommon.Checked = true;
            this.menuitemWindowCommon.Index = 2;
            this.menuitemWindowCommon.RadioCheck = true;
            this.menuitemWindowCommon.Text = "No Grouping";
            this.menuitemWindowCommon.Click += new System.EventHandler(this.menuitemWindowCommon_Click);
            // 
            // menuitemWindowPerName
            // 
            this.menuitemWindowPerName.Index = 3;
            this.menuitemWindowPerName.RadioCheck = true;
            this.menuitemWindowPerName.Text = "Group by Thread Name";
            this.menuitemWindowPerName.Click += new System.EventHandler(this.menuitemWindowPerName_Click);
            // 
            // menuitemWindowPerID
            // 
            this.menuitemWindowPerID.Index = 4;
            this.menuitemWindowPerID.RadioCheck = true;
            this.menuitemWindowPerID.Text = "Group by Thread ID";
            this.menuitemWindowPerID.Click += new System.EventHandler(this.menuitemWindowPerID_Click);
            // 
            // menuitemWindowPerCategory
            // 
            this.menuitemWindowPerCategory.Index = 5;
            this.menuitemWindowPerCategory.RadioCheck = true;
            this.menuitemWindowPerCategory.Text = "Group by Trace Settings";
            this.menuitemWindowPerCategory.Click += new System.EventHandler(this.menuitemWindowPerCategory_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 6;
            this.menuItem15.Text = "-";
            // 
            // menuitemShowTimes
            // 
            this.menuitemShowTimes.Index = 7;
            this.menuitemShowTimes.Text = "Show Timestamps";
            this.menuitemShowTimes.Click += new System.EventHandler(this.menuitemShowTimes_Click);
            // 
            // menuitemShowCategory
            // 
            this.menuitemShowCategory.Index = 8;
            this.menuitemShowCategory.Text = "Show Trace Categories";
            this.menuitemShowCategory.Click += new System.EventHandler(this.menuitemShowCategory_Click);
            // 
            // menuitemShowThreadNames
            // 
            this.menuitemShowThreadNames.Index = 9;
            this.menuitemShowThreadNames.Text = "Show Thread Names";
            this.menuitemShowThreadNames.Click += new System.EventHandler(this.menuitemShowThreadNames_Click);
            // 
            // menuitemShowThreadIDs
            // 
            this.menuitemShowThreadIDs.Index = 10;
            this.menuitemShowThreadIDs.Text = "Show Thread IDs";
            this.menuitemShowThreadIDs.Click += new System.EventHandler(this.menuitemShowThreadIDs_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 11;
            this.menuItem6.Text = "-";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuitemStart,
            this.menuitemStop,
            this.menuitemPause,
            this.menuitemResume,
            this.menuitemCustom});
            this.menuItem1.Text = "Service";
            // 
            // menuitemStart
            // 
            this.menuitemStart.Index = 0;
            this.menuitemStart.Text = "Start";
            this.menuitemStart.Click += new System.EventHandler(this.menuitemStart_Click);
            // 
            // menuitemStop
            // 
            this.menuitemStop.Index = 1;
            this.menuitemStop.Text = "Stop";
            this.menuitemStop.Click += new System.EventHandler(this.menuitemStop_Click);
            // 
            // menuitemPause
            // 
            this.menuitemPause.Index = 2;
            this.menuitemPause.Text = "Pause";
            this.menuitemPause.Click += new System.EventHandler(this.menuitemPause_Click);
            // 
            // menuitemResume
            // 
            this.menuitemResume.Index = 3;
            this.menuitemResume.Text = "Resume";
            this.menuitemResume.Click += new System.EventHandler(this.menuitemResume_Click);
            // 
            // menuitemCustom
            // 
            this.menuitemCustom.Index = 4;
            this.menuitemCustom.Text = "Custom...";
            this.menuitemCustom.Click += new System.EventHandler(this.menuitemCustom_Click);
            // 
            // buttonScrollLock
            // 
            this.buttonScrollLock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonScrollLock.ImageIndex = 3;
            this.buttonScrollLock.ImageList = this.imagelistControlIcons;
            this.buttonScrollLock.Location = new System.Drawing.Point(540, 445);
            this.buttonScrollLock.Name = "buttonScrollLock";
            this.buttonScrollLock.Size = new System.Drawing.Size(24, 20);
            this.buttonScrollLock.TabIndex = 3;
            this.tooltipForm.SetToolTip(this.buttonScrollLock, "Click to suspend or resume each thread\'s output");
            this.buttonScrollLock.UseVisualStyleBackColor = true;
            this.buttonScrollLock.Click += new System.EventHandler(this.buttonScrollLock_Click);
            // 
            // viewer
            // 
            this.viewer.Capacity = 5000;
            this.viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewer.IsScrollLocked = false;
            this.viewer.Location = new System.Drawing.Point(0, 25);
            this.viewer.Name = "viewer";
            this.viewer.ShowCategories = true;
            this.viewer.ShowThreadIds = true;
            this.viewer.ShowThreadNames = true;
            this.viewer.ShowTimestamps = true;
            this.viewer.Size = new System.Drawing.Size(660, 416);
            this.viewer.TabIndex = 0;
            this.viewer.WidthCategories = 62;
            this.viewer.WidthThreadIds = 62;
            this.viewer.WidthThreadNames = 62;
            this.viewer.WidthTimestamps = 139;
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripButton,
            this.toolStripSeparator,
            this.copyToolStripButton,
            this.toolStripSeparator1});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(660, 25);
            this.toolStrip.TabIndex = 5;
            this.toolStrip.Text = "toolStrip1";
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.menuitemSaveLog_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.copyToolStripButton.Text = "&Copy";
            this.copyToolStripButton.Click += new System.EventHandler(this.menuitemCopy_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // ServiceDiag
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(660, 465);
            this.Controls.Add(this.viewer);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonStartPause);
            this.Controls.Add(this.buttonScrollLock);
            this.Controls.Add(this.statusBar);
            this.Menu = this.menuMain;
            this.MinimumSize = new System.Drawing.Size(520, 150);
            this.Name = "ServiceDiag";
            this.Text = "Service Diagnostics Interface";
            ((System.ComponentModel.ISupportInitialize)(this.panelMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelErrors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelWarnings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTotal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelDummy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlState)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
