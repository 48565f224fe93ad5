using System;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// Checks if Microsoft Exchange 2007 or later is installed and provides a result.
    /// </summary>
    public class RequireExchange : InstallTask
    {
        #region Localization

        private static readonly Localizer Loc = new Localizer();
        /// <summary>
        /// This static field is shared by all instances. It holds the latest version found, or the
        /// "not found" text if none was found.
        /// </summary>
        private static string FoundVersion = Loc.Get("NotFound", "(not found)");

        #endregion // Localization

        private const string RegKeyName2007 = @"\HKLM\SOFTWARE\Microsoft\Exchange\V8.0\HubTransportRole";
        private const string RegKeyName2010 = @"\HKLM\SOFTWARE\Microsoft\ExchangeServer\V14\HubTransportRole";
        private const string RegKeyName2013 = @"\HKLM\SOFTWARE\Microsoft\ExchangeServer\V15\HubTransportRole";
        private const string RegValueName = "ConfiguredVersion";


        /// <summary>
        /// Instantiates a new instance of the required exchange for WelleTec install prerequisites.
        /// </summary>
        public RequireExchange()
        {
            Name = Loc.Get("Name", "Microsoft Exchange");
            ShortName = Loc.Get("ShortName", "Exchange");
            Description = Loc.Get("Description", "Microsoft Exchange with Hub Transport role is required.");
        }

        /// <summary>
        /// Returns a <see cref="TaskWizard.TaskVerdict"/> indicating if Microsoft Exchange 2007 or later is installed.
        /// </summary>
        /// <returns>A verdict on the prerequisite encapsulating Microsoft Exchange</returns>
        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            TaskWizard.TaskVerdict verdict;
            if (IsInstalled())
            {
                // On success, the task name is replaced by the found version text, for example
                // "Microsoft Exchange 2013".
                Name = FoundVersion;
                // When Exchange is found, " (x86)" is removed from the install folder path.
                if (Manager.Settings.InstallFolder.Contains(" (x86)"))
                {
                    Manager.Settings.InstallFolder = Manager.Settings.InstallFolder.Replace(" (x86)", "");
                }
                verdict = TaskWizard.TaskVerdict.Complete;
            }
            else
            {
                // Without this, the "not found" suffix would be added again on each evaluation,
                // because Name is overwritten in place.
                Name = string.Format("{0} {1}", Name, FoundVersion);
                UserMessage = Loc.Get("Message", "You must install Microsoft Exchange Server 2007 or later with the Hub Transport server role. For more information, see the WelleTec Installation Guide.");
                verdict = TaskWizard.TaskVerdict.RequiresUserAction;
            }

            return verdict;
        }

        /// <summary>
        /// Checks the registry to see if the Microsoft Exchange marker keys exist. If these are present it is assumed Exchange is installed and meets requirements.
        /// </summary>
        /// <returns><see langword="true"/> if Exchange is installed, <see langword="false"/> otherwise.</returns>
        public bool IsInstalled()
        {
            string exchange2007Keys = RegistryUtil.GetValue<string>(RegKeyName2007, RegValueName, string.Empty);
            string exchange2010Keys = RegistryUtil.GetValue<string>(RegKeyName2010, RegValueName, string.Empty);
            string exchange2013Keys = RegistryUtil.GetValue<string>(RegKeyName2013, RegValueName, string.Empty);

            // Checks run from oldest to newest, so when several versions are present the newest
            // one names FoundVersion.
            if (!string.IsNullOrEmpty(exchange2007Keys))
                FoundVersion = string.Format("{0} {1}", Loc.Get("Name", "Microsoft Exchange"), "2007");
            if (!string.IsNullOrEmpty(exchange2010Keys))
                FoundVersion = string.Format("{0} {1}", Loc.Get("Name", "Microsoft Exchange"), "2010");
            if (!string.IsNullOrEmpty(exchange2013Keys))
                FoundVersion = string.Format("{0} {1}", Loc.Get("Name", "Microsoft Exchange"), "2013");

            Manager.Log.Info(string.Format("{0} was found.", FoundVersion));
            return !String.IsNullOrEmpty(exchange2007Keys) || !string.IsNullOrEmpty(exchange2010Keys) || !string.IsNullOrEmpty(exchange2013Keys);
        }
    }
}
