/*
 * Install task for a runtime redistributable: evaluation asks MsiCheckTaskVerdict about two GUIDs,
 * and any result other than Complete becomes Run. The run step launches the bundled x86 package
 * quietly and does not check for a reboot afterwards.
 */
using System;
using System.Security.Principal;
using System.ServiceProcess;

using TaskWizard;
using Microsoft.Win32;
using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class InstallVc2012 : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public InstallVc2012()
        {
            Name = loc.Get("Name", "Microsoft Visual C++ 2012 Runtime Components");
            ShortName = loc.Get("ShortName", "C++ 2012 Runtime");
            Description = loc.Get("Description", "Microsoft Visual C++ 2012 Runtime Components is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = MsiCheckTaskVerdict(new Guid[] {                
                new Guid(@"{E824E81C-80A4-3DFF-B5F9-4842A9FF5F7F}"),
                new Guid(@"{B175520C-86A2-35A7-8619-86DC379688B9}")});

            if (verdict != TaskVerdict.Complete)
            {
                verdict = TaskVerdict.Run;
            }
            // Assigned on every evaluation, whatever the verdict; OnRun passes this 15-second
            // figure to the progress display.
            ExpectedRunDuration = System.TimeSpan.FromSeconds(15);
            return verdict;
        }
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Visual C++ 2012 Runtime Components");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            // With no placeholders, string.Format returns "/q" unchanged, the only argument passed
            // to the package.
            string VSargument = string.Format(@"/q");
            // Only the bundled file name is given; the manager finds its location before the
            // launch.
            string dotNetgInstaller = Manager.LocateSourceFile("VS2012_vcredist_x86.exe");
            LaunchInstall(Name, dotNetgInstaller, VSargument);

        }

    }

}
