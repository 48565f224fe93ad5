/*
 * Runs the base SQL Express install in upgrade mode over an existing server. OnRun turns on
 * unattended and upgrade, switches off integrated security and takes the sa password from the
 * admin entry of the saved connection settings. It derives the instance name from the server of a
 * new RfDbConnection before calling the base OnRun.
 */
using System.ServiceProcess;
using System.Data.SqlClient;

using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
namespace CommonInstall.Tasks
{
    public class InstallSqlExpressUpgrade : InstallSqlExpress
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        public InstallSqlExpressUpgrade()
        {
            Name = loc.Get("Name", "Upgrade MSDE to Microsoft SQL Server Express");
            ShortName = loc.Get("ShortName", "SQL Express (Upgrade)");
            Description = loc.Get("Description", "Upgrades an existing MSDE to SQL Express.");
        }

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            Unattended = true;
            Upgrade = true;
            IntegratedSecurity = false;
            SAPassword = Manager.Settings.SqlConnectionStringInfo.GetUserInfo(SqlConnectionStringRole.Admin).Password;

            var connection = new RfDbConnection(true);
            Instance = SqlHelper.ServerNameToInstanceName(connection.Server, true);

            base.OnRun(feedback);
        }
    }
}
