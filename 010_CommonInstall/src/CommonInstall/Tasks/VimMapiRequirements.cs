/*
 * Marks the environment Unsolvable for VIM and MAPI print drivers when Windows is 2008 or later in
 * the WindowsVersion order, or when it is 64-bit. Otherwise it is Complete, and it never installs
 * anything.
 */
using System;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class VimMapiRequirements : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();

		public VimMapiRequirements()
		{
			Name = loc.Get("Name", "VIM and MAPI require Windows XP 32-bit.");
			ShortName = loc.Get("ShortName", "Windows XP 32-bit");
			Description = loc.Get("Description", "VIM and MAPI print drivers are only supported on Windows XP 32-bit.");
			UserMessage = loc.Get("UserMessage", "VIM and MAPI print drivers are only supported on Windows XP 32-bit.");
		}

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			TaskWizard.TaskVerdict value = TaskWizard.TaskVerdict.Complete;

			// Example: a 64-bit system with an older Windows is Unsolvable because of bitness
			// alone.
			if(Manager.Environment.Windows >= WindowsVersion.Windows2008 || Manager.Environment.Is64Bit)
			{
				value = TaskWizard.TaskVerdict.Unsolvable;
			}
			return value;
		}

		#endregion
	}
}
