/*
 * Sets up a SQL Express install variant. Its run forces integrated security and the default
 * instance, then hands control to the inherited install logic.
 */
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    public class InstallSqlExpressCustom : InstallSqlExpress
    {
        public const string ConnectionString = "";

        static WelleTec.Tools.Localization.Localizer loc = new Localizer();

        public InstallSqlExpressCustom()
        {
            this.Name = loc.Get("Name", "Microsoft SQL Server Express (Custom)");
            this.ShortName = loc.Get("ShortName", "SQL Express (Custom)");
            this.Description = loc.Get("Description", "Launches the SQL Express installer with the user having full control over the install options.");
        }

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            // Both values are set before base.OnRun so the base install reads them.
            this.IntegratedSecurity = true;
            this.Instance = DefaultInstance;

            base.OnRun(feedback);
        }
    }
}
