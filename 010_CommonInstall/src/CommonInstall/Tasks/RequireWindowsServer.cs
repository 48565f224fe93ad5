/*
 * Blocks installation on workstations and on Windows versions older than 2008 by returning
 * Unsolvable. Workstations can pass the first check with the AllowWorkstation command-line switch.
 */
using WelleTec.Tools.Localization;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Text;

namespace CommonInstall.Tasks
{
	public class RequireWindowsServer : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();

		public RequireWindowsServer()
		{
			Name = loc.Get("Name", "Windows Server Operating System");
			ShortName = loc.Get("ShortName", "Windows Server OS");
			Description = loc.Get("Description", "Requires Windows Server 2008 or later.");
			UserMessage = loc.Get("UserMessage", "Windows Server 2008 or later is required.");
		}

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			TaskWizard.TaskVerdict value = TaskWizard.TaskVerdict.Complete;
			
			// The two checks are independent, and either one alone makes the verdict Unsolvable.
			if(Manager.Environment.IsWorkStation && !CommandLine.Contains(Manager.CommandLineArgs, "AllowWorkstation", false))
			{
				value = TaskWizard.TaskVerdict.Unsolvable;
			}
			
			// Relies on the WindowsVersion enum order, so every value ordered before Windows2008
			// fails.
			if(Manager.Environment.Windows < WindowsVersion.Windows2008)
			{
				value = TaskWizard.TaskVerdict.Unsolvable;
			}

			return value;
		}

		#endregion
	}
}
