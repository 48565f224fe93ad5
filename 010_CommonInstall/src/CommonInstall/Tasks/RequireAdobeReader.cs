/*
 * Prerequisite check that only tests one registry path. When the key is missing, the task sets a
 * message and returns RequiresUserAction; it has no install step. IsInstalled is public and
 * static, so other code can run the same test without creating a task.
 */
using TaskWizard;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class RequireAdobeReader : InstallTask
    {

        /// <summary>
        /// Only this exact versioned key is tested, so a key for any other version does not satisfy
        /// the check.
        /// </summary>
        private const string AdobeReaderInstall = @"\HKLM\SOFTWARE\Adobe\Acrobat Reader\11.0\InstallPath";
        private static readonly Localizer loc = new Localizer();
        public RequireAdobeReader()
        {
            Name = loc.Get("Name", "AdobeReader");
            ShortName = loc.Get("ShortName", "AdobeReader");
            Description = loc.Get("Description", "Adobe Reader Required");
        }

        protected override TaskVerdict OnEvaluate()
        {
            // The path is logged before the check, so the log shows which key decided the verdict.
            Manager.Log.Info(string.Format("Checking for: {0}.", AdobeReaderInstall));
            TaskVerdict verdict;
            if (IsInstalled())
            {
                verdict = TaskVerdict.Complete;
            }
            else
            {
                UserMessage = loc.Get("Message", "You must install Adobe Reader 11.x.");
                verdict = TaskVerdict.RequiresUserAction;
            }
            return verdict;
        }

        public static bool IsInstalled()
        {
            return RegistryUtil.Exists(AdobeReaderInstall);
        }
    }
}
