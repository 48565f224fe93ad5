/*
 * Creates, upgrades, joins and removes the application's SQL Server database by running lists of
 * script files from the install folder's SqlScripts directory, along with single statements built
 * in code. Each public entry point finds the scripts directory through GetScriptsDir and may first
 * rewrite a script so it carries the target database name (FileTextReplacement). It then opens a
 * SqlConnection and passes a script list to ExecuteScripts. ExecuteScripts expands each pattern to
 * files, splits each file into statements and runs them one by one through ExecuteSqlStatement,
 * which logs a failure and rethrows it. The static script arrays and the Localizer are the only
 * shared state, and nothing here writes to them. RfdbUpgrade picks a path from the stored database
 * version and then calls Upgrade, so any version-specific scripts run before the common upgrade
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using WelleTec.Tools.Crypto;
using WelleTec.Tools.Database;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;

namespace WelleTec.Install
{
    /// <summary>
    /// Provides functionality for installing and configuring a WelleTec service pack installation on a SQL Server.
    /// </summary>
    public static class SqlConfig
    {
        #region Data

        /// <summary>
        /// Supplies localized message text. Every call passes a key plus default English text, and
        /// that text is often then used as a format string.
        /// </summary>
        private static readonly Localizer loc = new Localizer();

        //Defines the primary collection of scripts that will be used when building the database from
        //a connection string.
        private static readonly string[] databaseCreationScripts =
            new[]
                {
                    "020_CreateDatabase.sql"
                };

        private static readonly string[] databaseUpgradeScripts10 =
            new[]
                {
                    "026_Update105DB.sql",
                    "050_Globalization*.sql",
                    "060_CreateFunctions.sql",
                    "070_CreateStoredProcs.sql",
                    "071_FreeDBSpace_SQL2KPlus.sql",
                    "080_CreateViews.sql",
                    "Hotfix_all60.sql"
                };

        private static readonly string[] databaseUpgradeScripts105 =
        new[]
            {
                "Hotfix_all60.sql"
            };

        /// <summary>
        /// Runs in array order against the newly created database, so a script can rely on objects
        /// made by earlier entries, such as tables created before they are filled.
        /// </summary>
        private static readonly string[] databaseSchemaScripts =
            new[]
                {
                    "030_CreateTables.sql",
                    "040_FillTables.sql",
                    "050_Globalization*.sql",
                    "060_CreateFunctions.sql",
                    "070_CreateStoredProcs.sql",
                    "071_FreeDBSpace_SQL2KPlus.sql",
                    "080_CreateViews.sql",
                    "090_InsertEventsEnums.sql",
                    "Hotfix_all.sql"
                };

        /// <summary>
        /// The common upgrade list. Upgrade runs it on every call, so every upgrading branch of
        /// RfdbUpgrade ends with these scripts.
        /// </summary>
        private static readonly string[] databaseUpgradeScripts106 =
            new[]
                {
                    "027_Update106FP2DB.sql",
                    "050_Globalization-ru.sql",
                    "Hotfix_all.sql"
                };

        /// <summary>
        /// The trigger script has the literal "WelleTec" replaced with the target database name
        /// before it runs.
        /// </summary>
        private static readonly string[] databaseSharePointScripts =
            new[]
                {
                    "091_SharePointTriggers.sql"
                };


         /// <summary>
         /// RemoveSharePointDb applies the same placeholder rewrite to this script, using the
         /// database named in the caller's connection string.
         /// </summary>
         private static readonly string[] databaseSharePointRemovalScripts =
            new[]
                {
                    "092_SharePointTriggersRemoval.sql"
                };

         /// <summary>
         /// Runs as shipped. CreateSharePointAppDb does no text replacement on it.
         /// </summary>
         private static readonly string[] databaseSharePointAppScripts =
       new[]
                {
                    "093_SharepointAppTables.sql"
                };

         /// <summary>
         /// RemoveSharePointAppDb rewrites the placeholder in this script to the connection's
         /// database name before running it.
         /// </summary>
         private static readonly string[] databaseSharePointAppRemovalScripts =
           new[]
                {
                    "094_SharePointAppTablesRemoval.sql"
                };




        #endregion

        /// <summary>
        /// Installs a new database with the specified database name using the specified connection string.
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec Service Pack install files.</param>
        /// <param name="sqlConnectionString">A connection string to the SQL Server.</param>
        /// <param name="databaseName">The name of the database to install.</param>
        /// <param name="serverGuid">The server GUID of this WelleTec server installation.</param>
        /// <param name="clusterGuid">The cluster GUID of this WelleTec server installation.</param>
        /// <param name="trace">EzTrace object to output log information to </param>
        /// <param name="sqlCommandTimeout">Timeout of SQL Commands</param>       
        public static void Install(string installFolder, string sqlConnectionString, string databaseName, Guid serverGuid,
                                   Guid clusterGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // The logged connection string has its password hidden. The GUIDs and the database
            // name are written as given.
            trace.Info(string.Format("Creating new database: Connection String='{0}', Database Name='{1}', server GUID='{2}', cluster GUID='{3}'",
                                          SqlConnectionStringInfo.ConvertToHiddenPassword(sqlConnectionString), databaseName, serverGuid, clusterGuid));

            // Throws before any database work if the SqlScripts folder is missing, so a bad
            // install folder leaves the server untouched.
            var scriptsDir = GetScriptsDir(installFolder, trace);

            // Rewrites the creation script on disk before any connection opens, so the CREATE
            // statements name the requested database rather than the placeholder.
            FileTextReplacement(Path.Combine(scriptsDir,databaseCreationScripts[0]), "WelleTec", databaseName, trace);

            trace.Info(string.Format("Executing database creation script files"));
            // Uses the caller's connection string unchanged, which must reach the server without
            // needing the database that is about to be created.
            using (var conn = new SqlConnection(sqlConnectionString))
            {
                conn.Open();
                ExecuteScripts(databaseCreationScripts, scriptsDir, conn, trace, sqlCommandTimeout);
            }


            // Points a second connection at the new database. For example, "Data
            // Source=srv;Integrated Security=True" with databaseName "Fax1" gains "Initial
            // Catalog=Fax1", so the schema scripts create their objects inside Fax1.
            var newConnStrBuilder = new SqlConnectionStringBuilder(sqlConnectionString)
                                        {InitialCatalog = databaseName};

            using (var conn = new SqlConnection(newConnStrBuilder.ConnectionString))
            {
                conn.Open();

                trace.Info(string.Format("Executing schema creation script files"));
                ExecuteScripts(databaseSchemaScripts, scriptsDir, conn, trace, sqlCommandTimeout);

                trace.Info(string.Format("Executing initial data creation procedure"));

                // INSERTBASERECORDS
                var sqlStatement = string.Format("EXEC InsertBaseRecords N'{0}'",
                                                  serverGuid.ToString("B"));
                // Must run before the UPDATE below. That UPDATE matches Configuration rows by this
                // same braced GUID text, because format "B" gives
                // "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}", and it finds nothing unless such a row
                // exists.
                ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);

                trace.Info(string.Format("Executing configuration initialization statement"));
                // The server key is the encrypted machine name. Join and Connect store it the same
                // way, so each server's row is keyed to the computer that ran the install.
                var serverKey = WelleTecCrypto.Encrypt(Environment.MachineName);
                sqlStatement = string.Format("UPDATE Configuration SET ClusterGUID = '{0}', ServerKey='{1}' WHERE ServerGUID = '{2}'",
                                             clusterGuid.ToString("B"), serverKey, serverGuid.ToString("B"));
                ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);
            }
        }

        /// <summary>
        /// Drops the specified database from the SQL server.
        /// </summary>
        public static bool Remove(string adminConnectionString, string databaseName, EzTrace trace, int sqlCommandTimeout)
        {
            trace.Info(string.Format("Removing database from SQL server"));

            // Only the catch below clears this, so the result is false only when the drop
            // statement threw.
            var success = true;

            try
            {
                // The DROP uses the caller's connection string as given, so it must not connect
                // into the database being dropped.
                using (var conn = new SqlConnection(adminConnectionString))
                {
                    // Drop the database - Try to drop the SQL Database Instance, if there are other users connected, this will fail
                    DbHelper.ExecuteSqlStatement(
                        string.Format(
                            "IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'{0}') DROP DATABASE [{1}]",
                            EscapeLiteral(databaseName), EscapeIdentifier(databaseName)),
                            conn,
                            sqlCommandTimeout);
                }
            }
            catch (Exception ex)
            {
                // Database drop failed
                success = false;
                // Any failure, including a connection failure, is logged with the exception and
                // reported through the return value instead of being thrown, so the caller decides
                // whether removal can go on.
                trace.Error(loc.Get("DropDBFailed", "Failed to drop database upon removal."), ex);
            }

            return success;       
        }



        /// <summary>
        /// Joins a server to an existing WelleTec fax server farm.
        /// </summary>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        /// <param name="collectiveGuid">Cluster GUID used to join cluster</param>
        public static void Join(string dbConnectionString, Guid serverGuid, Guid collectiveGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // The log shows only the collective GUID; this server's GUID appears only in the
            // INSERT below.
            trace.Info(string.Format("Joining shared services SQL database with collective GUID '{0}'", collectiveGuid));

            using (var conn = new SqlConnection(dbConnectionString))
            {
                conn.Open();

                // The same encrypted machine name that Install and Connect store, written into the
                // new row's ServerKey.
                var serverKey = WelleTecCrypto.Encrypt(Environment.MachineName);
                // Adds a fresh Configuration row for this server, with fixed values for every
                // other column and both GUIDs in braced "B" form. It is a plain INSERT with no
                // existence check, so any rule against a duplicate ServerGUID comes from the
                // database.
                var sqlStatement = string.Format("INSERT INTO Configuration (ServerGUID, BumpData, ReqFieldsSend, ReqFieldsRec, Flags, BillDesc1, BillDesc2, VerifyCodes, BumpRunDate, ClusterGUID, ServerKey) VALUES " +
                                                 "('{0}', '3C63E24444E55013482D141A53941336B36B41344B2A046732530241351643D3D43E23D43E944B3E24213173333E251D1651572DF3022A71EA1652A731E1733021501D52D83333102A72B52A72AE31E2A723E1EA2062A733A1651572DF302', " +
                                                 "0x2A002A00000000000000000000000000000000000000000000000000, 0x00000000000000000000000000000000000000000000000000000000, 2, 'Account', 'Matter', 0, '', '{1}', '{2}')",
                                                 serverGuid.ToString("B"), collectiveGuid.ToString("B"), serverKey);
                ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);
            }
        }


        /// <summary>
        /// The out GUID is assigned before the UPDATE runs. If that statement throws, the exception
        /// reaches the caller and the value is not delivered.
        /// </summary>
        public static void Connect(string dbConnectionString, EzTrace trace, int sqlCommandTimeout, out Guid existingGuid)
        {
            trace.Info(string.Format("Connecting to existing SQL database."));

            using (var conn = new SqlConnection(dbConnectionString))
            {
                conn.Open();

                // Adopts the GUID that DbHelper returns as this server's identity instead of
                // creating a new one.
                existingGuid = DbHelper.GetFirstServerGUID(conn);

                //Set the new server key
                var serverKey = WelleTecCrypto.Encrypt(Environment.MachineName);
                // Replaces only the ServerKey on that row, so the existing configuration stays in
                // place and now carries this computer's encrypted name.
                var sqlStatement = string.Format("UPDATE Configuration SET ServerKey='{0}' WHERE ServerGUID = '{1}'",
                                                 serverKey, existingGuid.ToString("B"));
                ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);

                trace.Info(string.Format("Existing GUID is {0}", existingGuid));
            }
        }

        /// <summary>
        /// Upgrades an existing WelleTec database to the current version.
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec install files.</param>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        public static void Upgrade(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // Reads the version through its own call on the connection string before the
            // connection below is opened. Here the version is only logged, and the scripts run
            // whatever it is.
            var prevDbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);

            trace.Info(
                string.Format(
                    "Upgrading database from {0} to {1}: Connection String='{2}'",
                    prevDbVersion,
                    InstallVersionInfo.ThisVersion.ToString(),
                    SqlConnectionStringInfo.ConvertToHiddenPassword(dbConnectionString)));

            using (var conn = new SqlConnection(dbConnectionString))
            {
                conn.Open();

                var scriptsDir = GetScriptsDir(installFolder, trace);

                // Runs the common upgrade list with no version check of its own. Choosing whether
                // an upgrade applies is left to callers such as RfdbUpgrade.
                ExecuteScripts(databaseUpgradeScripts106, scriptsDir, conn, trace, sqlCommandTimeout);

                //Resets identity just in case the DB was losing PK sync.
                var sqlStatement = string.Format("EXEC ResetIdentities");
                // Runs on the same connection after all the upgrade scripts have finished.
                ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);
            }
        }


        public static void RfdbUpgrade(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            var prevDbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);

            trace.Info(
                string.Format(
                    "Upgrading database from {0} to {1}: Connection String='{2}'",
                    prevDbVersion,
                    InstallVersionInfo.ThisVersion.ToString(),
                    SqlConnectionStringInfo.ConvertToHiddenPassword(dbConnectionString)));

            // Bounds for the half-open version ranges tested below. Each range starts where the
            // previous one ends.
            var dbMinimumUpgradeVersion = new Version("10.0.0.0");
            var dbMinimumUpgradeVersion100 = new Version("10.0.0.4000");
            var dbMinimumUpgradeVersion105 = new Version("10.5.0.0");
            var dbMinimumUpgradeVersion105FP1SR3 = new Version("10.5.1.0");
            var dbMinimumUpgradeVersion106 = new Version("10.6.0.0");
            var dbHammerHead62Found = new Version("10.6.2.1000");

            // This connection stays open while the branches below call Upgrade, which opens a
            // second connection of its own.
            using (var conn = new SqlConnection(dbConnectionString))
            {
                conn.Open();

                var scriptsDir = GetScriptsDir(installFolder, trace);

                if (prevDbVersion < dbMinimumUpgradeVersion)
                {
                    trace.Info(string.Format("Database version {0} is less than {1}: Cannot upgrade.", prevDbVersion, dbMinimumUpgradeVersion));
                    return;
                }
                else if (prevDbVersion >= dbMinimumUpgradeVersion && prevDbVersion < dbMinimumUpgradeVersion100)
                {
                    // Returns without running any scripts; the database is left exactly as it was.
                    trace.Info(string.Format("10.0 database must be upgraded to at least 10.0 FP4 in order to proceed."));
                    return;
                }
                else if (prevDbVersion >= dbMinimumUpgradeVersion100 && prevDbVersion < dbMinimumUpgradeVersion105)
                {
                    trace.Info(string.Format("Upgrading database from {0} to {1}", prevDbVersion, dbMinimumUpgradeVersion106));
                    // Runs the 10.0 catch-up list first on this connection, then the common list
                    // through Upgrade.
                    ExecuteScripts(databaseUpgradeScripts10, scriptsDir, conn, trace, sqlCommandTimeout);
                    Upgrade(installFolder, dbConnectionString, serverGuid, trace,sqlCommandTimeout);
                    return;
                }
                else if (prevDbVersion >= dbMinimumUpgradeVersion105 && prevDbVersion < dbMinimumUpgradeVersion105FP1SR3)
                {
                    // Returns without running any scripts; only the log records why.
                    trace.Info(string.Format("10.5 database must be upgraded to at least 10.5 FP1 SR3 in order to proceed."));
                    return;
                }
                else if (prevDbVersion >= dbMinimumUpgradeVersion105FP1SR3 && prevDbVersion < dbMinimumUpgradeVersion106)
                {
                    trace.Info(string.Format("Upgrading database from {0} to {1}", prevDbVersion, dbMinimumUpgradeVersion106));
                    ExecuteScripts(databaseUpgradeScripts105, scriptsDir, conn, trace, sqlCommandTimeout);
                    Upgrade(installFolder, dbConnectionString, serverGuid, trace, sqlCommandTimeout);
                    return;
                }
                else if (prevDbVersion >= dbMinimumUpgradeVersion106 && prevDbVersion < dbHammerHead62Found)
                {
                    trace.Info(string.Format("Upgrading database from {0} to {1}", prevDbVersion, dbHammerHead62Found));
                    Upgrade(installFolder, dbConnectionString, serverGuid, trace, sqlCommandTimeout);
                    return;
                }
                else if (prevDbVersion == dbHammerHead62Found)
                {
                    // An exact match leaves the database untouched.
                    trace.Info(string.Format("Database is at version {0} already;  Skipping upgrade", prevDbVersion.ToString()));
                    return;
                }
                else
                {
                    // A version above 10.6.2.1000 gets a log line only; no scripts run and no
                    // exception is thrown.
                    trace.Info(string.Format("Database is version {0}; don't know what the heck to do with it!", prevDbVersion.ToString()));
                }
            }
        }
        /// <summary>
        /// Configures sharepoint triggers
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec install files.</param>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        public static void CreateSharePointDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // Throws if the scripts folder is missing, and nothing in this method catches it.
            var scriptsDir = GetScriptsDir(installFolder, trace);
            using (var conn = new SqlConnection(dbConnectionString))
            {
                // SqlConnection.Database is read before Open, so it comes from the connection
                // string's Initial Catalog. The trigger script is rewritten for that database
                // before it runs.
                FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointScripts[0]), "WelleTec", conn.Database, trace);
                conn.Open();
                // Unlike the removal methods, failures here are not caught and reach the caller.
                ExecuteScripts(databaseSharePointScripts, scriptsDir, conn, trace, sqlCommandTimeout);
            }        


        }
        /// <summary>
        /// Removes sharepoint triggers
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec install files.</param>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        public static void RemoveSharePointDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // GetScriptsDir runs outside the try below, so a missing scripts folder still throws
            // from this method.
            var scriptsDir = GetScriptsDir(installFolder, trace);
            using (var conn = new SqlConnection(dbConnectionString))
            {
                try
                {
                    // Rewrites the removal script with the connection's Initial Catalog before it
                    // runs, as CreateSharePointDb does for the trigger script.
                    FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointRemovalScripts[0]), "WelleTec", conn.Database, trace);
                    conn.Open();
                    ExecuteScripts(databaseSharePointRemovalScripts, scriptsDir, conn, trace, sqlCommandTimeout);
                }
                catch (Exception )
                {
                    //Do not rethrow the exception as Sharepoint is also an optional package
                    trace.Error("Cannot remove SharePoint triggers from WelleTec database 'Documents' table");
                    
                }
            }
        }

        /// <summary>
        /// Creates the sharepoint app tables
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec install files.</param>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        public static void CreateSharePointAppDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // Opens the connection without rewriting the script, and lets any failure reach the
            // caller.
            var scriptsDir = GetScriptsDir(installFolder, trace);
            using (var conn = new SqlConnection(dbConnectionString))
            {
                conn.Open();
                ExecuteScripts(databaseSharePointAppScripts, scriptsDir, conn, trace, sqlCommandTimeout);
            }


        }
        /// <summary>
        /// Removes the sharepoint app tables
        /// </summary>
        /// <param name="installFolder">The drive and folder of the WelleTec install files.</param>
        /// <param name="dbConnectionString">Database connection string.</param>
        /// <param name="serverGuid">The GUID of this computer.</param>
        public static void RemoveSharePointAppDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            var scriptsDir = GetScriptsDir(installFolder, trace);
            using (var conn = new SqlConnection(dbConnectionString))
            {
                try
                {
                    // Same steps as RemoveSharePointDb: rewrite with the Initial Catalog, open,
                    // run. Every failure in the try is caught below.
                    FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointAppRemovalScripts[0]), "WelleTec", conn.Database, trace);
                    conn.Open();
                    ExecuteScripts(databaseSharePointAppRemovalScripts, scriptsDir, conn, trace, sqlCommandTimeout);
                }
                catch (Exception)
                {
                    // The exception is dropped and only this fixed message is logged, so the
                    // caller cannot tell whether removal succeeded.
                    trace.Error("Cannot remove SharepointAppConfig table from WelleTec database ");

                }
            }
        }

        public static void CreateDatabase(string connectionString,string databaseName)
        {
             // Brackets the name and doubles any "]" in it, so "x]y" becomes [x]]y]. The DbHelper
             // overload used here takes no timeout argument.
             var sqlStatement=string.Format("CREATE DATABASE [{0}]",EscapeIdentifier(databaseName));
             DbHelper.ExecuteSqlStatement(sqlStatement,connectionString);
        }
        /// <summary>
        /// Determines whether the WelleTec database specified needs to be upgraded by the process.
        /// </summary>
        public static bool DoesDatabaseNeedUpgrade(string dbConnectionString)
        {
            var prevDbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
            if (prevDbVersion >= InstallVersionInfo.MinimumUpgradeVersion && prevDbVersion < InstallVersionInfo.ThisVersion)
            {
                return true;
            }
            return false;
        }

        public static bool IsDatabaseCompatible(string dbConnectionString)
        {
            var prevDbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
            if ((prevDbVersion.Major == InstallVersionInfo.ThisVersion.Major) && (prevDbVersion.Minor == InstallVersionInfo.ThisVersion.Minor) && (prevDbVersion.Build == InstallVersionInfo.ThisVersion.Build))
            {
                return true;
            }
            return false;
        }

        public static void AddUsertoDatabase(string connectionString, string account, string databasename)
        {
            // Any account text starting with ".\LocalSystem" is replaced by the built-in system
            // account name before it is used in the SQL below.
            if (account.StartsWith(".\\LocalSystem"))
            {
                account = "NT AUTHORITY\\SYSTEM";
            }

            // Quoted literals and bracketed identifiers use different escapes, so the account and
            // database names each get both forms.
            var accountLiteral = EscapeLiteral(account);
            var accountIdentifier = EscapeIdentifier(account);
            var databaseLiteral = EscapeLiteral(databasename);
            var databaseIdentifier = EscapeIdentifier(databasename);

            // Used on servers whose version string contains "2000". Accounts that are sysadmin, or
            // that already own the database, are skipped entirely. Otherwise the login, the
            // _WELLETECSERVICE_ user and the _WELLETECROLE_ role are created only if missing, so a
            // rerun adds nothing twice.
            var sqlStatement_1=
                            "IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '" + accountLiteral +
                            "' AND sysadmin=1) AND NOT (select suser_sname(sid) from master.dbo.sysdatabases where name = '" +
                            databaseLiteral + "') = '" + accountLiteral + "' " +
                            "BEGIN " +
                            "IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '" + accountLiteral + "') " +
                            "BEGIN " +
                            "EXEC sp_grantlogin '" + accountLiteral + "'  " + //SQL SERVER 2000
                            "EXEC sp_grantdbaccess '" + accountLiteral + "','_WELLETECSERVICE_' " + //SQLSERVER 2000
                            "END " +
                            "USE [" + databaseIdentifier + "] " +
                            "IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
                            "EXEC sp_grantdbaccess '" + accountLiteral + "','_WELLETECSERVICE_' " + //SQL SERVER 2000
                            "EXEC sp_addrolemember 'db_owner','_WELLETECSERVICE_' " + //SQL SERVER 2000
                            "IF NOT EXISTS (select 1 from sysusers where name = '_WELLETECROLE_') EXEC sp_addrole '_WELLETECROLE_' " +
                            "EXEC sp_addrolemember 'db_owner','_WELLETECROLE_' " +
                            "EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' END";

            // Used for every server whose version string does not contain "2000". The same guard
            // skips sysadmin accounts and the database owner, and every object is created only if
            // missing. The service user gets the named database as its default schema, and Select,
            // Insert, Update, Delete and Execute are granted to both the user and the role.
            var sqlStatement2 = "IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '" + accountLiteral +
                          "' AND sysadmin=1) AND NOT (select suser_sname(owner_sid) from sys.databases where name = '" +
                          databaseLiteral + "') = '" + accountLiteral + "' " +
                          "BEGIN " +
                          "USE ["+databaseIdentifier+"] "+
                          "IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '" + accountLiteral + "') " +
                          "CREATE LOGIN [" + accountIdentifier + "] FROM WINDOWS " +  //SQL SERVER 2005 AND UP
                          "IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
                          "CREATE USER _WELLETECSERVICE_ FOR LOGIN [" + accountIdentifier + "] WITH DEFAULT_SCHEMA = ["+databaseIdentifier+"] " +  //SQL SERVER 2005 AND UP
                          "GRANT Select,Insert,Update,Delete,Execute TO _WELLETECSERVICE_ " +
                          "IF NOT EXISTS (select 1 from sys.database_principals where name = '_WELLETECROLE_') CREATE ROLE _WELLETECROLE_ " +
                          "GRANT Select,Insert,Update,Delete,Execute TO \"_WELLETECROLE_\" " +
                          "EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' END";

            // The choice between the two statements depends only on whether "2000" appears
            // anywhere in the returned version string.
            var versionInfo = DbHelper.GetSQLVersion(connectionString);
            try
            {
                if (versionInfo.Contains("2000"))
                    DbHelper.ExecuteSqlStatement(sqlStatement_1, connectionString);                
                else
                    DbHelper.ExecuteSqlStatement(sqlStatement2, connectionString);
            }
            catch (Exception exError)
            {
                // The new exception carries the full statement text and the original error, folded
                // into its message as text. It does not set InnerException.
                throw (
                    new Exception(string.Format("Failed to execute SQL statements: {0}.\n\n{1}",
                        versionInfo.Contains("2000") ? sqlStatement_1 : sqlStatement2, exError)));
            }
        }


        #region Private

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal, so "O'Brien" becomes
            // "O''Brien". A null input is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string EscapeIdentifier(string value)
        {
            // Doubles "]" for use inside square brackets, so "a]b" becomes "a]]b". A null input is
            // returned unchanged.
            return value == null ? value : value.Replace("]", "]]");
        }

        private static string GetScriptsDir(string installFolder, EzTrace trace)
        {
            // The scripts always live in a fixed SqlScripts subfolder of the install folder.
            string scriptsDir = Path.Combine(installFolder, "SqlScripts");
            if (!Directory.Exists(scriptsDir))
            {
                throw new Exception(string.Format(loc.Get("DebugNoSqlScriptsDir", "SqlScripts dir does not exist: {0}."), scriptsDir));
            }

            // Logged only at verbose level, and only once the folder is known to exist.
            trace.Verbose(string.Format(loc.Get("DebugSqlScriptsDir", "SQL scripts folder is {0}"), scriptsDir));
            return scriptsDir;
        }


        private static void FileTextReplacement(string file, string oldText, string newText, EzTrace trace)
        {
            trace.Info(string.Format("Performing text replacement of '{0}' with '{1}' in SQL script file '{2}'.", oldText, newText, file));

            // The backup keeps the base name and swaps the extension, so "020_CreateDatabase.sql"
            // is saved as "020_CreateDatabase.org". That name no longer matches the ".sql"
            // patterns in the script lists.
            var fileOrginal = Path.ChangeExtension(file, ".org");
            if (!File.Exists(fileOrginal))
            {
                // Copied only when no backup exists yet, so the first backup made holds the
                // unedited text for every later run.
                File.Copy(file, fileOrginal);
            }

            // Reading from the saved original rather than the live file means reruns with a
            // different name still find "WelleTec". Without it, a second run would find nothing
            // left to replace.
            using (var reader = new StreamReader(fileOrginal))
            {
                // Reads the whole backup into memory; these scripts are loaded in full.
                var contents = reader.ReadToEnd();
                reader.Close();

                // Replaces every occurrence, including "WelleTec" inside longer words.
                contents = contents.Replace(oldText, newText);

                // Overwrite the sql script file with the new database name.
                WelleTec.Tools.IO.File.Delete(file, true);
                // The rewritten file goes back under the .sql name that ExecuteScripts looks for.
                // StreamWriter created from a path writes UTF-8.
                using (var writer = new StreamWriter(file))
                {
                    writer.Write(contents);
                    writer.Close();
                }
            }
        }


        /// <summary>
        /// This method may throw an exception on failure.  The detailed error will be logged.
        /// </summary>
        /// <param name="sqlScripts">An array of strings. The string each represent a pattern that matches SqlScript files</param>
        /// <param name="scriptsDir">The directory containing the SqlScript files.  The directory must not end with a slash (/ or \)</param>
        /// <param name="conn">An opened SqlConnection to use for executing the scripts against.</param>
        private static void ExecuteScripts(IEnumerable<string> sqlScripts, string scriptsDir, SqlConnection conn, EzTrace trace, int sqlCommandTimeout)
        {
            // Patterns run in array order and each pattern's files finish before the next pattern
            // starts. Nothing here opens a transaction, so if a later pattern fails, the
            // statements already run stay applied.
            foreach (var scriptFilePattern in sqlScripts)
            {
                // When one pattern matches several files, their order comes from
                // Directory.GetFiles, which does not promise sorting.
                string[] scriptFileName = Directory.GetFiles(scriptsDir, scriptFilePattern);

                // A pattern that matches no file throws at once, so a missing script stops the run
                // instead of being skipped.
                if (scriptFileName.Length == 0)
                {
                    throw new Exception(string.Format(loc.Get("SqlScriptPatternNotFound",
                                                              "No SQL Script file found matching: {0}"),
                                                       Path.Combine(scriptsDir, scriptFilePattern)));
                }
                foreach (var file in scriptFileName)
                {
                    // Run the SQL script
                    string fileName = Path.Combine(scriptsDir, file);

                    if (!File.Exists(fileName))
                    {
                        throw new Exception(string.Format(loc.Get("SqlScriptNotFound", "SQL Script file not found: {0}"),
                                                           fileName));
                    }
                    // DbHelper splits the file into separate statements, and each one runs as its
                    // own command on the shared connection.
                    var statements = DbHelper.ParseSqlScriptFromFile(fileName);
                    var msg = loc.Get("CountOfSqlStatementsFound", "Executing {0} SQL statements from file '{1}'.)");
                    msg = string.Format(msg, statements.Length, fileName);
                    trace.Verbose(msg);
                    foreach (var sqlStatement in statements)
                    {
                        // The first failing statement throws out of both loops, so no later
                        // statement or file in the list runs.
                        ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);
                    }
                }
            }
        }

        private static void ExecuteSqlStatement(SqlConnection connection, string statement, EzTrace trace, int sqlCommandTimeout)
        {
            try
            {
                // Uses the caller's open connection and the given timeout for every statement.
                DbHelper.ExecuteSqlStatement(statement, connection, sqlCommandTimeout);
            }
            catch (Exception ex)
            {
                // Logs the full statement text along with the exception, then rethrows with
                // "throw;" so the original exception and its stack reach the caller unchanged.
                trace.Error(string.Format(loc.Get("SqlStatementError", "Failed to execute SQL statement: {0}"), statement), ex);
                throw;
            }
        }

        public static void UpdateDocTransportConfig(string remoteImageFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
        {
            // The folder path is escaped as a literal, so a quote in it is doubled. The server
            // GUID uses braced "B" form, as elsewhere in this class.
            string sqlStatement = string.Format("Update DTConfigurations SET ImageDir = '{0}' WHERE ServerGUID = '{1}'", 
                EscapeLiteral(remoteImageFolder), serverGuid.ToString("B"));
            using (var conn = new SqlConnection(dbConnectionString))
            {
                try
                {
                    // Open sits inside the try, so connection failures are logged here too before
                    // being rethrown.
                    conn.Open();
                    ExecuteSqlStatement(conn, sqlStatement, trace, sqlCommandTimeout);
                }
                catch (Exception ex)
                {
                    // A failed statement is logged twice, once in ExecuteSqlStatement and again
                    // here with the statement text, before the exception is rethrown.
                    trace.Error(string.Format(loc.Get("SQLConfig error", "Failed to update DTConfigurations for remote doctransport: {0}"), sqlStatement), ex);
                    throw;
                }
            }
        }

        #endregion
    }
}
