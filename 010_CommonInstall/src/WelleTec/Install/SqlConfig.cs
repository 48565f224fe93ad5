namespace WelleTec.Install
{
	using System;
	using System.Data.SqlClient;
	using System.IO;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	using WelleTec.Tools;
	using WelleTec.Tools.Database;
	using WelleTec.Tools.Diagnostics;
	using WelleTec.Tools.Localization;
	using WelleTec.Tools.Crypto;



	[ComVisible(false)]
	public static class SqlConfig
	{
		// Private member variables for localization.
		private static readonly Localizer loc = new Localizer();

		// Array of scripts which need to be run below at database creation time.
		private static readonly string[] databaseCreationScripts =
			new string[]
				{
					"020_CreateDatabase.sql"
				};

		//- Need to differentiate the upgrade strings for different versions
		private static readonly string[] databaseUpgradeScripts10 =
			new string[]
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
			new string[]
				{
					"Hotfix_all60.sql"
				};

		// Array of scripts which need to be run below to create a new database.
		private static readonly string[] databaseSchemaScripts =
			new string[]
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

		private static readonly string[] databaseUpgradeScripts106 =
			new string[]
				{
					"027_Update106FP2DB.sql",
					"050_Globalization-ru.sql",
					"Hotfix_all.sql"
				};


		private static readonly string[] databaseSharePointScripts =
			new string[]
				{
					"091_SharePointTriggers.sql"
				};

		private static readonly string[] databaseSharePointRemovalScripts =
			new string[]
				{
					"092_SharePointTriggersRemoval.sql"
				};
		private static readonly string[] databaseSharePointAppScripts =
			new string[]
				{
					"093_SharepointAppTables.sql"
				};

		private static readonly string[] databaseSharePointAppRemovalScripts =
			new string[]
				{
					"094_SharePointAppTablesRemoval.sql"
				};
				
		///<summary>
		/// Executes creation scripts for database creation.
		///</summary>
		/// <param name="installFolder">Root of the installation.</param>
		///<param name="sqlConnectionString">WelleTec SQL Server administration connection string.</param>
		/// <param name="databaseName">Name of the database being created.</param>
		///<param name="serverGuid">GUID of server being created.</param>
		/// <param name="clusterGuid">GUID of the cluster.</param>
		/// <param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">timeout</param>
		[ComVisible(false)]
		public static void Install(string installFolder, string sqlConnectionString, string databaseName, Guid serverGuid, Guid clusterGuid, EzTrace trace, int sqlCommandTimeout)
		{
			trace.Info(
				string.Format("Creating new database: Connection String='{0}', Database Name='{1}', server GUID='{2}', cluster GUID='{3}'",
							  SqlConnectionStringInfo.ConvertToHiddenPassword(sqlConnectionString), databaseName, serverGuid, clusterGuid));

			// Determine the directory which holds the scrips used to create the database.
			string scriptsDir = GetScriptsDir(installFolder, trace);

			// Replace the database name in the script which creates the database.
			FileTextReplacement(Path.Combine(scriptsDir, databaseCreationScripts[0]), "WelleTec",
								databaseName, trace);

			trace.Info(string.Format("Executing database creation script files"));

			// Execute the scripts which create the database.
			using (var conn = new SqlConnection(sqlConnectionString))
			{
				conn.Open();
				// The creation script runs on the administrative connection. The schema scripts
				// below need a second connection whose catalog is the new database.
				ExecuteScripts(databaseCreationScripts, scriptsDir, conn, trace, sqlCommandTimeout);
			}

			var databaseSqlBuilder = new SqlConnectionStringBuilder(sqlConnectionString);
			databaseSqlBuilder.InitialCatalog = databaseName;
			using (var connDatabase = new SqlConnection(databaseSqlBuilder.ConnectionString))
			{
				connDatabase.Open();

				// Execute the scripts which create the database schema.
				trace.Info(string.Format("Executing schema creation script files"));
				ExecuteScripts(databaseSchemaScripts, scriptsDir, connDatabase, trace, sqlCommandTimeout);

				// Create the needed base recods.
				trace.Info(string.Format("Executing initial data creation procedure"));

				// The "B" format wraps the GUID in braces, for example {xxxxxxxx-...}. The
				// ServerGUID match in the UPDATE below uses the same form.
				string strsql = string.Format("EXEC InsertBaseRecords N'{0}'", serverGuid.ToString("B"));
				ExecuteSqlStatement(connDatabase, strsql, trace, sqlCommandTimeout);

				// Update the GUIDs.
				trace.Info(string.Format("Executing configuration initialization statement"));
				// ServerKey stores the encrypted machine name. Install, Join and Connect each
				// write it the same way.
				var encryptedName = WelleTecCrypto.Encrypt(Environment.MachineName);
				strsql =
					string.Format(
						"UPDATE Configuration SET ClusterGUID = '{0}', ServerKey='{1}' WHERE ServerGUID = '{2}'",
						clusterGuid.ToString("B"), encryptedName,
						serverGuid.ToString("B"));
				ExecuteSqlStatement(connDatabase, strsql, trace, sqlCommandTimeout);
			}
		}


		[ComVisible(false)]
		public static bool Remove(string adminConnectionString, string databaseName, EzTrace trace, int sqlCommandTimeout)
		{
			trace.Info(string.Format("Removing database from SQL server"));
			bool success = true;

			try
			{
				// Drop the database.
				using (var conn = new SqlConnection(adminConnectionString))
				{
					// The name is escaped once as a string literal for the existence check and
					// once as a bracketed identifier for DROP DATABASE, so quotes or brackets in
					// it cannot end either one early.
					string strsql =
						string.Format("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'{0}') DROP DATABASE {1}",
									  EscapeSqlLiteral(databaseName), QuoteSqlIdentifier(databaseName));
					DbHelper.ExecuteSqlStatement(strsql, conn, sqlCommandTimeout);
				}
			}
			catch (Exception exc)
			{
				// A failure is reported through the return value and the trace, not an exception,
				// so removal can carry on.
				success = false;
				trace.Error(loc.Get("DropDBFailed",
									"Failed to drop database upon removal."), exc);
			}

			return success;
		}




		///<summary>
		/// Updates the WelleTec SQL database to belong to the shared services collective GUID.
		///</summary>
		/// <param name="dbConnectionString">WelleTec SQL Server admin connection string.</param>
		/// <param name="serverGuid">GUID of server being created.</param>
		/// <param name="collectiveGuid">GUID of shared services collective to which this dtb should be attached.</param>
		///<param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">timeout</param>
		[ComVisible(false)]
		public static void Join(string dbConnectionString, Guid serverGuid, Guid collectiveGuid, EzTrace trace, int sqlCommandTimeout)
		{
			trace.Info(string.Format("Joining shared services SQL database with collective GUID '{0}'", collectiveGuid));

			using (var conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();

				var encryptedName = WelleTecCrypto.Encrypt(Environment.MachineName);
				// This adds a new Configuration row for this server under the collective's GUID.
				// The fixed BumpData and binary field values are inserted exactly as written.
				string statement =
					string.Format(
						"INSERT INTO Configuration (ServerGUID, BumpData, ReqFieldsSend, ReqFieldsRec, Flags, BillDesc1, BillDesc2, VerifyCodes, BumpRunDate, ClusterGUID, ServerKey) " +
						"VALUES ('{0}', '3C63E24444E55013482D141A53941336B36B41344B2A046732530241351643D3D43E23D43E944B3E24213173333E251D1651572DF3022A71EA1652A731E1733021501D52D83333102A72B52A72AE31E2A723E1EA2062A733A1651572DF302', 0x2A002A00000000000000000000000000000000000000000000000000, 0x00000000000000000000000000000000000000000000000000000000, 2, 'Account', 'Matter', 0, '', '{1}', '{2}')",
						serverGuid.ToString("B"), collectiveGuid.ToString("B"), encryptedName);
				ExecuteSqlStatement(conn, statement, trace, sqlCommandTimeout);
			}
		}

		///<summary>
		/// Connects to an existing WelleTecDatabase
		///</summary>
		/// <param name="dbConnectionString">WelleTec SQL Server admin connection string.</param>
		///<param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">Timeout</param>
		/// <param name="existingGuid">old guid</param>
		[ComVisible(false)]
		public static void Connect(string dbConnectionString, EzTrace trace, int sqlCommandTimeout, out Guid existingGuid)
		{
			trace.Info(string.Format("Connecting to existing SQL database."));
			using (var conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();
				// The first server GUID found is returned through existingGuid. Only that row's
				// ServerKey is re-keyed to this machine.
				existingGuid = DbHelper.GetFirstServerGUID(conn);

				// Update the Configuration table using the new Guid and Server Key
				var encryptedName = WelleTecCrypto.Encrypt(Environment.MachineName);
				string statement =
				 string.Format("UPDATE Configuration SET ServerKey='{0}' WHERE ServerGUID = '{1}'", encryptedName, existingGuid.ToString("B"));
				ExecuteSqlStatement(conn, statement, trace, sqlCommandTimeout);

				trace.Info(string.Format("Existing GUID is {0}", existingGuid));
			}
		}


		///<summary>
		/// Executes upgrade scripts for database upgrade.
		///</summary>
		/// <param name="installFolder">Root of the installation.</param>
		///<param name="dbConnectionString">WelleTec SQL Server administration connection string.</param>
		/// <param name="serverGuid">GUID of server being created.</param>
		/// <param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">command timeout</param>
		[ComVisible(false)]
		public static void Upgrade(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// The version is read through a separate connection before this method opens its own.
			// The 10.6 script list below runs whatever that version is.
			var oldVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
			trace.Info(
				string.Format("Upgrading database from {0} to {1}: Connection String='{2}'",
							  oldVersion, InstallVersionInfo.ThisVersion,
							  SqlConnectionStringInfo.ConvertToHiddenPassword(dbConnectionString)));

			using (var conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();

				// Determine the directory which holds the scrips used to upgrade the database.
				string scriptsDir = GetScriptsDir(installFolder, trace);

				// Execute the scripts which upgrade the database schema.
				ExecuteScripts(databaseUpgradeScripts106, scriptsDir, conn, trace, sqlCommandTimeout);

				// Make sure identity values are set on ids.
				string statement =
					string.Format(
						"EXEC ResetIdentities");

				ExecuteSqlStatement(conn, statement, trace, sqlCommandTimeout);
			}
		}

		///<summary>
		/// SQL Database upgrade implementation for 10.6
		///</summary>
		/// <param name="installFolder">Root of the installation.</param>
		///<param name="dbConnectionString">WelleTec SQL Server administration connection string.</param>
		/// <param name="serverGuid">GUID of server being created.</param>
		/// <param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">command timeout</param>
		[ComVisible(false)]
		public static void RfdbUpgrade(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
						{
			var oldVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
			trace.Info(
				string.Format("Upgrading database from {0} to {1}: Connection String='{2}'",
							  oldVersion, InstallVersionInfo.ThisVersion,
							  SqlConnectionStringInfo.ConvertToHiddenPassword(dbConnectionString)));

			var version10Fp0 = new Version("10.0.0.0");
			var version10Fp4 = new Version("10.0.0.4000");
			var versionNet3x = new Version("10.5.0.0");
			var version105Fp1Sr3 = new Version("10.5.1.0");
			var version10Fp6 = new Version("10.6.0.0");
			var versioNix   = new Version("10.6.2.1000");
			using (var conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();
				string scriptsDir1 = GetScriptsDir(installFolder, trace);
				// The version ranges below meet end to end, each lower bound inclusive and each
				// upper bound exclusive. For example, 10.0.0.3000 falls in the range that needs
				// FP4, and 10.0.0.4000 falls in the range that runs the 10.x scripts.
				if (oldVersion < version10Fp0)
				{
					// unknown version';  punt
					trace.Info(
						string.Format("Database version {0} is less than {1}: Cannot upgrade.",
									  oldVersion, version10Fp0));
					return;
				}
				else if (oldVersion >= version10Fp0 && oldVersion < version10Fp4)
				{
					// need 10.0Fp4 first
					trace.Info(
						string.Format("10.0 database must be upgraded to at least 10.0 FP4 in order to proceed."));
					return;
				}
				else if (oldVersion >= version10Fp4 && oldVersion < versionNet3x)
				{
					// eligible for 10.6 upgrade
					// run the 10FP4 to 10.6 upgrade scripts
					trace.Info(
						string.Format("Upgrading database from {0} to {1}",
									  oldVersion, version10Fp6));
					// The 10.x scripts run first. Upgrade then runs the 10.6 scripts on a second
					// connection, so both connections are open at once.
					ExecuteScripts(databaseUpgradeScripts10, scriptsDir1, conn, trace,
								   sqlCommandTimeout);

					Upgrade(installFolder, dbConnectionString, serverGuid, trace, sqlCommandTimeout);
				}
				else if (oldVersion >= versionNet3x && oldVersion < version105Fp1Sr3)
				{
					trace.Info(
						string.Format("10.5 database must be upgraded to at least 10.5 FP1 SR3 in order to proceed."));
					return;
				}
				else if (oldVersion >= version105Fp1Sr3 && oldVersion < version10Fp6)
				{
					// eligible for 10.6 upgrade
					// run the 10.5SR3 to 10.6 upgrade scripts
					trace.Info(
						string.Format("Upgrading database from {0} to {1}",
									  oldVersion, version10Fp6));
					ExecuteScripts(databaseUpgradeScripts105, scriptsDir1, conn, trace, sqlCommandTimeout);
										
					Upgrade(installFolder, dbConnectionString, serverGuid, trace, sqlCommandTimeout);
				}
				else if (oldVersion >= version10Fp6 && oldVersion < versioNix)
				{
					// 10.6 upgrade complete;  run next iteration of upgrade
					trace.Info(
						string.Format("Upgrading database from {0} to {1}",
									  oldVersion, versioNix));

					Upgrade(installFolder, dbConnectionString, serverGuid, trace, sqlCommandTimeout);
				}
				else if (oldVersion == versioNix)
				{
					// at 10.65;  do nothing
					trace.Info(
						string.Format("Database is at version {0} already;  Skipping upgrade",
									  oldVersion.ToString()));
					return;

				}
				else if (oldVersion > versioNix)
				{
					// currently at another version
					trace.Info(
						string.Format("Database is version {0}; don't know what the heck to do with it!",
									  oldVersion));
					return;
				}
			}
		}

		
		[ComVisible(false)]
		public static void CreateSharePointDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Determine the directory which holds the scrips used to create the database.
			string scriptsDir = GetScriptsDir(installFolder, trace);
			using (var conn = new SqlConnection(dbConnectionString))
			{
				// Replace the database name in the script which creates the database.
				FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointScripts[0]), "WelleTec",
									conn.Database, trace);

				conn.Open();

				// Execute the scripts which create the database schema.
				ExecuteScripts(databaseSharePointScripts, scriptsDir, conn, trace, sqlCommandTimeout);
			}
		}
		
		[ComVisible(false)]
		public static void RemoveSharePointDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Determine the directory which holds the scrips used to create the database.
			string scriptsDir = GetScriptsDir(installFolder, trace);

			using (var conn = new SqlConnection(dbConnectionString))
			{
				try
				{
					// Replace the database name in the script which creates the database.
					FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointRemovalScripts[0]), "WelleTec",
					conn.Database, trace);
					conn.Open();

					// Execute the scripts which create the database schema.
					ExecuteScripts(databaseSharePointRemovalScripts, scriptsDir, conn, trace, sqlCommandTimeout);
				}
				catch (Exception)
				{
					trace.Error("Cannot remove SharePoint triggers from WelleTec database 'Documents' table");
				}
			}
		}

		/// <summary>
		/// Create the rfsp database Used by the doctransport installation.
		/// RFPro10 - sharepoint support
		/// </summary>
		/// <param name="installFolder">root of installation path</param>
		/// <param name="dbConnectionString">databsae connection string</param>
		/// <param name="serverGuid">server GUID</param>
		/// <param name="trace">trace logger</param>
		/// <param name="sqlCommandTimeout">timeout for command</param>
		[ComVisible(false)]

		public static void CreateSharePointAppDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Determine the directory which holds the scrips used to create the database.
			string scriptsDir = GetScriptsDir(installFolder, trace);
			using (var conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();

				// Execute the scripts which create the database schema.
				ExecuteScripts(databaseSharePointAppScripts, scriptsDir, conn, trace, sqlCommandTimeout);
			}
		}

		/// <summary>
		/// remove the rfsp databse Used by the doctransport installation.
		/// RFPro10 - sharepoint support
		/// </summary>
		/// <param name="installFolder">root of installation path</param>
		/// <param name="dbConnectionString">databsae connection string</param>
		/// <param name="serverGuid">server GUID</param>
		/// <param name="trace">trace logger</param>
		/// <param name="sqlCommandTimeout">timeout for command</param>
		[ComVisible(false)]

		public static void RemoveSharePointAppDb(string installFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Determine the directory which holds the scrips used to create the database.
			string scriptsDir = GetScriptsDir(installFolder, trace);

			using (var conn = new SqlConnection(dbConnectionString))
			{
				try
				{
					// Replace the database name in the script which creates the database.
					FileTextReplacement(Path.Combine(scriptsDir, databaseSharePointAppRemovalScripts[0]), "WelleTec",
					conn.Database, trace);
					conn.Open();

					// Execute the scripts which create the database schema.
					ExecuteScripts(databaseSharePointAppRemovalScripts, scriptsDir, conn, trace, sqlCommandTimeout);
				}
				catch (Exception)
				{
					trace.Error("Cannot remove SharepointAppConfig table from WelleTec database ");
				}
			}
		}

		/// <summary>
		/// Create a database
		/// </summary>
		/// <param name="connectionString">connection string</param>
		/// <param name="databaseName">name to create it as</param>
		[ComVisible(false)]
		public static void CreateDatabase(string connectionString, string databaseName)
		{
			DbHelper.ExecuteSqlStatement(string.Format("CREATE DATABASE {0}", QuoteSqlIdentifier(databaseName)), connectionString);
		}

		/// <summary>
		/// Examines the database versions to determine whether to prompt the user about performing a database upgrade.
		/// </summary>
		/// <param name="dbConnectionString">WelleTec SQL Server administration connection string.</param>
		[ComVisible(false)]
		public static bool DoesDatabaseNeedUpgrade(string dbConnectionString)
		{
			var oldVersion = DbHelper.GetDatabaseVersion(dbConnectionString);

			// The lower bound is inclusive and the upper bound exclusive. A database already at
			// ThisVersion, or one older than MinimumUpgradeVersion, is not offered an upgrade.
			if (oldVersion >= InstallVersionInfo.MinimumUpgradeVersion
				&& oldVersion < InstallVersionInfo.ThisVersion)
			{
				return true;
			}

			return false;
		}

		///<summary>
		/// Examines the database version to determine whether it matches this version.
		///</summary>
		/// <param name="dbConnectionString">WelleTec SQL Server administration connection string.</param>
		[ComVisible(false)]
		public static bool IsDatabaseCompatible(string dbConnectionString)
		{
			var oldVersion = DbHelper.GetDatabaseVersion(dbConnectionString);

			if (oldVersion.Major == InstallVersionInfo.ThisVersion.Major
				&& oldVersion.Minor == InstallVersionInfo.ThisVersion.Minor
				&& oldVersion.Build == InstallVersionInfo.ThisVersion.Build)
			{
				return true;
			}

			return false;
		}

		///<summary>
		/// Adds service to database owner and 'service' roles, so the service can read/write/execute for this database.
		///</summary>
		/// <param name="connectionString">WelleTec SQL Server administration connection string.</param>
		/// <param name="account">Account being added to roles.</param>
		/// <param name="databasename">database name</param>
		[ComVisible(false)]
		public static void AddUsertoDatabase(string connectionString, string account, string databasename)
		{
			// Any account that starts with ".\LocalSystem" is mapped to the built-in SYSTEM login
			// name before the SQL is built.
			if (account.StartsWith(".\\LocalSystem"))
			{
				account = @"NT AUTHORITY\SYSTEM";
			}

			string accountLiteral = EscapeSqlLiteral(account);
			string accountIdentifier = QuoteSqlIdentifier(account);
			string databaseLiteral = EscapeSqlLiteral(databasename);
			string databaseIdentifier = QuoteSqlIdentifier(databasename);

			// This form uses the legacy system tables and stored procedures. It runs only on a
			// server whose version text contains "2000".
			string strsql = string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}' AND sysadmin=1) AND NOT (select suser_sname(sid) from master.dbo.sysdatabases where name = '{1}') = '{2}' ", accountLiteral, databaseLiteral, accountLiteral) +
				"BEGIN " +
				string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}') ", accountLiteral) +
				"BEGIN " +
					string.Format("EXEC sp_grantlogin '{0}'  ", accountLiteral) + //Grant login to user account for server
					string.Format("EXEC sp_grantdbaccess '{0}','_WELLETECSERVICE_' ", accountLiteral) +
				"END " +
				string.Format("USE {0} ", databaseIdentifier) +
				"IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
				string.Format("EXEC sp_grantdbaccess '{0}','_WELLETECSERVICE_' ", accountLiteral) + //Add user account to access welletec database
				@"EXEC sp_addrolemember 'db_owner','_WELLETECSERVICE_' " +
				"IF NOT EXISTS (select 1 from sysusers where name = '_WELLETECROLE_') " +
				"EXEC sp_addrole '_WELLETECROLE_' " +
				@"EXEC sp_addrolemember 'db_owner','_WELLETECROLE_' " +
				@"EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' " +
				"END";

			// Both forms skip all changes when the account is already sysadmin or already owns the
			// database, since such an account already has full access.
			string strsql2 = string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}' AND sysadmin=1) AND NOT (select suser_sname(owner_sid) from sys.databases where name = '{1}') = '{2}' ", accountLiteral, databaseLiteral, accountLiteral) +
				"BEGIN " +
				string.Format("USE {0} ", databaseIdentifier) +
				string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}') ", accountLiteral) +
				string.Format("CREATE LOGIN {0} FROM WINDOWS ", accountIdentifier) +
				"IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
				string.Format("CREATE USER _WELLETECSERVICE_ FOR LOGIN {0} WITH DEFAULT_SCHEMA = {1} ", accountIdentifier, databaseIdentifier) +
				"GRANT Select,Insert,Update,Delete,Execute TO _WELLETECSERVICE_ " +
				"IF NOT EXISTS (select 1 from sys.database_principals where name = '_WELLETECROLE_') " +
				"CREATE ROLE _WELLETECROLE_ " +
				@"GRANT Select,Insert,Update,Delete,Execute TO ""_WELLETECROLE_"" " +
				@"EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' " +
				"END";

			string strSqlPool = DbHelper.GetSQLVersion(connectionString);
			try
			{
				// The version text picks which statement set runs, and the same choice is made
				// again for the error message.
				DbHelper.ExecuteSqlStatement(strSqlPool.Contains("2000") ? strsql : strsql2, connectionString);
			}
			catch (Exception ex)
			{
				// The full SQL text is put into the exception message. Any failure surfaces as a
				// plain Exception that wraps the original one.
				throw new Exception(string.Format("Failed to execute SQL statements: {0}.\n\n{1}",
					 (strSqlPool.Contains("2000")) ? strsql : strsql2, ex));
			}
		}

		///////////////////////////////////////////////////////////////////////
		///	 Utility functions used by the install code.
		///////////////////////////////////////////////////////////////////////
		///<summary>
		/// Determines the folder holding the SQL scripts.
		///</summary>
		/// <param name="installFolder">Root of the installation.</param>
		///<param name="trace">Debug tracing</param>
		private static string GetScriptsDir(string installFolder, EzTrace trace)
		{
			string scriptsDir = Path.Combine(installFolder, "SqlScripts");
			// A missing scripts folder stops the operation before any connection or file is
			// touched.
			if (!Directory.Exists(scriptsDir))
			{
				throw new Exception(
					string.Format(
						loc.Get("DebugNoSqlScriptsDir",
								"SqlScripts dir does not exist: {0}."),
						scriptsDir));
			}
			trace.Verbose(
				string.Format(
					loc.Get("DebugSqlScriptsDir",
							"SQL scripts folder is {0}"),
					scriptsDir));
			return scriptsDir;
		}


		///<summary>
		/// Performs text replacement of substring with a new string.
		///</summary>
		/// <param name="file">File.</param>
		/// <param name="oldText">String in file being changed.</param>
		/// <param name="newText">New value the file contents are being set to.</param>
		/// <param name="trace">Debug tracing</param>
		private static void FileTextReplacement(string file, string oldText, string newText, EzTrace trace)
		{
			trace.Info(string.Format("Performing text replacement of '{0}' with '{1}' in SQL script file '{2}'.", oldText,
									 newText, file));

			// Make an original copy because this may be called multiple times in an install scenario
			// and we don't want to chain replacements with the base name.
			string orgFile = Path.ChangeExtension(file, ".org");
			// The .org copy is made only on the first call and never refreshed, so a script
			// changed after that first run is not picked up here.
			if (!File.Exists(orgFile))
			{
				File.Copy(file, orgFile);
			}


			using (var reader = new StreamReader(orgFile))
			{
				string strFile = reader.ReadToEnd();
				reader.Close();

				// Each replacement starts from the .org copy made once above, so a second call
				// with another name still finds the literal "WelleTec" and never replaces inside
				// an earlier result.
				strFile = strFile.Replace(oldText, newText);
				WelleTec.Tools.IO.File.Delete(file, true);

				using (var writer = new StreamWriter(file))
				{
					writer.Write(strFile);
					writer.Close();
				}
			}
		}

		///<summary>
		/// Executes a script file by executing each SQL statement.
		///</summary>
		/// <param name="sqlScripts">Enumerable containing SQL scripts to execute upgrade/creation statements.</param>
		/// <param name="scriptsDir">Scripts folder.</param>
		///<param name="conn">SQL connection.</param>
		///<param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">command timeout</param>
		private static void ExecuteScripts(IEnumerable<string> sqlScripts, string scriptsDir, SqlConnection conn, EzTrace trace, int sqlCommandTimeout)
		{
			foreach (string script in sqlScripts)
			{
				string[] scripts2Execute;

				// Each entry is a file-name pattern, so "050_Globalization*.sql" can match several
				// files; their order is whatever Directory.GetFiles returns.
				scripts2Execute = Directory.GetFiles(scriptsDir, script);

				// A pattern that matches nothing stops the whole run, so every listed script must
				// ship in SqlScripts.
				if (scripts2Execute.Length == 0)
				{
					throw new Exception(
						string.Format(
							loc.Get("SqlScriptPatternNotFound",
									"No SQL Script file found matching: {0}"),
							Path.Combine(scriptsDir, script)));
				}

				foreach (string script2Execute in scripts2Execute)
				{
					// GetFiles already returns full paths, and Path.Combine returns the second
					// argument unchanged when it is rooted, so scriptFile is that full path.
					string scriptFile = Path.Combine(scriptsDir, script2Execute);

					if (!File.Exists(scriptFile))
					{
						throw new Exception(string.Format(loc.Get("SqlScriptNotFound", "SQL Script file not found: {0}"),
														  scriptFile));
					}

					string[] sqlStatements = DbHelper.ParseSqlScriptFromFile(scriptFile);
					string message = loc.Get("CountOfSqlStatementsFound", "Executing {0} SQL statements from file '{1}'.)");
					message = string.Format(message, sqlStatements.Length, scriptFile);
					trace.Verbose(message);

					//Execute the SQL statements in the file
					foreach (string statement in sqlStatements)
					{
						ExecuteSqlStatement(conn, statement, trace, sqlCommandTimeout);
					}
				}
			}
		}

		///<summary>
		/// Executes a single SQL statement, tracing it on failure.
		///</summary>
		/// <param name="connection">Connectoin.</param>
		///<param name="statement">SQL statement to execute.</param>
		///<param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">command timeout</param>
		private static void ExecuteSqlStatement(SqlConnection connection, string statement, EzTrace trace, int sqlCommandTimeout)
		{
			try
			{
				DbHelper.ExecuteSqlStatement(statement, connection, sqlCommandTimeout);
			}
			catch (Exception e)
			{
				trace.Error(
					string.Format(
						loc.Get("SqlStatementError", "Failed to execute SQL statement: {0}"),
						statement), e);
				// The statement is written to the trace and then rethrown, so callers still see
				// the failure and can stop the install.
				throw;
			}
		}

		///<summary>
		/// Escapes a value placed inside a quoted SQL string literal.
		///</summary>
		private static string EscapeSqlLiteral(string value)
		{
			// Doubling each single quote keeps the value inside its '...' literal. A null value
			// stays null.
			return value == null ? null : value.Replace("'", "''");
		}

		///<summary>
		/// Wraps a value as a bracketed SQL identifier.
		///</summary>
		private static string QuoteSqlIdentifier(string value)
		{
			// Doubling each closing bracket keeps the value inside [ ]. A null value becomes [],
			// an empty identifier.
			return "[" + (value ?? string.Empty).Replace("]", "]]") + "]";
		}

		///<summary>
		/// Updates the DocumentLocationLog table with the path to the remote images folder, only for secondaries
		///</summary>
		/// <param name="remoteImageFolder">Path to the remote images folder.</param>
		/// <param name="dbConnectionString">Database connection string.</param>
		/// <param name="serverGuid">GUID of server being created.</param>
		/// <param name="trace">Debug tracing</param>
		/// <param name="sqlCommandTimeout">command timeout</param>
		[ComVisible(false)]
		public static void UpdateDocTransportConfig(string remoteImageFolder, string dbConnectionString, Guid serverGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Connect to database.
			string strsql = string.Format("Update DTConfigurations SET ImageDir = '{0}' WHERE ServerGUID = '{1}'", EscapeSqlLiteral(remoteImageFolder), serverGuid.ToString("B"));
			using (var conn = new SqlConnection(dbConnectionString))
			{
				try
				{
					conn.Open();
					ExecuteSqlStatement(conn, strsql, trace, sqlCommandTimeout);
				}
				catch (Exception exc)
				{
					trace.Error(
					string.Format(
						loc.Get("SQLConfig error", "Failed to update DTConfigurations for remote doctransport: {0}"), strsql), exc);
					throw;
				}
			}
		}
	}
}
