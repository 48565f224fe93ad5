/*
 * Blocks the install on 64-bit Windows. OnEvaluate gives Unsolvable when the manager's environment
 * is 64-bit and Complete otherwise. The message shown is set once in the constructor.
 */
using WelleTec.Tools.Localization;
using System;
namespace CommonInstall.Tasks
{
    public class RequireWindows32bit : CommonInstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        public RequireWindows32bit()
        {
            this.Name = loc.Get("Name", "Windows 32-bit Operating System");
            this.ShortName = loc.Get("ShortName", "Windows 32-bit OS");
            this.UserMessage = loc.Get("UserMessage", "A 32-bit version of Windows is required.");
        }

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            return Manager.Environment.Is64Bit
                ? TaskWizard.TaskVerdict.Unsolvable
                : TaskWizard.TaskVerdict.Complete;
        }
    }
}
