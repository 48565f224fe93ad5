using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.ServiceProcess;
using System.Globalization;


using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Service;

namespace WelleTec.Tools.Database
{
    
    /// <summary>
    /// Static helpers that check a login's SQL statement permissions and map between SQL Server
    /// server names, instance names and Windows service names.
    /// </summary>
    public static class SqlHelper
    {
        
        static readonly Localizer loc = new Localizer();
        

        /// <summary>
        /// The SQL statement permissions required to install WelleTec
        /// </summary>
        [CLSCompliant(false)]
        public static readonly SqlStatementPermissions WelleTecInstallStatementPermissions = SqlStatementPermissions.Create_Database | SqlStatementPermissions.Create_Table | SqlStatementPermissions.Create_Procedure
            | SqlStatementPermissions.Create_View | SqlStatementPermissions.Create_Rule | SqlStatementPermissions.Create_Default;

        /// <summary>
        /// The SQL statement permissions required to upgrade WelleTec
        /// </summary>
        [CLSCompliant(false)]
        public static readonly SqlStatementPermissions WelleTecUpgradeStatementPermissions = SqlStatementPermissions.Create_Table | SqlStatementPermissions.Create_Procedure
            | SqlStatementPermissions.Create_View | SqlStatementPermissions.Create_Rule | SqlStatementPermissions.Create_Default;

        /// <summary>
        /// The SQL statement permissions required for WelleTec to run
        /// </summary>
        [CLSCompliant(false)]
        public static readonly SqlStatementPermissions WelleTecNormalStatementPermissions = SqlStatementPermissions.Select | SqlStatementPermissions.Insert | SqlStatementPermissions.Update
            | SqlStatementPermissions.Delete | SqlStatementPermissions.Execute;

        /// <summary>
        /// Attempts to run an SQL statement in which the first returned value is a SqlStatementPermissions value
        /// Non Microsoft SQL Servers and non-admin/db-owner accounts may not be able to run this statement
        /// </summary>
        [CLSCompliant(false)]
        public static SqlStatementPermissions GetStatementPermissions(string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlStatementPermissions permissions = GetStatementPermissions(connection);
                connection.Close();
                return permissions;
            }
        }

        /// <summary>
        /// Attempts to run and SQL statement in which the first returned value is a SqlStatementPermissions value
        /// Non Microsoft SQL Servers and non-admin/db-owner accounts may not be able to run this statement
        /// </summary>
        [CLSCompliant(false)]
        public static SqlStatementPermissions GetStatementPermissions(SqlConnection connection)
        {
            SqlCommand command = connection.CreateCommand();
            command.Connection = connection;
            command.CommandText = "SELECT PERMISSIONS()";
            object value = command.ExecuteScalar();
            // Convert.ToUInt32 throws if the scalar is DBNull, so a server that returns no value
            // makes this method throw rather than return None.
            uint mask = Convert.ToUInt32(value);
            // Only the low 8 bits of the PERMISSIONS() mask are kept, so any flag above 0xFF in
            // the returned value is dropped before the cast.
            SqlStatementPermissions permissions = (SqlStatementPermissions)(ushort)(mask & 0xFF);
            return permissions;
        }

        /// <summary>
        /// Determines if we have a specific permission
        /// </summary>
        /// <returns>
        /// True if we specific permission
        /// </returns>
        [CLSCompliant(false)]
        public static bool TryEachPermission(SqlConnection connection, string permission, SqlStatementPermissions permissions)
        {
            string statement = "SELECT has_perms_by_name(@database, 'DATABASE', @permission)";

            SqlCommand command = connection.CreateCommand();
            command.Connection = connection;
            command.CommandText = statement;
            command.Parameters.AddWithValue("@database", connection.Database);
            command.Parameters.AddWithValue("@permission", permission);
            bool success = true;
            try
            {
                object ret = command.ExecuteScalar();
                // A result of 1 or an unexpected type such as DBNull leaves success true; only an
                // exact integer 0 counts as a denial.
                if (Equals(ret, 0))
                {                    
                    success = false;
                }
            }
            catch (SqlException se)
            {
                // On error 195 the per-permission check falls back to the whole PERMISSIONS()
                // mask, and success is true only if the mask holds every flag in permissions.
                // Any other error counts as the permission not being held.
                success = false;
                if (se.Number == 195)
                {
                    //We couldn't even get the permissions, so lets return them from a used defined function
                    SqlStatementPermissions p = GetStatementPermissions(connection);
                    // The test is against the full permissions set passed in, not the single
                    // permission named in the string, so one missing flag makes this false for
                    // every permission checked.
                    if ((p & permissions) == permissions)
                    {
                        // The client is DBOWNER, so we must have permissions.
                        success = true;
                    }
                }
            }

            return success;
        }//end: TryEachPermission()
        
