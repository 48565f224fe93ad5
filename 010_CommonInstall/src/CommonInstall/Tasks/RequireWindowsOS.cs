/*
 * Blocks installation as Unsolvable unless the environment's real product is one of four listed
 * Windows products. It never installs anything. The user message is prepared in the constructor.
 */
using System;
using System.Linq;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class RequireWindowsOS : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();

		public RequireWindowsOS()
		{
			Name = loc.Get ("Name", "Windows Operating System");
			ShortName = loc.Get ("ShortName", "Windows OS");
			Description = loc.Get("Description", "Requires a Windows Operating System. Server: 2008 or later, Client: Windows 7 or later.");
			UserMessage = loc.Get ("UserMessage", "Windows Operating System of Windows 7 or later is required.");
		}

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			TaskWizard.TaskVerdict value = TaskWizard.TaskVerdict.Complete;
			// Membership is tested with Enumerable.Contains. Any product outside these four gives
			// Unsolvable, and there is no version comparison.
			WindowsProduct[] list = { WindowsProduct.Windows2008Server, WindowsProduct.Windows2012Server, 
												WindowsProduct.Windows8, WindowsProduct.WindowsVista };

			if (!list.Contains(Manager.Environment.RealProduct))
			{
				value = TaskWizard.TaskVerdict.Unsolvable;
			}
			return value;
		}

		#endregion

	}
}
