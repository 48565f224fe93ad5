/*
 * Base for tasks that create or delete one shortcut. A constructor either builds the Shortcut from
 * location, subdirectory, target, arguments, name and description, or takes a ready one. Both
 * protected methods report progress. Each builds the folder from the settings' program group,
 * joined with the shortcut's subdirectory when that is not empty. Each then calls the shortcut's
 * own create or delete.
 */
using System;


using WelleTec.Install.Base;
using WelleTec.Tools.Localization;
using System.IO;

namespace CommonInstall.Tasks
{
    public abstract class ShortcutTask : CommonInstallTask
    {
        static WelleTec.Tools.Localization.Localizer loc = new Localizer();
        private readonly Shortcut shortcut;
        
        

        public ShortcutTask(Fax.Installation.Shortcut.ShortcutLocation location, string subdirectory, string targetPath, string arguments, string shortcutName, string shortcutDescription)
        {
            shortcut = new Shortcut();
            shortcut.Location = location;
            shortcut.Subdirectory = subdirectory;
            shortcut.Arguments = arguments;
            shortcut.TargetPath = targetPath;
            shortcut.Name = shortcutName;
            shortcut.Description = shortcutDescription;
        }

        public ShortcutTask(Shortcut shortcut)
        {
            this.shortcut = shortcut;
        }

        protected void CreateShortcut(TaskWizard.ITaskFeedback feedback)
        {
            string message = loc.Get("Create.ProgressMessage", "Creating shortcut '{0}'");
            // The {0} placeholder receives the shortcut's name, so a shortcut named "Tools" shows
            // "Creating shortcut 'Tools'".
            feedback.Message = string.Format(message, shortcut.Name);
            // Only creation copies the install folder and Suid from settings; deletion uses
            // whatever the shortcut already holds.
            shortcut.InstallFolder = Manager.Settings.InstallFolder;
            shortcut.Suid = Manager.Settings.Suid;

            string subdirectory = Manager.Settings.ProgramGroup;
            // Example: program group "App" with subdirectory "Tools" gives "App\Tools"; an empty
            // subdirectory leaves just "App".
            if (shortcut.Subdirectory != String.Empty)
            {
                subdirectory = Path.Combine(Manager.Settings.ProgramGroup, shortcut.Subdirectory);
            }

            shortcut.CreateShortcut(subdirectory);
        }

        protected void DeleteShortcut(TaskWizard.ITaskFeedback feedback)
        {
            string message = loc.Get("Delete.ProgressMessage", "Deleting shortcut '{0}'");
            feedback.Message = string.Format(message, shortcut.Name);

            // Built the same way as in CreateShortcut, so deletion looks in the folder that
            // creation used while the program group setting is unchanged.
            string subdirectory = Manager.Settings.ProgramGroup;
            if (shortcut.Subdirectory != String.Empty)
            {
                subdirectory = Path.Combine(Manager.Settings.ProgramGroup, shortcut.Subdirectory);
            }
            
            shortcut.DeleteShortcut(subdirectory);
        }
    }
}