        /// <summary>
        /// This gets the flag values from the <paramref name="permissions"/> parameter and returns the ones that exist for this user
        /// </summary>
        [CLSCompliant(false)]
        public static SqlStatementPermissions GetStatementPermissions(SqlConnection connection, SqlStatementPermissions permissions)
        {

            SqlStatementPermissions result = SqlStatementPermissions.None;
            // The flags enum's ToString yields a comma list such as "Create_Table, Create_View";
            // each name is then checked on its own.
            string[] perms = permissions.ToString().Split(new char[] { ',' });
            
            foreach (string p in perms)
            {
                string newP = p;
                // Underscores become spaces so that a flag name such as Create_Table matches the
                // SQL permission name "Create Table".
                if (TryEachPermission(connection, p.Replace('_', ' ').Trim(), permissions))
                {
                    if ((ushort)result == 0)
                    {
                        // Enum.Parse takes the untrimmed name; the leading space left by the ", "
                        // separator is allowed by Enum.Parse.
                        result = (SqlStatementPermissions)Enum.Parse(typeof(SqlStatementPermissions), newP);
                    }                        
                    else
                    {
                        result |= (SqlStatementPermissions)Enum.Parse(typeof(SqlStatementPermissions), newP);
                    }
                }
            }//end foreach
            return result;
        }//end: GetStatementPermissions()


