/*
 * Checks for an Exchange 2007 Hub Transport role by reading a registry value. Evaluation returns
 * Complete when the value is found. Otherwise it sets a user message and returns
 * RequiresUserAction, so setup waits for the user.
 */
using System.Xml.Serialization;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using TaskWizard;

namespace CommonInstall.Tasks
{
	/// <summary>
	/// Requires Exchange 2007 with the HubTransport role to be installed.
	/// </summary>
	public class RequireExchange2007 : InstallTask
	{
		private static readonly Localizer loc = new Localizer();
		private const string regKeyName = "\\HKLM\\SOFTWARE\\Microsoft\\Exchange\\V8.0\\HubTransportRole";
		private const string regValueName = "ConfiguredVersion";

		public RequireExchange2007() : base()
		{
			Name = loc.Get("Name", "Microsoft Exchange 2007");
			ShortName = loc.Get("ShortName", "Exchange 2007");
            Description = loc.Get("Description", "Microsoft Exchange 2007 with Hub Transport role is required.");
		}

		protected override TaskVerdict OnEvaluate()
		{
			TaskVerdict verdict;

			if (IsInstalled())
			{
				verdict = TaskVerdict.Complete;
			}
			else
			{
				UserMessage = loc.Get("Message", "You must install Microsoft Exchange Server 2007 with the Hub Transport server role. For more information, see the WelleTec Installation Guide.");
				verdict = TaskVerdict.RequiresUserAction;
			}

			return verdict;
		}

		public static bool IsInstalled()
		{
			// The role counts as installed only when ConfiguredVersion holds a non-empty string.
			// If the value is missing, the string.Empty default applies and the check fails.
			return (!string.IsNullOrEmpty(RegistryUtil.GetValue<string>(regKeyName, regValueName, string.Empty)));
		}

	}
}
