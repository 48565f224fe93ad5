/*
 * Install task that removes a shortcut. The shortcut is described either by location,
 * subdirectory, target, arguments, name and description, or by an existing Shortcut object. Both
 * constructors pass their arguments straight to ShortcutTask.
 */
using System.Security.Principal;
using TaskWizard;
using WelleTec.Tools;
using static Fax.Installation.Shortcut;
using WelleTec.Install.Base;


namespace CommonInstall.Tasks
{
    /// <summary>
    /// Deletes a saved shortcut
    /// </summary>
    public class DeleteShortcut : ShortcutTask
    {

        #region Constructors

        public DeleteShortcut(ShortcutLocation location, string subdirectory, string targetPath, string arguments, string shortcutName, string shortcutDescription)
            : base(location, subdirectory, targetPath, arguments, shortcutName, shortcutDescription)
        {
        }

        public DeleteShortcut(Shortcut shortcut)
            : base(shortcut)
        {
        }

        #endregion
        #region Overrides

        /// <summary>
        /// The base OnRun runs first, then the inherited DeleteShortcut helper removes the shortcut
        /// and reports through the same feedback object.
        /// </summary>
        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            // Delete shortcuts
            this.DeleteShortcut(feedback);
        }

        #endregion

    
    }
}
