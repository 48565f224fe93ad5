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
    public class InstallVc2010 : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public InstallVc2010()
        {
            Name = loc.Get("Name", "Microsoft Visual C++ 2010 Runtime Components");
            ShortName = loc.Get("ShortName", "C++ 2010 Runtime");
            Description = loc.Get("Description", "Microsoft Visual C++ 2010 Runtime Components is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = MsiCheckTaskVerdict(new Guid[] {                
                new Guid(@"{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}"),
                new Guid(@"{5D9ED403-94DE-3BA0-B1D6-71F4BDA412E6}")});

            if (verdict != TaskVerdict.Complete)
            {
                verdict = TaskVerdict.Run;
            }
            // Set on every evaluation, not only when the task will run; OnRun copies the 15-second
            // value to the progress display.
            ExpectedRunDuration = System.TimeSpan.FromSeconds(15);
            return verdict;
        }
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Visual C++ 2010 Runtime Components");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            // string.Format without placeholders just returns "/q", the sole installer argument.
            string VSargument = string.Format(@"/q");
            // Only the bundled file name is passed in; the manager finds the file's location.
            string dotNetgInstaller = Manager.LocateSourceFile("VS2010_vcredist_x86.exe");
            LaunchInstall(Name, dotNetgInstaller, VSargument);

        }

    }

}
