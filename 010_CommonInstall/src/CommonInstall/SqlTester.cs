/*
 * Checks whether a SQL connection string can be opened, and optionally whether the login holds a
 * set of statement permissions, while a WorkMonitor shows progress. Each public test method first
 * passes its feature flags through the manager. It then packs the connection string, credentials,
 * probe service location and required permissions into TryConnectArgs. The monitor runs TryConnect
 * with those arguments under the manager's total SQL time. TryConnect connects in one of three
 * ways: directly as the running process, through the probe service for service accounts, or by
 * impersonating a named user. The result comes back as a TryConnectResult, and the public methods
 * return its connected flag.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Security;
using WelleTec.Tools.Service;
using ProbeService = WelleTec.Tools.Service.ProbeService;
using WelleTec.Tools.UI;

namespace CommonInstall
{
    public class SqlTester
    {
        public SqlTester(CommonInstallManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Tests a connection to one database, so the error text names that database. The
        /// three-argument TryConnectArgs constructor sets required permissions to zero, so only the
        /// open is checked.
        /// </summary>
        public bool TestDatabaseConnection(string connectionString, ServiceCredentials integratedSecurityUser, WorkMonitorFeatures workFeatures)
        {
            workFeatures = manager.FixWorkMonitorFeatures(workFeatures);
            var monitor = new WorkMonitor<TryConnectArgs, TryConnectResult>();
            string workTitle = loc.Get("TestDatabaseConnectionTitle", "Connecting To Database");
            string errorTitle = loc.Get("TestDatabaseConnectionErrorTitle", "Unable To Connect");
            string errorText = loc.Get("TestDatabaseConnectionErrorText", "Unable to connect to database '{0}':\n\n{1}");
            string unknown = loc.Get("NoDatabaseName", "<no database name>");
            // Fills in only the database name and passes a literal {0} as the second argument, so
            // the text keeps a placeholder for the monitor's error detail. For a string naming
            // database Db1 the result is "Unable to connect to database 'Db1':\n\n{0}". When no
            // name is found, the localized no-name text takes its place.
            errorText = string.Format(errorText, SqlHelper.ExtractDatabaseName(connectionString, unknown), @"{0}");
            var result = monitor.Run(TryConnect, new TryConnectArgs(connectionString, integratedSecurityUser, manager.GetProbeServiceLocation()), manager.SqlOperationTotalTime, manager.ShowMessageBox, manager.MainForm, workTitle, errorTitle, errorText, workFeatures);
            return result.connected;
        }
        /// <summary>
        /// Server-level connection test only: TryConnectArgs gets zero required permissions, so
        /// TryConnecting never queries permissions on this path.
        /// </summary>
        public bool TestSqlServerConnection(string connectionString, ServiceCredentials integratedSecurityUser, WorkMonitorFeatures workFeatures)
        {
            workFeatures = manager.FixWorkMonitorFeatures(workFeatures);
            return TestSqlServerConnection(new TryConnectArgs(connectionString, integratedSecurityUser, manager.GetProbeServiceLocation()), workFeatures).connected;
        }
        /// <summary>
        /// Opens a connection, then compares the permissions read back with requiredPermissions,
        /// and returns true only when both succeed. A failed permission demand shows a message box,
        /// throws, or both, depending on whether ErrorMessage and ThrowException are set; with both
        /// set, the message box appears before the throw.
        /// </summary>
        [CLSCompliant(false)]
        public bool TestSqlServerConnection(string connectionString,
        SqlStatementPermissions requiredPermissions,
        ServiceCredentials integratedSecurityCredentials,
        WorkMonitorFeatures workFeatures)
        {
            workFeatures = manager.FixWorkMonitorFeatures(workFeatures);
            TryConnectResult result = TestSqlServerConnection(new TryConnectArgs(connectionString, requiredPermissions, integratedSecurityCredentials, manager.GetProbeServiceLocation()), workFeatures);
            bool passPermissions = false;
            if (result.connected)
            {
                string permissionVerdict;
                // Reached only after a successful connect; permissionVerdict holds the text that
                // is shown or thrown when the demand fails.
                passPermissions = SqlHelper.TryDemandStatementPermissions(requiredPermissions, result.actualPermissions, out permissionVerdict);
                if (!passPermissions)
                {
                    if ((workFeatures & WorkMonitorFeatures.ErrorMessage) != 0)
                    {
                        string errorTitle = loc.Get("TestDatabaseConnectionErrorTitle", "Unable To Connect");
                        manager.ShowMessageBox(permissionVerdict, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    if ((workFeatures & WorkMonitorFeatures.ThrowException) != 0)
                    {
                        throw new Exception(permissionVerdict);
                    }
                }
            }
            // passPermissions stays false when the connect failed, so a failed connect returns
            // false without any permission message from this method.
            return result.connected & passPermissions;
        }
        /// <summary>
        /// Shared runner for the server tests; it returns the whole result so the permission
        /// overload can read actualPermissions as well as connected.
        /// </summary>
        private TryConnectResult TestSqlServerConnection(TryConnectArgs args, WorkMonitorFeatures workFeatures)
        {
            workFeatures = manager.FixWorkMonitorFeatures(workFeatures);
            var monitor = new WorkMonitor<TryConnectArgs, TryConnectResult>();
            string workTitle = loc.Get("TestSqlConnectionTitle", "Connecting To SQL Server");
            string errorTitle = loc.Get("TestSqlConnectionErrorTitle", "Unable To Connect");
            string errorText = loc.Get("TestSqlConnectionErrorText", "Unable to connect to SQL server:\n\n{0}");
            return monitor.Run(TryConnect, args, manager.SqlOperationTotalTime, manager.ShowMessageBox, manager.MainForm, workTitle, errorTitle, errorText, workFeatures);
        }
        /// <summary>
        /// Static and shared by all instances; each Get call pairs a resource key with its default
        /// English text.
        /// </summary>
        static private readonly Localizer loc = new Localizer();
        readonly private CommonInstallManager manager;

        /// <summary>
        /// Immutable bundle handed to the monitor and on to TryConnect; requiredPermissions of zero
        /// means no permission query.
        /// </summary>
        struct TryConnectArgs
        {
            readonly public string connectionString;
            readonly public ServiceCredentials integratedSecurityUser;
            readonly public string probeServiceLocation;
            readonly public SqlStatementPermissions requiredPermissions;
            public TryConnectArgs(string connectionString, ServiceCredentials integratedSecurityUser, string probeServiceLocation) :
                this(connectionString, 0, integratedSecurityUser, probeServiceLocation) { }
            public TryConnectArgs(string connectionString, SqlStatementPermissions requiredPermissions,
                ServiceCredentials integratedSecurityUser, string probeServiceLocation)
            {
                this.connectionString = connectionString;
                this.probeServiceLocation = probeServiceLocation;
                this.requiredPermissions = requiredPermissions;
                this.integratedSecurityUser = integratedSecurityUser;
            }
        }
        /// <summary>
        /// actualPermissions is filled only when permissions were requested on the direct path, or
        /// reported by the probe service; otherwise it keeps its default value.
        /// </summary>
        struct TryConnectResult
        {
            public SqlStatementPermissions actualPermissions;
            public bool connected;
        }

        /// <summary>
        /// Only integrated-security strings depend on integratedSecurityUser; SQL-authentication
        /// strings connect as the running process whatever credentials are passed.
        /// </summary>
        private TryConnectResult TryConnect(TryConnectArgs args)
        {
            // The parsed builder is used only for the log messages below, with its password
            // masked; every connect path still uses the unchanged args.connectionString.
            CommonConnectionStringBuilder scs = CommonConnectionStringBuilder.FromSqlConnectionString(args.connectionString);
            scs.HidePassword();
            if (scs.IntegratedSecurity)
            {
                // Credentials equal to ExecutingUser need no identity change, so the connection
                // opens directly.
                if (args.integratedSecurityUser.Equals(ServiceCredentials.ExecutingUser))
                {
                    manager.Log.Verbose(string.Format("Testing \"{0}\" integrated security SQL connection string as current user, {1}", scs, args.integratedSecurityUser));
                    return TryConnecting(args);
                }
                // For account kinds other than User, such as LocalSystem or NetworkService, this
                // code does not impersonate; the probe service runs the test under that account
                // instead.
                if (args.integratedSecurityUser.Auth != System.ServiceProcess.ServiceAccount.User)
                {
                    manager.Log.Verbose(string.Format("Testing \"{0}\" integrated security SQL connection string via service as {1}", scs, args.integratedSecurityUser));
                    return TryConnectingViaService(args);
                }
                manager.Log.Verbose(string.Format("Testing \"{0}\" integrated security SQL connection string via impersonation of {1}", scs, args.integratedSecurityUser));
                // Disposing the impersonation scope at the end of the using block ends it,
                // including when TryConnecting throws.
                using (WelleTecImpersonation.Impersonate(args.integratedSecurityUser))
                {
                    return TryConnecting(args);
                }
            }
            manager.Log.Verbose(string.Format("Testing \"{0}\" SQL security SQL connection string as executing user", scs));
            return TryConnecting(args);
        }

        /// <summary>
        /// Asks the probe service at probeServiceLocation to run the SQL test as the given account
        /// and read the requested permissions. Any result with the Error condition aborts, using
        /// its text as the exception message. connected and actualPermissions come from the
        /// permissions result. If there are several, the last one wins; if there are none,
        /// connected stays false.
        /// </summary>
        static private TryConnectResult TryConnectingViaService(TryConnectArgs args)
        {
            TryConnectResult result = new TryConnectResult();
            ServiceTest srvTest = new ServiceTest(args.probeServiceLocation);
            foreach (ProbeService.ProbeResult probeResult in srvTest.SqlTest(args.integratedSecurityUser.Auth, args.integratedSecurityUser.Username, args.integratedSecurityUser.Password, args.connectionString, string.Empty, true, args.requiredPermissions).Results)
            {
                if (probeResult.Condition == ProbeService.ProbeResultCondition.Error)
                    throw new Exception(probeResult.Result);
                if (probeResult is ProbeService.ProbeSqlPermissionsResult)
                {
                    result.connected = probeResult.Condition == ProbeService.ProbeResultCondition.Success;
                }
                if (probeResult is ProbeService.ProbeSqlPermissionsResult)
                {
                    result.actualPermissions = ((ProbeService.ProbeSqlPermissionsResult)probeResult).Permissions;
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the connection under the current thread identity. If Open throws, the exception
        /// leaves this method and no result is returned, so a returned result always has connected
        /// set to true. Permissions are queried on the open connection only when some were
        /// requested.
        /// </summary>
        static private TryConnectResult TryConnecting(TryConnectArgs args)
        {
            TryConnectResult result = new TryConnectResult();
            using (SqlConnection con = new SqlConnection(args.connectionString))
            {
                con.Open();
                result.connected = true;
                if (args.requiredPermissions != 0)
                {
                    result.actualPermissions = SqlHelper.GetStatementPermissions(con, args.requiredPermissions);
                }
                con.Close();
            }
            return result;
        }
    }
}
