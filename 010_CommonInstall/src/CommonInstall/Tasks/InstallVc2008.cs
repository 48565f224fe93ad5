/*
 * Install task for a runtime redistributable. Evaluation returns Run unless MsiCheckTaskVerdict
 * reports Complete for the four listed GUIDs; any other verdict it gives becomes Run. The run step
 * locates the bundled x86 package and launches it with a single quiet switch.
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
    public class InstallVc2008 : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public InstallVc2008()
        {
            Name = loc.Get("Name", "Microsoft Visual C++ 2008 Runtime Components");
            ShortName = loc.Get("ShortName", "C++ 2008 Runtime");
            Description = loc.Get("Description", "Microsoft Visual C++ 2008 Runtime Components is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = MsiCheckTaskVerdict(new Guid[] {                
                new Guid(@"{1F1C2DFC-2D24-3E06-BCB8-725134ADF989}"),
                new Guid(@"{9A25302D-30C0-39D9-BD6F-21E6EC160475}"),
                new Guid(@"{B7E38540-E355-3503-AFD7-635B2F2F76E1}"),
                new Guid(@"{9BE518E6-ECC6-35A9-88E4-87755C07200F}")});

            if (verdict != TaskVerdict.Complete)
            {
                verdict = TaskVerdict.Run;
            }
            // Set on every evaluation, whether or not the task will run; OnRun hands this
            // 15-second estimate to the progress display.
            ExpectedRunDuration = System.TimeSpan.FromSeconds(15);
            return verdict;
        }
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Visual C++ 2008 Runtime Components");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;
            
            // string.Format with no placeholders simply yields "/q", the only argument given to
            // the installer.
            string VSargument = string.Format(@"/q");
            // The manager resolves the bundled file name to a path, and the package is launched
            // under the task's Name.
            string dotNetgInstaller = Manager.LocateSourceFile("VS2008_vcredist_x86.exe");
            LaunchInstall(Name, dotNetgInstaller, VSargument);

        }

    }

}
