/*
 * Base for tasks that install a product. While the verdict is Run it shows a "must install"
 * status. It starts installer executables and turns their exit codes into a reboot flag or
 * exceptions. It also offers an MSI product-state check for subclasses to use in OnEvaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaskWizard;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;

namespace CommonInstall.Tasks
{
    public abstract class InstallTask : CommonInstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();
        public static string DefaultRunInstallText = loc.Get("DefaultRunInstallText", "Must Install");

        #endregion // Localization

        /// <summary>
        /// Passed to Manager.Launch on every install this class starts.
        /// </summary>
        private const int InstallFailureExitCode = 1603;

        #region Constructors

        protected InstallTask() {}

        #endregion // Constructors

        #region Status Text

        public override string StatusText
        {
            get
            {
                // Only Run gets the "Must Install" text. Every other verdict uses the base status
                // text.
                switch (Verdict)
                {
                    case TaskVerdict.Run:
                        return DefaultRunInstallText;
                }

                return base.StatusText;
            }
        }

        #endregion // Status Text

        #region Protected Methods

        /// <summary>
        /// Outcome by exit code. Reboot-required logs and sets IsRebootRequired without throwing.
        /// User-exit throws UserCancelledException. Success returns. Any other code throws a plain
        /// Exception unless it appears in exitCodesToIgnore. Example: with exitCodesToIgnore = {5},
        /// exit code 5 returns quietly and exit code 6 throws.
        /// </summary>
        protected void LaunchInstall(string friendlyName, string exe, string args, params int[] exitCodesToIgnore)
        {
            int exitCode = Manager.Launch(friendlyName, exe, args, InstallFailureExitCode);

            if (exitCode == Fax.Win32.ErrorCode.SuccessRebootRequired)
            {
                Manager.Log.Info(string.Format("The {0} install completed and requires a reboot.", friendlyName));
                IsRebootRequired = true;
            }
            else if (exitCode == Fax.Win32.ErrorCode.InstallUserExit)
            {
                throw new UserCancelledException(
                    string.Format(loc.Get("InstallCancelled", 
                        "The {0} install was cancelled by the user."), friendlyName)
                );
            }
            else
            if (exitCode != Fax.Win32.ErrorCode.Success)
            {
                bool ignoredError = false;
                // A linear scan; an empty exitCodesToIgnore leaves ignoredError false.
                foreach (int ignore in exitCodesToIgnore)
                {
                    if (ignore == exitCode)
                    {
                        ignoredError = true;
                        break;
                    }
                }

                if (!ignoredError)
                {
                    throw new Exception(
                        string.Format(loc.Get("InstallError", "An error occurred during the {0} install (exit code was {1})."),
                        friendlyName, exitCode));
                }
            }
        }

        /// <summary>
        /// Gives Complete if any GUID reports InstalledForCurrentUser, otherwise Unsolvable. It
        /// never returns Run. With no GUIDs, Any is false and the result is Unsolvable. Any stops
        /// querying at the first match, and the helper is disposed when the using block ends.
        /// </summary>
        protected static TaskVerdict MsiCheckTaskVerdict(params Guid[] productGuids)
        {
            TaskVerdict verdict = TaskVerdict.Unsolvable;
            using (MsiHelper helper = MsiHelper.Instance)
            {
                if (productGuids.Select((x) => helper.QueryProductState(x)).Any(
                    (x) => x == MsiProductState.InstalledForCurrentUser))
                {
                    verdict = TaskVerdict.Complete;
                }
            }

            return verdict;
        }

        #endregion // Protected Methods

    }
}
