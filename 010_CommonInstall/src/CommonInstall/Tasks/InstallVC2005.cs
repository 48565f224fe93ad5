using System;
using TaskWizard;
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// VC++ Runtime 2005.
    /// </summary>
    /// <remarks>
    /// We're using VC++ 2005 because our unmanaged code (now) requires it.
    /// </remarks>
    public class InstallVc2005 : InstallTask
    {
        static readonly Localizer loc = new Localizer();
        #region Construction

        /// <summary>
        /// Initializes a new instance of <see cref="InstallVc2005"/>.
        /// </summary>
        public InstallVc2005()
        {
            Name = loc.Get("Name", "Microsoft Visual C++ 2005 Runtime Components");
            ShortName = loc.Get("ShortName", "C++ 2005 Runtime");
            Description = loc.Get("Description", "Microsoft Visual C++ 2005 Runtime Components is required.");
        }

        #endregion

        #region Behaviors

        /// <summary>
        /// Evaluate our environment.
        /// </summary>
        protected override TaskVerdict OnEvaluate()
        {
            //we'll check via msi
            TaskVerdict verdict = MsiCheckTaskVerdict(new Guid("{710F4C1C-CC18-4C49-8CBF-51240C89A1A2}"));
            // Any verdict other than Complete, including ones needing the user, becomes Run so the
            // runtime is always installed when not found.
            if (verdict != TaskVerdict.Complete)
                verdict = TaskVerdict.Run;
            ExpectedRunDuration = TimeSpan.FromSeconds(15);
            return verdict;
        }

        /// <summary>
        /// Run this task.
        /// </summary>
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Visual C++ 2005 Runtime Components");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            // The 32-bit runtime is installed on every system.
            string setupFile = Manager.LocateSourceFile("vcredist_x86.exe");
            LaunchInstall(Name, setupFile,
                "/q:a /c:\"msiexec /i vcredist.msi /qn\"");   
        }

        #endregion
    }

 
}
