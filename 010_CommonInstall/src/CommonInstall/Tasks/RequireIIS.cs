/*
 * Checks that IIS 6 or later is present by reading the W3SVC MajorVersion registry value. The
 * verdict is only ever Complete or RequiresUserAction, with a message telling the user what to
 * install.
 */
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class RequireIIS : InstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        private const string regKeyName = @"\HKLM\SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
        private const string regValueName = "MajorVersion";


        public RequireIIS()
        {
            Name = loc.Get("Name", "Microsoft Internet Information Server");
            ShortName = loc.Get("ShortName", "IIS");
            Description = loc.Get("Description", "Microsoft Internet Information Server (IIS) is required.");
        }

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            // With the 0 default, a missing value falls below the minimum. Examples: MajorVersion
            // 7 gives Complete, and 5 or absent gives RequiresUserAction.
            int iisVersion = RegistryUtil.GetValue<int>(regKeyName, regValueName, 0);
            const int minimumSupportedVersion = 6;
            TaskWizard.TaskVerdict verdict;
            if (iisVersion >= minimumSupportedVersion)
            {
                verdict = TaskWizard.TaskVerdict.Complete;
            }
            else
            {
                UserMessage = loc.Get("Message", "You must install Microsoft Internet Information Server (version 6.0 or greater). For more information, see the WelleTec Installation Guide.");
                verdict = TaskWizard.TaskVerdict.RequiresUserAction;
            }

            return verdict;
        }

    }
}
