/*
 * Creates a shortcut when run. Both constructors hand their data to the ShortcutTask base. OnRun
 * runs the base step first and then calls CreateShortcut with the same feedback object.
 */
using static Fax.Installation.Shortcut;
using TaskWizard;

namespace CommonInstall.Tasks
{
    public class CreateShortcut : ShortcutTask
    {
        public CreateShortcut(ShortcutLocation location, string subdirectory, string targetPath,
            string arguments, string shortcutName, string shortcutDescription)
            : base(location, subdirectory, targetPath, arguments, shortcutName, shortcutDescription)
        {}

        public CreateShortcut(WelleTec.Install.Base.Shortcut shortcut)
            : base(shortcut)
        {}

        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            CreateShortcut(feedback);
        }
    }
}
