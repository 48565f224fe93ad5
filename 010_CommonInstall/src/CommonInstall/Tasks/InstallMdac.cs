/*
 * Installs MDAC when the registry shows none or an older one. OnEvaluate reads the FullInstallVer
 * string and picks Complete or Run from its first two dot-separated numbers. It also sets a
 * 60-second expected duration. OnRun then reports progress and starts mdac_typ.exe from the
 * install source through LaunchInstall, adding quiet switches when the manager's settings are
 * unattended.
 */
using System;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class InstallMdac : InstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        #region Constants

        private const string regKeyName = @"\HKLM\Software\Microsoft\DataAccess";
        private const string regValueName = "FullInstallVer";

        /// <summary>
        /// Used only to format the display strings, where Version(2, 8) prints as "2.8". OnEvaluate
        /// compares against its own literals, not this field.
        /// </summary>
        private readonly Version minimumVersion = new Version(2, 8);

        #endregion // Constants

        #region Constructors

        public InstallMdac()
        {
            string namePattern = loc.Get("Name", "Microsoft Data Access Components (MDAC) {0}");
            Name = string.Format(namePattern, minimumVersion);

            string shortNamePattern = loc.Get("ShortName", "MDAC {0}");
            ShortName = string.Format(shortNamePattern, minimumVersion);

            string descriptionPattern = loc.Get("Description", "Install Microsoft Data Access Components (MDAC) {0}.");
            Description = string.Format(descriptionPattern, minimumVersion);
        }

        #endregion // Constructors

        #region OnEvaluate Method

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
			// The empty-string default makes an absent value take the Run branch.
			string mdacVersion = RegistryUtil.GetValue<string>(regKeyName, regValueName, string.Empty);
            TaskWizard.TaskVerdict verdict;
			if (!string.IsNullOrEmpty(mdacVersion))
			{
				string[] versionSegments = mdacVersion.Split(new char[] { '.' });

				// A value with no dot throws IndexOutOfRangeException at index 1. A non-numeric
				// segment throws FormatException from Convert.ToInt32.
				int major = Convert.ToInt32(versionSegments[0]);
				int minor = Convert.ToInt32(versionSegments[1]);
				
				// Worked cases: "3.0" gives Complete, "2.81.1117.0" gives Complete, and "2.5"
				// gives Run.
				if (major > 2)
				{
					verdict = TaskWizard.TaskVerdict.Complete;
				}
				else if (major == 2 && minor > 80)
				{
					verdict = TaskWizard.TaskVerdict.Complete;
				}
                else
                {
                    verdict = TaskWizard.TaskVerdict.Run;
                }
			}
			else
			{
                verdict = TaskWizard.TaskVerdict.Run;
			}

			
		    // Set whatever the verdict is. OnRun copies it into the feedback progress.
		    ExpectedRunDuration = TimeSpan.FromSeconds(60);

            return verdict;
        }

        #endregion // OnEvaluate Method

        #region OnRun Method

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Data Access Components (MDAC) 2.8");
            feedback.Progress.ExpectedDuration = this.ExpectedRunDuration;

            // Unattended gives /Q:A /C:"dasetup /Q". Otherwise the result is /C:"dasetup".
            string args = string.Format(@"{0}/C:""dasetup{1}""",
                Manager.Settings.Unattended ? @"/Q:A " : string.Empty,
                Manager.Settings.Unattended ? @" /Q" : string.Empty);
            string exeFile = Manager.LocateSourceFile("mdac_typ.exe");

            // No exit codes are passed to ignore, so any code other than success, reboot-required
            // or user-exit ends in an exception.
            LaunchInstall(Name, exeFile, args);
        }

        #endregion // OnRun Method

    }
}
