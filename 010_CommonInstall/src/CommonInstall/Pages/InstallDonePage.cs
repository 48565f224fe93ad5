/*
 * Final wizard page of the install. On entry, OnPageBegin picks the result message from the
 * changesMade flag and clears the upgrade-attempted registry value. It then sets which follow-up
 * buttons are visible, based on the manager's mode flags and which features are present and
 * checked. Each button either starts a control panel applet through rundll32, starts an executable
 * under the install folder, opens the log file with the "Open" verb, or asks Windows to restart.
 * Back and Cancel are hidden, so Next, labelled Finish, is the only way to leave the page.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonInstall;
using CommonInstall.Features;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Machine;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.UI.Wizard;
using TaskWizard.Pages;

namespace CommonInstall.Pages
{
    public class InstallDonePage : WizardPage
    {
        static readonly Localizer loc = new Localizer();
        readonly bool changesMade;
        readonly string changesMadeText;
        readonly string noChangesMadeText;

        readonly CommonInstallManager manager;

        private System.ComponentModel.IContainer components;
        private Label labelMessage;
        private Button launchTransportCPL;
        private Button launchCapaSync;
        private Button viewLog;
        private Label labelRestartInstructions;
        private Button buttonRestart;
        private Label labelExtraMessage;
        private Button launchServerCPL;

        /// <summary>
        /// Only builds the controls and registers the two localizer keys; every usable instance
        /// comes through the public constructor, which chains here first.
        /// </summary>
        private InstallDonePage()
        {
            InitializeComponent();

            // The following is just to generate the string for localization
            loc.Get("ChangesMade", "The necessary changes have been made.");
            loc.Get("NoChangesNeeded", "No changes were required.");
        }

        /// <summary>
        /// The caller supplies both result texts, and changesMade decides which one OnPageBegin
        /// shows.
        /// </summary>
        public InstallDonePage(CommonInstallManager manager, bool changesMade, string changesMadeText,
                               string noChangesMadeText) :
            this()
        {
            this.EnableBack = false;
            this.ShowBack = false;
            this.EnableCancel = false;
            this.ShowCancel = false;
            this.NextText = "&Finish";
            this.changesMade = changesMade;
            this.changesMadeText = changesMadeText;
            this.noChangesMadeText = noChangesMadeText;
            this.manager = manager;
        }

        protected override void OnPageBegin()
        {
            labelMessage.Text = changesMade ? changesMadeText : noChangesMadeText;
            // Each time the page is entered, an empty string is written to the upgrade-attempted
            // value under the product's base key joined with "Install\Settings".
            RegistryUtil.SetValue(Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), "Install\\Settings"), CommonInstallManager.UpgradeAttemptedRegistryValueName, "");

            // Cleared first so the designer placeholder never shows unless the modify case below
            // sets a note.
            labelExtraMessage.Text = "";

            Version thisProductVersion = InstallVersionInfo.ThisVersion;

            // Only a modify run against a newer installed version gets the note. For example,
            // existing 3.2 and this package 3.1 gives 3.2 > 3.1, so the note is shown. A fresh
            // install or an equal version leaves the label empty.
            if (manager.Settings.IsModify && manager.Settings.ExistingVersion > thisProductVersion)
            {
                labelExtraMessage.Text = string.Format("If you made changes, reapply the latest Service Release to update the changed components.");
            }

            // True only for a plain install. Any one of these seven mode flags hides all three
            // configuration buttons, whatever features are checked.
            bool showUtilities = !manager.Settings.IsConfigOnly && !manager.Settings.IsModify &&
                                 !manager.Settings.IsPrepareOnly && !manager.Settings.IsRemoval &&
                                 !manager.Settings.IsRepair && !manager.Settings.IsUpgrade && !manager.Settings.IsClientOnlyMsi;

            // Launch transport config
            DocTransportFeature transportFeature = manager.Features.Find<DocTransportFeature>();
            // A button needs its feature both present and checked; only then does the mode check
            // above decide.
            if (transportFeature == null || !transportFeature.Checked)
            {
                launchTransportCPL.Visible = false;
            }
            else
            {
                launchTransportCPL.Visible = showUtilities;
            }

            // Launch capasync config
            ServerFeature serverFeature = manager.Features.Find<ServerFeature>();
            if (serverFeature == null || !serverFeature.Checked)
            {
                launchCapaSync.Visible = false;
            }
            else
            {
                launchCapaSync.Visible = showUtilities;
            }

            // Launch sharing configuration for the collective
            manager.Log.Info(String.Format("_manager.Settings.ServerGuid:{0}, _manager.Settings.CollectiveGuid:{1}",
                                           manager.Settings.ServerGuid, manager.Settings.CollectiveGuid));
            launchServerCPL.Visible = false;
            // Also requires the server GUID to differ from the collective GUID. Equal GUIDs keep
            // the button hidden even on a plain install with the server feature checked.
            if (serverFeature != null && serverFeature.Checked &&
                manager.Settings.ServerGuid != manager.Settings.CollectiveGuid)
            {
                launchServerCPL.Visible = showUtilities;
            }

            // Depends only on the feature being in the list, not on it being checked, and ignores
            // showUtilities, so a modify or upgrade still offers the restart.
            bool remote = manager.Features.Find<WorkServerFeature>() != null && !manager.Settings.IsRemoval;
            labelRestartInstructions.Visible = remote;
            buttonRestart.Visible = remote;

            // Called after every label and visibility is set.
            base.OnPageBegin();
        }

        void LaunchTransportCplClick(object sender, EventArgs e)
        {
            // The whole path is wrapped in quotes so an install folder with spaces reaches
            // Control_RunDLL as one argument. For example, C:\Program Files\App becomes
            // "C:\Program Files\App\Shared Files\transports.cpl".
            string cplPath = string.Format("\"{0}\\" + "Shared Files\\transports.cpl\"",
                                           manager.Settings.InstallFolder);

            try
            {
                // The returned process handle is disposed at once; the page does not wait for the
                // applet to close.
                using (System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL " + cplPath))
                { }
            }
            catch (Exception exc)
            {
                // A launch failure is reported in a message box instead of being thrown, so the
                // page stays on screen and Finish still works.
                manager.ShowMessageBox(
                    string.Format("Unable to launch the Fax Channel Configuration tool: \n\n{0}\n\nDetails: {1}",
                                  cplPath, exc.Message), "Log Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void LaunchCapaSyncClick(object sender, EventArgs e)
        {
            string capaSync = string.Format("{0}\\CapaSync\\CapaSync.exe",
                                            manager.Settings.InstallFolder);
            try
            {
                // Starts the executable with the "/c" argument and releases the handle without
                // waiting.
                using (System.Diagnostics.Process.Start(capaSync, "/c"))
                { }
            }
            catch (Exception exc)
            {
                manager.ShowMessageBox(
                    string.Format("Unable to launch the Fax Channel Configuration tool: \n\n{0}\n\nDetails: {1}",
                                  capaSync, exc.Message), "Log Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void LaunchServerCplClick(object sender, EventArgs e)
        {
            string cplPath = string.Format("\"{0}\\" + "Shared Files\\faxs_ctl.cpl\"",
                                           manager.Settings.InstallFolder);

            try
            {
                using (System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL " + cplPath))
                { }
            }
            catch (Exception exc)
            {
                manager.ShowMessageBox(
                    string.Format("Unable to launch the Server Configuration tool: \n\n{0}\n\nDetails: {1}",
                                  cplPath, exc.Message), "Log Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void ViewLogClick(object sender, EventArgs e)
        {
            // With no log file name, the click does nothing.
            if (String.IsNullOrEmpty(manager.Settings.LogFilename))
                return;

            try
            {
                // Opens the file with the shell "Open" verb, so whichever program is registered
                // for its extension shows it.
                ProcessUtils.StartProcessWithVerb(manager.Settings.LogFilename, "Open");
            }
            catch (Exception exc)
            {
                manager.ShowMessageBox(
                    string.Format("Unable to open log file: \n\n{0}\n\nDetails: {1}",
                                  manager.Settings.LogFilename, exc.Message), "Log Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void ButtonRestartClick(object sender, EventArgs e)
        {
            // Disabled before requesting the shutdown so a second click cannot issue another
            // request. The request gives a 15-second delay before the restart.
            buttonRestart.Enabled = false;
            WindowsShutdown.Shutdown("Shutting down to facilitate server-side application conversion for Office 2010 or later documents.",
                                     new TimeSpan(0, 0, 15), false, true, WindowsShutdownMajorReason.Software,
                                     WindowsShutdownMinorReason.Installation, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout only; OnPageBegin sets the real message text and the visibility of each button.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.launchTransportCPL = new Button();
            this.launchCapaSync = new Button();
            this.viewLog = new Button();
            this.labelRestartInstructions = new Label();
            this.buttonRestart = new Button();
            this.labelExtraMessage = new Label();
            this.launchServerCPL = new Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new Point(0, 6);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(346, 103);
            this.labelMessage.TabIndex = 8;
            this.labelMessage.Text = "Message goes here at runtime.";
            this.labelMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // launchTransportCPL
            // 
            this.launchTransportCPL.Location = new Point(5, 140);
            this.launchTransportCPL.Name = "launchTransportCPL";
            this.launchTransportCPL.Size = new Size(161, 23);
            this.launchTransportCPL.TabIndex = 12;
            this.launchTransportCPL.Text = "Configure &Fax Channels";
            this.launchTransportCPL.UseVisualStyleBackColor = true;
            this.launchTransportCPL.Click += new EventHandler(this.LaunchTransportCplClick);
            // 
            // launchCapaSync
            // 
            this.launchCapaSync.Location = new Point(5, 167);
            this.launchCapaSync.Name = "launchCapaSync";
            this.launchCapaSync.Size = new Size(161, 23);
            this.launchCapaSync.TabIndex = 13;
            this.launchCapaSync.Text = "Configure &User Sync";
            this.launchCapaSync.UseVisualStyleBackColor = true;
            this.launchCapaSync.Click += new EventHandler(this.LaunchCapaSyncClick);
            // 
            // viewLog
            // 
            this.viewLog.Location = new Point(5, 221);
            this.viewLog.Name = "viewLog";
            this.viewLog.Size = new Size(161, 23);
            this.viewLog.TabIndex = 15;
            this.viewLog.Text = "&View Installation Log";
            this.viewLog.UseVisualStyleBackColor = true;
            this.viewLog.Click += new EventHandler(this.ViewLogClick);
            // 
            // labelRestartInstructions
            // 
            this.labelRestartInstructions.Location = new Point(4, 256);
            this.labelRestartInstructions.Name = "labelRestartInstructions";
            this.labelRestartInstructions.Size = new Size(324, 43);
            this.labelRestartInstructions.TabIndex = 15;
            this.labelRestartInstructions.Text = "If you plan to use server-side application conversion for Office 2010 or later documents, you must restart the server.";
            // 
            // buttonRestart
            // 
            this.buttonRestart.Location = new Point(4, 302);
            this.buttonRestart.Name = "buttonRestart";
            this.buttonRestart.Size = new Size(75, 23);
            this.buttonRestart.TabIndex = 16;
            this.buttonRestart.Text = "&Restart Now";
            this.buttonRestart.UseVisualStyleBackColor = true;
            this.buttonRestart.Click += new EventHandler(this.ButtonRestartClick);
            // 
            // labelExtraMessage
            // 
            this.labelExtraMessage.Location = new Point(7, 109);
            this.labelExtraMessage.Name = "labelExtraMessage";
            this.labelExtraMessage.Size = new Size(321, 32);
            this.labelExtraMessage.TabIndex = 17;
            this.labelExtraMessage.Text = "Extra Message";
            this.labelExtraMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // launchServerCPL
            // 
            this.launchServerCPL.Location = new Point(5, 194);
            this.launchServerCPL.Name = "launchServerCPL";
            this.launchServerCPL.Size = new Size(161, 23);
            this.launchServerCPL.TabIndex = 14;
            this.launchServerCPL.Text = "Configure &Data Sharing";
            this.launchServerCPL.UseVisualStyleBackColor = true;
            this.launchServerCPL.Click += new EventHandler(this.LaunchServerCplClick);
            // 
            // InstallDonePage
            // 
            this.Controls.Add(this.launchServerCPL);
            this.Controls.Add(this.labelExtraMessage);
            this.Controls.Add(this.buttonRestart);
            this.Controls.Add(this.labelRestartInstructions);
            this.Controls.Add(this.viewLog);
            this.Controls.Add(this.launchCapaSync);
            this.Controls.Add(this.launchTransportCPL);
            this.Controls.Add(this.labelMessage);
            this.CustomFrameType = typeof(WizardSidebarPageFrame);
            this.Name = "InstallDonePage";
            this.Size = new Size(349, 334);
            this.ResumeLayout(false);
        }
    }
}
