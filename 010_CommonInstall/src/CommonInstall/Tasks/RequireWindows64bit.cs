using System;
using TaskWizard;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    /// <summary>
    /// Requires a 64-bit OS.
    /// </summary>
    public class RequireWindows64bit : CommonInstallTask
    {
        static readonly Localizer loc = new Localizer();

        #region Construction

        /// <summary>
        /// Initializes a new instance of <see cref="RequireWindows64bit"/>.
        /// </summary>
        public RequireWindows64bit()
        {
            Name = loc.Get("Name", "Windows 64-bit Operating System");
            ShortName = loc.Get("ShortName", "Windows 64-bit OS");
            UserMessage = loc.Get("UserMessage", "A 64-bit version of Windows is required.");
        }

        #endregion

        #region Behaviors

        /// <summary>
        /// Evaluate our environment.
        /// </summary>
        /// <returns></returns>
        protected override TaskVerdict OnEvaluate()
        {
            if (!Manager.Environment.Is64Bit)
            {
                // Nothing can fix a 32-bit system, so setup cannot continue.
                return TaskVerdict.Unsolvable;
            }

            return TaskVerdict.Complete;
        }
        #endregion
    }
}
