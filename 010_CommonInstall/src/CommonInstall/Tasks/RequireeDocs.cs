/*
 * Prerequisite check that passes only when one registry key exists. Otherwise it sets a user
 * message and returns RequiresUserAction; there is no install step. IsInstalled is public and
 * static, so the same test is available without creating a task.
 */
using TaskWizard;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class RequireeDocs : InstallTask
    {

        private const string HummingbirdInstall = @"\HKLM\SOFTWARE\Hummingbird\PowerDOCS";
        private static readonly Localizer loc = new Localizer();
        public RequireeDocs()
        {
            Name = loc.Get("Name", "eDOCS");
            ShortName = loc.Get("ShortName", "eDOCS");
            Description = loc.Get("Description", "eDOCS Required");
        }

        protected override TaskVerdict OnEvaluate()
        {
            // The key is logged before it is checked, so the log records which path decided the
            // verdict.
            Manager.Log.Info(string.Format("Checking for: {0}.", HummingbirdInstall));
            TaskVerdict verdict;
            if (IsInstalled())
            {
                verdict = TaskVerdict.Complete;
            }
            else
            {
                UserMessage = loc.Get("Message", "You must install eDOCS.");
                verdict = TaskVerdict.RequiresUserAction;
            }
            return verdict;
        }

        public static bool IsInstalled()
        {
            return RegistryUtil.Exists(HummingbirdInstall);
        }
    }
}
