/*
 * Shortcut task whose run step deletes the shortcut it describes after the base run logic. Both
 * constructors pass straight to ShortcutTask: one takes the separate location, path and name
 * values, the other an existing Shortcut.
 */
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class RemoveShortcut : ShortcutTask
	{
		private static readonly Localizer loc = new Localizer();

		public RemoveShortcut(Fax.Installation.Shortcut.ShortcutLocation location, string subdirectory, string targetPath, string arguments, string shortcutName, string shortcutDescription)
			: base(location, subdirectory, targetPath, arguments, shortcutName, shortcutDescription)
		{
		}

		public RemoveShortcut(Shortcut shortcut)
			: base(shortcut)
		{

		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);
			// Deletion comes after base.OnRun, so the base step runs first.
			this.DeleteShortcut (feedback);
		}
	}
}