        /// <summary>
        /// Determines whether the specified permissions contain the required permissions
        /// </summary>
        [CLSCompliant(false)]
        public static void DemandStatementPermissions(SqlStatementPermissions requiredPermissions, SqlStatementPermissions actualPermissions)
        {
            string message;
            if (TryDemandStatementPermissions(requiredPermissions, actualPermissions, out message) == false)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Determines whether the specified permissions contain the required permissions
        /// </summary>
        [CLSCompliant(false)]
        public static bool TryDemandStatementPermissions(SqlStatementPermissions requiredPermissions, SqlStatementPermissions actualPermissions, out string message)
        {
            bool perms = true; // assume all is well
            message = String.Empty;
            // Any flag that is required but absent makes the check fail, and the message lists
            // every missing flag.
            SqlStatementPermissions missing = DetermineMissingStatementPermissions(requiredPermissions, actualPermissions);
            if ((ushort)missing != 0)
            {
                message = loc.Get("DemandStatementPermissionsFailed", "The SQL connection does not have the required {0}: {1}.");
                string theseMissingPerms = missing.ToString();
                // The word "permission" becomes plural when the flags string holds a comma, that
                // is when more than one flag is missing.
                message = string.Format(message, theseMissingPerms.Contains(",") ? "permissions" : "permission", theseMissingPerms.Replace('_', ' '));
                perms = false;

            }
            return perms;
        }//end: TryDemandStatementPermissions()

        /// <summary>
        /// Determines the missing statement permissions given the sets of required and actual permissions.
        /// </summary>
        /// <param name="requiredPermissions">The required SqlStatementPermissions.</param>
        /// <param name="actualPermissions">The actual SqlStatementPermissions.</param>
        /// <returns>
        /// SqlStatementPermissions flags that exist in the required set but not in the actual set.
        /// </returns>
        [CLSCompliant(false)]
        public static SqlStatementPermissions DetermineMissingStatementPermissions(SqlStatementPermissions requiredPermissions, SqlStatementPermissions actualPermissions)
        {
            SqlStatementPermissions actualRequired = (requiredPermissions & actualPermissions);
            // The XOR of the required flags with those both required and held leaves the required
            // flags not held; for example required 0b110 and actual 0b011 give 0b100.
            SqlStatementPermissions missing = actualRequired ^ requiredPermissions;
            return missing;
        }//end: DetermineMissingStatementPermissions()

        /// <summary>
        /// Gets a list of all the available SQL server instances on the network
        /// </summary>
        public static List<string> GetAllInstances()
        {
            List<string> instances = new List<string>();

            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            DataTable servers = instance.GetDataSources();
            
            foreach (DataRow row in servers.Rows)
            {
                string serverName = row["ServerName"].ToString();
                string instanceName = row["InstanceName"].ToString();
                if (!string.IsNullOrEmpty(instanceName))
                {
                    // Named instances are written as server\instance; a default instance keeps the
                    // bare server name.
                    serverName = serverName + @"\" + instanceName;
                }
                instances.Add(serverName);
            }
            return instances;
        }

        /// <summary>
        /// Gets a list of the SQL server instances on the network
        /// </summary>
        public static List<string> GetNetworkInstances()
        {
            List<string> instances = new List<string>();

            List<string> localInstances = GetLocalInstances();
            List<string> allInstances = GetAllInstances();
            foreach (string allInst in allInstances)
            {
                // Entries are compared as exact strings, so a local instance reported under
                // another spelling of the machine name stays in the network list.
                if (!localInstances.Contains(allInst))
                {
                    instances.Add(allInst);
                }
            }//end foreach
            return instances;
        }//end: GetNetworkInstances()

        public static List<string> GetLocalServers(bool ignoreStopped)
        {
            List<string> instances = new List<string>();
            List<string> localInstances = GetLocalInstances(ignoreStopped);
            
            foreach(string inst in localInstances)
            {
                // Several instances can map to one "(local)" server name only if they share an
                // instance name, so the Contains check removes duplicates.
                string server = InstanceNameToServerName(inst);
                if (!instances.Contains(server))
                {
                    instances.Add(server);
                }
            }
            
            return instances;
        }//end: GetLocalServers()

        /// <summary>
        /// Gets a list of the SQL server instances local to this machine
        /// </summary>
        public static List<string> GetLocalInstances()
        {
            return GetLocalInstances(false);
        }//end: GetLocalInstances()

        /// <summary>
        /// Gets a list of the SQL server instances local to this machine
        /// </summary>
        public static List<string> GetLocalInstances(bool ignoreStopped)
        {
            List<string> instances = new List<string>();

            string[] sInstances = WelleTec.Tools.Registry.RegistryUtil.GetValue<string[]>(@"\HKLM\SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances", new string[0]);
            // If the registry value is missing or empty, the instances are read through RegUtilx64
            // instead.
            if (sInstances == null || sInstances.Length == 0)
            {
                sInstances = RegUtilx64.GetLocalSQLInstances();
            }

            if (sInstances != null && sInstances.Length > 0)
            {
                foreach (string inst in sInstances)
                {
                    bool addService = false;
                    if (ignoreStopped)
                    {
                        try
                        {
                            string serviceName = InstanceNameToServiceName(inst);
                            ServiceController instControl = new ServiceController(serviceName);
                            if (instControl.Status == ServiceControllerStatus.Running)
                            {
                                addService = true;
                            }
                            else
                            {
                                addService = false;
                            }
                        }
                        catch (Exception)
                        {
                            addService = false;
                        }
                    }

                    if (!ignoreStopped || (ignoreStopped && addService))
                    {
                        string instName = Environment.MachineName;
                        // The default instance MSSQLSERVER is reported by machine name alone; any
                        // other instance gets a machine\instance suffix.
                        if (inst != "MSSQLSERVER")
                        {
                            instName = instName + @"\" + inst;
                        }
                        instances.Add(instName);
                    }  
                }//end foreach
            }//end if
            return instances;
        }//end: GetLocalInstances()

        public static string ServerNameToServiceName(string serverName)
        {
            string instanceName = ServerNameToInstanceName(serverName, true);
            return InstanceNameToServiceName(instanceName);
        }//end: ServerNameToServiceName()

        public static string ServerNameToInstanceName(string serverName, bool returnDefaultInstanceIfEmpty)
        {
            string serviceName = String.Empty;
            string[] parms = serverName.Split(new char[] { '\\' });
            // Only the text after the first backslash is taken as the instance name; "srv" with
            // the default flag set gives MSSQLSERVER.
            if (parms.Length > 1)
            {
                serviceName = parms[1];
            }
            if (string.IsNullOrEmpty(serviceName) && returnDefaultInstanceIfEmpty)
            {
                serviceName = "MSSQLSERVER";
            }

            return serviceName;
        }//end: ServerNameToInstanceName()

        public static string InstanceNameToServiceName(string instanceName)
        {
            string serviceName = "MSSQLSERVER";//All SQL services contain at least this much
            // The comparison is case sensitive, so "mssqlserver" becomes the service name
            // MSSQL$mssqlserver.
            if (!String.IsNullOrEmpty(instanceName) && String.Compare(instanceName, serviceName, false) != 0) // not 0 means not equal
            {
                serviceName = String.Format("MSSQL${0}", instanceName);//SQL uses $ delim for instance names
            }
            return serviceName;
        }//end: InstanceNameToServiceName()

        public static string InstanceNameToServerName(string instanceName)
        {
            string serverName = "(local)";
            if (String.Compare(instanceName, "MSSQLSERVER", false) != 0)
            {
                serverName = serverName + '\\' + instanceName;
            }
            return serverName;
        }//end: InstanceNameToServerName()

        public static string ServerNameToMachineName(string serverName)
        {
            int pos = serverName.IndexOf('\\');
            // The value is returned unchanged when there is no backslash, or when the backslash is
            // the first character.
            return pos <= 0 ? serverName : serverName.Substring(0, pos);
        }

        public static int StartLocalServers(IEnumerable<string> servers, TimeSpan timeout)
        {
            int success = 0;
            foreach(string server in servers)
            {
                if (StartLocalServer(server, timeout))
                {
                    success++;
                }
            }
            return success;
        }//end: StartLocalServers()

        public static bool StartLocalServer(string serverName, TimeSpan timeout)
        {
            string serviceName = ServerNameToServiceName(serverName);
            
            try
            {
                Controller control = new Controller();
                // The timeout is cut to whole seconds, so 1.9 s becomes 1.
                control.SetService(string.Empty, serviceName, "Sql Instance", (int)timeout.TotalSeconds);

                return control.SetServiceState(ServiceControllerStatus.Running);
            }
            catch 
            {
                return false;
            }
        }

        public static string ExtractDatabaseName(string connectionString, string defaultDatabaseName)
        {
            try
            {
                SqlConnectionStringBuilder c = new SqlConnectionStringBuilder(connectionString);
                // A connection string with no catalog returns an empty string, not the default
                // name; the default is used only when parsing throws.
                return c.InitialCatalog;
            }
            catch
            {
                return defaultDatabaseName;
            }
        }
        

        /// <summary>
        /// Checks if the server is(or contains) the current machine name or if it indicates an local installation such as
        /// <list type="bullet">
        /// <item>.</item>
        /// <item>(local)</item>
        /// <item>localhost</item>
        /// </list>
        /// </summary>
        /// <param name="server">The server name. May contain an instance name.</param>
        public static bool IsLocalServer(string server)
        {
            
            string machine = ServerNameToMachineName(server);
            // The machine name is compared with the current culture, while the fixed aliases use
            // the invariant culture.
            bool isLocal = String.Compare(machine, Environment.MachineName, true) == 0 ||
                String.Compare(machine, "(local)", true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
                String.Compare(machine, "localhost", true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
                String.Compare(machine, "127.0.0.1", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
            
            return isLocal;
        }
    }//end: SqlHelper{}
}//end: namespace
