using System;
using System.Collections.Generic;
using WelleTec.Tools.Service;
using System.ServiceProcess;
using TaskWizard;
using WelleTec.Install.Base;
using WelleTec.Tools.UI.Wizard;
using CommonInstall.Pages;
using WelleTec.Tools.Text;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Database;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// Checks for MSMQ on the current machine and offers to install it if not
    /// </summary>
    public class InstallMsmq : InstallTask
    {
        #region Static

        static readonly Localizer loc = new Localizer();

        #endregion

        #region Enums

        /// <summary>
        /// Ways to install MSMQ.
        /// </summary>
        public enum MsmqInstallMode
        {
            /// <summary>
            /// Install MSMQ during Typical installation.
            /// </summary>
            Typical,
            /// <summary>
            /// Leave it to the user to install MSMQ prior to installation.
            /// </summary>
            Manual
        }

        /// <summary>
        /// Result of looking at the machine; set in OnPreflight and read by OnEvaluate, so
        /// preflight must run first.
        /// </summary>
        enum MsmqStatus
        {
            /// <summary>
            /// Nothing needs to be done.
            /// </summary>
            AlreadyInstalled,
            /// <summary>
            /// MSMQ is not present, but the OS is one that we can automatically install.
            /// </summary>
            WeCanInstall,
            /// <summary>
            /// MSMQ is not present, and the OS is not one that we can automatically install.
            /// </summary>
            UserMustInstall

        }

        #endregion

        #region InstallMsmqSettings

        /// <summary>
        /// Describes the settings for MSMQ.
        /// </summary>
        public class InstallMsmqSettings : TaskSettings
        {

            #region Fields

            MsmqInstallMode mode;
            bool completed = false;
            MsmqInstallModePage installModePage;

            #endregion

            #region Properties

            /// <summary>
            /// Have these settings been completed?
            /// </summary>
            public bool Completed
            {
                get { return completed; }
            }

            /// <summary>
            /// How MSMQ should be installed.
            /// </summary>
            public MsmqInstallMode Mode
            {
                get { return mode; }
                set { mode = value; }
            }

            #endregion

            #region Behaviors

            /// <summary>
            /// Parses command line args.
            /// </summary>
            /// <param name="args"></param>
            public override void Parse(string[] args)
            {
                base.Parse(args);

                mode = CommandLine.GetOptionValue(args, "msmqInstallMode", mode);
            }

            /// <summary>
            /// Prepares this instance for being displayed on a wizard.
            /// </summary>
            /// <param name="sequence"></param>
            public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
            {
                // The page is built once and kept, so going Back and forward shows the user's last
                // choice rather than the initial mode.
                if (installModePage == null)
                    installModePage = new MsmqInstallModePage(mode == MsmqInstallMode.Typical);
                yield return installModePage;
                // On Back the mode is left unchanged and the settings are not marked completed.
                if (sequence.MostRecentResult == WizardResult.Back)
                    yield break;

                mode = installModePage.InstallTypical ? MsmqInstallMode.Typical : MsmqInstallMode.Manual;
                completed = true;
                yield break;
            }


            #endregion
        }

        #endregion

        #region Fields

        MsmqStatus msmqStatus;
        InstallMsmqSettings mySettings = new InstallMsmqSettings();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallMsmq"/> class.
        /// </summary>
        public InstallMsmq()
        {
            Name = loc.Get("Name", "Microsoft Message Queue (MSMQ) Server");
            ShortName = loc.Get("ShortName", "MSMQ");
            Description = loc.Get("Description", "Microsoft Message Queue (MSMQ) is required.");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The settings for this task.
        /// </summary>
        override protected TaskSettings MySettings
        {
            get { return mySettings; }
            set { mySettings = (InstallMsmqSettings)value; }
        }

      
        #endregion

        #region Behaviors

        /// <summary>
        /// Evaluate our environment.
        /// </summary>
        /// <returns><c>true</c>  if we're ready for installation.</returns>
        protected override bool OnPreflight()
        {
            msmqStatus = GetMsmqStatus();
            // Preflight only passes when an automatic install is possible; AlreadyInstalled and
            // UserMustInstall both return false here.
            return msmqStatus == MsmqStatus.WeCanInstall;
        }

        /// <summary>
        /// Evaluate our environment and determine what we need to do.
        /// </summary>
        /// <returns>A verdict on what we need to do.</returns>
        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict;
            switch (msmqStatus)
            {
                case MsmqStatus.AlreadyInstalled:
                    verdict = TaskVerdict.Complete;
                    break;
                case MsmqStatus.UserMustInstall:

                    UserMessage = loc.Get("UnsupportedOS", "You must install Microsoft Message Queue. For more information, see the WelleTec Installation Guide.");
                    verdict = TaskVerdict.RequiresUserAction;
                    break;
                case MsmqStatus.WeCanInstall:
                    if (this.mySettings.Mode == MsmqInstallMode.Typical)
                    {
                        verdict = TaskVerdict.Run;
                    }
                    else
                    {
                        UserMessage = loc.Get("Message", "You have elected to manually install Microsoft Message Queue. For more information, see the WelleTec Installation Guide.");
                        verdict = TaskVerdict.RequiresUserAction;
                    }
                    break;
                default:
                    throw new Exception(string.Format("Unsupported MsmqStatus value '{0}'.", msmqStatus));
            }
            return verdict;
        }

        private MsmqStatus GetMsmqStatus()
        {
            MsmqStatus result;
            // A present MSMQ service is taken as installed whatever the Windows version.
            if (Controller.ServiceExists(null, "MSMQ", false))
            {
                result = MsmqStatus.AlreadyInstalled;
            }
            else
            {
                switch (Manager.Environment.Windows)
                {
                    case WindowsVersion.Windows2000:
                        result = MsmqStatus.UserMustInstall;
                        break;
                    default:
                        result = MsmqStatus.WeCanInstall;
                        break;
                }
            }
            // Set even when nothing will be installed, so the estimate is always defined after
            // evaluation.
            ExpectedRunDuration = TimeSpan.FromSeconds(90);
            return result;

        }

        /// <summary>
        /// Run this task.
        /// </summary>
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Message Queue (MSMQ)");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            string args = "";
            string installFile = "";
            string intallProgram = "";

            // Only used to choose the unattend file name for the Windows 2008 and newer path.
            string arch = Manager.Environment.Is64Bit ? "amd64" : "x86";

            if (Manager.Environment.Windows == WindowsVersion.Windows2000)
            {
                // The {0} placeholder receives the temporary copy of the unattend file below.
                args = @"/i:%windir%\inf\sysoc.inf /u:""{0}""";
                if (Manager.Settings.Unattended)
                    args += " /q";
                installFile = "msmq2000.ini";
                intallProgram = "sysocmgr.exe";

            }
            else if (  Manager.Environment.Windows == WindowsVersion.WindowsXP ||
                        Manager.Environment.Windows == WindowsVersion.Windows2003)
            {
                args = @"/i:%windir%\inf\sysoc.inf /u:""{0}""";
                if (Manager.Settings.Unattended)
                    args += " /q";
                installFile = "msmq2003.ini";
                intallProgram = "sysocmgr.exe";
            }
            else if (Manager.Environment.Windows == WindowsVersion.Windows2008 ||
                        Manager.Environment.Windows == WindowsVersion.WindowsNewer)
            {
                string components = "";

                // Workstations get MSMQ-Container in addition to MSMQ-Server.
                if (Manager.Environment.IsWorkStation)
                    components += "MSMQ-Container;";

                components += "MSMQ-Server";
                //http://technet.microsoft.com/en-us/library/dd744345%28v=ws.10%29.aspx
                //http://technet.microsoft.com/en-us/library/cc731524%28v=ws.10%29.aspx

                args = components + @" /unattendFile:""{0}"" /norestart";
                if (Manager.Settings.Debug)
                    args += " /log:OCSetup_MSMQ.log";

                args += " /quiet";
                // For example, a 64-bit non-Vista system gives msmq2008_amd64.xml.
                installFile = string.Format("msmq{0}_{1}.xml",
                                  Manager.Environment.Product == WindowsProduct.WindowsVista ? "Vista" : "2008",
                                  arch);

              

                intallProgram = "OCsetup.exe";
            }
            else if (Manager.Environment.Windows == WindowsVersion.Windows2008R2)
            {
                intallProgram = "";
                args = "";
                installFile = "";

                // Adds sysnative to the path so servermanagercmd can be found from this process on
                // a 64-bit system.
                string cmd = @" $env:path =""$($env:path);$($env:systemroot)\sysnative""" + Environment.NewLine +
                           "servermanagercmd -install MSMQ-Server -allSubFeatures";

                Manager.Log.Verbose(string.Format("InstallMSMQ executing: '{0}'", cmd));

                // The script output is only logged; success is not checked on this path.
                string result = WelleTec.Tools.PowerShell.PowerShell.RunScript(cmd);

                Manager.Log.Verbose(string.Format("InstallMSMQ returned: '{0}'", result));

            }
            else if (Manager.Environment.Windows == WindowsVersion.Windows2012)
            {
                // Runs through an external 64-bit helper; the method returns early, so the service
                // check and SQL restart below are skipped.
                string script = "-install MSMQ-Server";
                Manager.Log.Verbose(string.Format("InstallMSMQ executing: '{0}'", script));

                //try to run power shell script on a 32bit machine if it's a 64bit os.
                Server2K8.PowershellPath = Manager.LocateSourceFile("PowerShellToolsx64.exe");
                string scriptResult = Server2K8.RunPowerShellScriptX64(script, Manager.Log);

                Manager.Log.Verbose(string.Format("InstallMSMQ '{0}' returned: '{1}'", script, scriptResult));

                return;

            }
            else
            {
                throw new InvalidOperationException(string.Format("Unsupported Windows version '{0}'.", Manager.Environment.Windows));
            }

            // Windows 2008 R2 already installed through PowerShell and has no install file or
            // program.
            if (Manager.Environment.Windows != WindowsVersion.Windows2008R2)
            {
                installFile = Manager.LocateSourceFile(installFile);
                // The unattend file is copied to a temporary path so the installer gets a local
                // file; it is deleted in finally even if installation fails.
                string tempFile = System.IO.Path.GetTempFileName();
                try
                {
                    System.IO.File.Copy(installFile, tempFile, true);
                    args = string.Format(args, tempFile);

                    //MSMQ install was causing a problem when we found a unk local sql instance.
                    //when we fount it we would atempt to stop it and stop all its dependent servicies to get to the server to install.
                    //Its no longer needed but we need to be able to restart it cleanly.
                    List<string> startedServers = SqlHelper.GetLocalInstances(true);

                    LaunchInstall(Name, intallProgram, args, 2053);   //2053 handles ERROR_SUCCESS_REBOOT_INITIATED (2053)
                    // The exit code alone is not trusted; the MSMQ service must exist afterwards
                    // or the task fails.
                    if (!Controller.ServiceExists(null, "MSMQ", false))
                        throw new Exception(string.Format(loc.Get("MSMQFailed", "{0} installation failed or was cancelled by the user."), Name));

                    SqlHelper.StartLocalServers(startedServers, TimeSpan.FromMinutes(1));
                }
                finally
                {
                    if (!string.IsNullOrEmpty(tempFile) && System.IO.File.Exists(tempFile))
                        WelleTec.Tools.IO.File.Delete(tempFile,true);
                }
            }
        }

        /// <summary>
        ///  Returns the pages that this task adds to a wizard for user input.
        /// </summary>
        /// <param name="sequence"></param>
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            return mySettings.Pages(sequence);
        }
        #endregion
    }
}
