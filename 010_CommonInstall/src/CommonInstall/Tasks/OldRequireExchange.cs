using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class OldRequireExchange : InstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        /// <summary>
        /// Both service keys must exist for Exchange to count as installed. The check only looks
        /// for the keys and does not read any version value.
        /// </summary>
        private const string regKey1_EX2003 = @"\HKLM\SYSTEM\CurrentControlSet\Services\MsExchangeIS";
        private const string regKey2_EX2003 = @"\HKLM\SYSTEM\CurrentControlSet\Services\MsExchangeTransport";

        public OldRequireExchange()
        {
            Name = loc.Get("Name", "Microsoft Exchange");
            ShortName = loc.Get("ShortName", "Exchange 2003");
            Description = loc.Get("Description", "Microsoft Exchange Server 2003 is required");
        }

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            TaskWizard.TaskVerdict verdict;
            if (IsInstalled())
            {
                verdict = TaskWizard.TaskVerdict.Complete;
            }
            else
            {
                UserMessage = loc.Get("Message", "You must install Microsoft Exchange Server 2003. For more information, see the WelleTec Installation Guide.");
                verdict = TaskWizard.TaskVerdict.RequiresUserAction;
            }

            return verdict;
        }

        /// <summary>
        /// Checks the registry to see if the Microsoft Exchange marker keys exist. If these are present it is assumed Exchange is installed and meets requirements
        /// </summary>
        /// <returns>True if Exchange is installed, false otherwise</returns>
        public static bool IsInstalled()
        {
            return RegistryUtil.Exists(regKey1_EX2003) && RegistryUtil.Exists(regKey2_EX2003);
        }
    }
}
