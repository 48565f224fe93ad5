/*
 * Install task that launches a bundled redistributable when a product check fails. OnEvaluate
 * passes one GUID to MsiCheckTaskVerdict. Any verdict other than Complete records the installer
 * file name and a 150-second expected duration, and becomes Run. OnRun depends on that evaluation,
 * because installerFile is set only there.
 */
using System;
using WelleTec.Tools.Localization;
using TaskWizard;


namespace CommonInstall.Tasks
{
    public class InstallVSTO : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        #region Private Fields

        private string installerFile;
        /// <summary>
        /// Formatted into the display texts; Version(4,0) prints as 4.0, so with the default text
        /// the short name becomes "VSTO 4.0".
        /// </summary>
        private readonly Version minimumVersion = new Version(4,0);

        #endregion
        #region Contructor

        public InstallVSTO()
        {
            InternalUpdate();
        }

        private void InternalUpdate()
        {
            string nameFmt = loc.Get("Name", "Microsoft VSTO Tools {0}");
            Name = string.Format(nameFmt, minimumVersion);

            string shortNameFmt = loc.Get("ShortName", "VSTO {0}");
            ShortName = string.Format(shortNameFmt, minimumVersion);

            string descFmt = loc.Get("Description", "Install Microsoft VSTO Tools {0}.");
            Description = string.Format(descFmt, minimumVersion);
        }

        #endregion

        #region Overrides
        #region OnEvaluate

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = MsiCheckTaskVerdict(new Guid[] {                
                new Guid(@"{B143BE44-8723-315E-9413-011C55873C0E}")}); 

            if (verdict != TaskVerdict.Complete)
            {
                installerFile = "vstor_redist.exe";
                ExpectedRunDuration = System.TimeSpan.FromSeconds(150);
                verdict = TaskVerdict.Run;
            }
            return verdict;

        }
        #endregion
        #region OnRun

        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing VSTO Tools");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;

            // Passed unchanged to LaunchInstall; the doubled quotes in the verbatim string produce
            // a literal quoted "install /q /l" inside the argument line.
            string args = @"/q:a /c:""install /q /l""";
            string vstoInstaller = Manager.LocateSourceFile(installerFile);
            LaunchInstall(Name, vstoInstaller, args);

            // After the installer returns, a pending reboot stops the wizard with a reboot
            // exception instead of letting later tasks run.
            if (IsRebootRequired)
            {
                throw new TaskWizardRebootException(loc.Get("VSTORequiresReboot", "The VSTO Tools installer requires a reboot."));
            }
        }

        #endregion
        #endregion

    }
}
