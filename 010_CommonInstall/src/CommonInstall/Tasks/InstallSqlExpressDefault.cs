/*
 * Prepares the base SQL Express install for a typical setup. OnRun fixes unattended mode, Windows
 * authentication and an instance named after DefaultDatabaseName, then hands over to the base
 * OnRun. GetConnectionString builds a connection string for that same instance on this machine.
 */
using System;
using System.ServiceProcess;
using System.Data.SqlClient;

using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
namespace CommonInstall.Tasks
{
    public class InstallSqlExpressDefault : InstallSqlExpress
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        public const string DefaultDatabaseName = "WelleTec";

        public InstallSqlExpressDefault()
        {
            Name = loc.Get("Name", "Microsoft SQL Server Express (Typical)");
            ShortName = loc.Get("ShortName", "SQL Express (Typical)");
            Description = loc.Get("Description", "Installs SQL Express using the typical WelleTec options.");
        }

        /// <summary>
        /// Example: on a machine named SRV1 this gives Data Source=SRV1\WelleTec with integrated
        /// security. A true argument adds Initial Catalog=WelleTec.
        /// </summary>
        public static string GetConnectionString(bool includeDefaultDatabaseName)
        {
            var builder = new SqlConnectionStringBuilder();

            builder.DataSource = System.Environment.MachineName + @"\WelleTec";
            builder.IntegratedSecurity = useIntegratedSecurity;
            if (includeDefaultDatabaseName)
                builder.InitialCatalog = DefaultDatabaseName;

            return builder.ConnectionString;
        }

        #region OnRun Method

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            Unattended = true;
            IntegratedSecurity = useIntegratedSecurity;
            // Uses the same name as the instance part of GetConnectionString's data source, so the
            // two stay in step.
            Instance = DefaultDatabaseName;

            base.OnRun(feedback);
        }

        #endregion // OnRun Method

        /// <summary>
        /// This one constant feeds both the install settings and the connection string, so their
        /// authentication choice matches.
        /// </summary>
        private const bool useIntegratedSecurity = true;

    }
}
