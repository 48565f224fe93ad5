/*
 * Installs an operating-system update package through wusa.exe, but only on Windows 2008 and 2008
 * R2; every other version evaluates to Complete. OnRun chooses the package file by version and
 * bitness and launches it quietly without a restart. A launch failure is logged rather than
 * rethrown. The wizard is then stopped with a reboot exception if a reboot is pending.
 */
using WelleTec.Tools.Localization;
using System;
using TaskWizard;

namespace CommonInstall.Tasks
{
    public class RequireKB : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public RequireKB()
        {
            Name = loc.Get("Name", "Microsoft KB980368 for WelleTec Web API");
            ShortName = loc.Get("ShortName", "KB");
            Description = loc.Get("Description", "Microsoft KB980368 is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = TaskVerdict.Complete;
            if (Manager.Environment.Windows == WindowsVersion.Windows2008 || Manager.Environment.Windows == WindowsVersion.Windows2008R2)
            {
                verdict = TaskVerdict.Run;
            }
            return verdict;
        }
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft KB980368");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            int majwinversion;
            // Maps the Windows version to the minor digit in the file name; any other version
            // returns here without launching anything or checking for a reboot.
            switch (Manager.Environment.Windows)
            {
                case WindowsVersion.Windows2008:
                    majwinversion = 0;
                    break;
                case WindowsVersion.Windows2008R2:
                    majwinversion = 1;
                    break;
                default:
                    return;
            }
    
            // For example, 2008 R2 on a 64-bit system gives Windows6.1-KB980368-x64.msu, and 2008
            // on a 32-bit system gives Windows6.0-KB980368-x86.msu.
            string updateFile = string.Format(@"Windows6.{0}-KB980368-{1}.msu", majwinversion, Manager.Environment.Is64Bit ? "x64" : "x86");
            string args = "";
            string updateFilePath = Manager.LocateSourceFile(updateFile);
            args += string.Format(@"""{0}"" ", updateFilePath);
            args += string.Format(@"/quiet ");  // no ui
            args += string.Format(@"/norestart ");  // no restart
            // The located package path is already in the arguments, so updateFilePath now names
            // the program to launch. args reads "\"<path>\" /quiet /norestart " with a trailing
            // space.
            updateFilePath = @"wusa.exe";

            // The update is launched on 2008 and 2008 R2, then the reboot check runs.
            if (Manager.Environment.Windows == WindowsVersion.Windows2008 || Manager.Environment.Windows == WindowsVersion.Windows2008R2)
            {
                try
                {
                    LaunchInstall(Name, updateFilePath, args);
                }
                catch (Exception ex)
                {
                    // A failed launch is only logged, so the task does not fail here and the
                    // reboot check below still runs.
                    Manager.Log.Error(string.Format("LaunchInstall:Exception error {0}.  Unable to install update '{1}'.", ex.Message, updateFile));
                }
            }
            if (IsRebootRequired)
            {
                throw new TaskWizardRebootException(loc.Get("WinInstallRequiresReboot", "The Windows Installer requires a reboot."));
            }
        }
    }
}
