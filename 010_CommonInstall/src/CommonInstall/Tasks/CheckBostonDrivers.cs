/*
 * Install task whose evaluation always returns Complete, so it has no run step; the constructor
 * only sets the localized name, short name and description shown to the user.
 */
using TaskWizard;

using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    public class CheckBostonDrivers : InstallTask
    {
        private static readonly Localizer loc = new Localizer();
        public CheckBostonDrivers()
        {
            Name = loc.Get("Name", "Dialogic Boston Drivers");
            ShortName = loc.Get("ShortName", "BOSTON");
            Description = loc.Get("Description", "Dialogic Boston Drivers checked");
        }

        protected override TaskVerdict OnEvaluate()
        {
            return TaskVerdict.Complete;
        }
    }
}
