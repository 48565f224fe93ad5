/*
 * Sets up the product's SQL Server database from script files in the install folder's SqlScripts
 * directory, and links servers to that database. Install creates the database on the given
 * connection, then reconnects with the new database as catalog to run the schema scripts and seed
 * this server's configuration row. Upgrade checks the stored version and runs one of two script
 * lists. Join adds a configuration row for another server, Connect refreshes an existing row, and
 * Remove drops the database. Script runs go through ExecuteScripts and ExecuteSqlStatement, which
 * log a failing statement and rethrow, so the first error stops the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Principal;
using System.IO;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;

using Microsoft.SqlServer.Server;

using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Crypto;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Install
{
	public static class SQLConfig
	{
		/// <summary>
		/// Every method here uses this to fetch localized message text, and each call passes an
		/// English fallback.
		/// </summary>
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Only the first entry is run directly; Install also rewrites that file, replacing every
		/// "WelleTec" with the database name before it runs.
		/// </summary>
		static readonly string[] databaseCreationScripts = new string[] { "020_CreateDatabase.sql" };

		/// <summary>
		/// Install runs these in order on the new database. Each entry is a file pattern for
		/// ExecuteScripts, so the wildcard Globalization entry may match several files, and a
		/// pattern that matches nothing throws.
		/// </summary>
		static readonly string[] databaseSchemaScripts = new string[] { 
			"030_CreateTables.sql",
			"040_FillTables.sql",
			"050_Globalization*.sql",
			"060_CreateFunctions.sql",
			"070_CreateStoredProcs.sql",
			"080_CreateViews.sql",
			"090_InsertEventsEnums.sql"
		};

		/// <summary>
		/// Upgrade picks this list for a stored version from Upgradable90RangeMin up to, but not
		/// including, Upgradable90RangeMax. Its second entry is the file Upgrade edits with the
		/// server GUID before any script runs.
		/// </summary>
		static readonly string[] databaseUpgradeScripts_90 = new string[] { 
			"021_Create94Tables.sql",
			"022_Update90DB.sql",
			"023_Update93DB.sql",
			"024_Update94DB.sql",
			"050_Globalization*.sql",
			"060_CreateFunctions.sql",
			"070_CreateStoredProcs.sql",
			"080_CreateViews.sql",
			"090_InsertEventsEnums.sql"
		};

		/// <summary>
		/// Upgrade uses this list for the Upgradable93 range. Unlike the 9.0 list it leaves out the
		/// second script and the final events script, although Upgrade still edits that second 9.0
		/// file before choosing a list.
		/// </summary>
		static readonly string[] databaseUpgradeScripts_93 = new string[] { 
			"021_Create94Tables.sql",
			"023_Update93DB.sql",
			"024_Update94DB.sql",
			"050_Globalization*.sql",
			"060_CreateFunctions.sql",
			"070_CreateStoredProcs.sql",
			"080_CreateViews.sql"
		};

		/// <summary>
		/// Installs the SQL objects.
		/// </summary>
		/// <param name="installFolder">The install folder. &lt;Product&gt;\  The script folder will be at &lt;Product&gt;\SqlScripts\*.sql.</param>
		/// <param name="sqlConnectionString">The connectionstring.</param>
		/// <param name="databaseName">Name of the database.</param>
		/// <param name="serverGuid">Id for the server.</param>
		/// <param name="clusterGuid">Id for the cluster.</param>
		/// <param name="trace">Ez Trace object.</param>
		public static void Install(string installFolder, string sqlConnectionString, string databaseName, Guid serverGuid, Guid clusterGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// The connection string is logged only after passing through ConvertToHiddenPassword,
			// not as given.
			trace.Info(string.Format("Creating new database: Connection String='{0}', Database Name='{1}', server GUID='{2}', cluster GUID='{3}'", SqlConnectionStringInfo.ConvertToHiddenPassword(sqlConnectionString), databaseName, serverGuid, clusterGuid)); 

			// GetScriptsDir throws when the SqlScripts folder is missing, so in that case no file
			// or database is touched.
			string scriptsDir = GetScriptsDir(installFolder, trace);
			string file = Path.Combine(scriptsDir, databaseCreationScripts[0]);
			// Edits the creation script on disk before it runs, putting the requested database
			// name in place of the fixed name text. FileTextReplacement always starts from the
			// saved .org copy, so a second install with another name still finds the original
			// text.
			FileTextReplacement(file, "WelleTec", databaseName, trace);

			trace.Info(string.Format("Executing database creation script files"));
			using (SqlConnection conn = new SqlConnection(sqlConnectionString))
			{
				// The creation script runs on the caller's connection as given, because the target
				// database does not exist yet and cannot be named as the catalog.
				conn.Open();
				ExecuteScripts(databaseCreationScripts, scriptsDir, conn, trace, sqlCommandTimeout);
			}

			// The builder keeps the caller's server and credentials but sets the initial catalog
			// to the new database. For example, Initial Catalog=master becomes Initial Catalog set
			// to databaseName, so every later statement runs inside the new database.
			SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(sqlConnectionString);
			sqlConnectionStringBuilder.InitialCatalog = databaseName;

			using (SqlConnection conn = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
			{
				conn.Open();

				trace.Info(string.Format("Executing schema creation script files"));
				ExecuteScripts(databaseSchemaScripts, scriptsDir, conn, trace, sqlCommandTimeout);

				trace.Info(string.Format("Executing initial data creation procedure"));
				// The server GUID is passed in brace format, for example
				// {1b4e28ba-2fa1-11d2-883f-0016d3cca427}, which is the same form the following
				// UPDATE matches on.
				string query = string.Format("EXEC InsertBaseRecords N'{0}'", serverGuid.ToString("B"));
				ExecuteSqlStatement(conn, query, trace, sqlCommandTimeout);

				trace.Info(string.Format("Executing configuration initialization statement"));
				// ServerKey holds the encrypted name of the machine running this install, which is
				// not necessarily the SQL Server host.
				string serverKey = WelleTecCrypto.Encrypt(System.Environment.MachineName);
				// Sets the cluster GUID and key on the configuration row whose ServerGUID equals
				// the braced GUID just passed to InsertBaseRecords.
				query = string.Format("UPDATE Configuration SET ClusterGUID = '{0}', ServerKey='{1}' WHERE ServerGUID = '{2}'",
					clusterGuid.ToString("B"), serverKey, serverGuid.ToString("B"));
				ExecuteSqlStatement(conn, query, trace, sqlCommandTimeout);
			}
		}

		/// <summary>
		/// Drops the database through the admin connection only if master lists it. Any exception
		/// is logged as an error, and the failure is reported by returning false instead of
		/// throwing.
		/// </summary>
		public static bool Remove(string adminConnectionString, string databaseName, EzTrace trace, int sqlCommandTimeout)
		{
			trace.Info(string.Format("Removing database from SQL server"));
			bool success = true;
			try
			{
				using (SqlConnection conn = new SqlConnection(adminConnectionString))
				{
					string name = databaseName ?? string.Empty;
					// The name is escaped in two ways: quotes are doubled for the string literal
					// and closing brackets for the bracketed identifier. For example, a'b] becomes
					// N'a''b]' and [a'b]]]. A null name is treated as empty.
					DbHelper.ExecuteSqlStatement(string.Format("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'{0}') DROP DATABASE [{1}]", name.Replace("'", "''"), name.Replace("]", "]]")), conn, sqlCommandTimeout);
				}
			}
			catch (Exception ex)
			{
				success = false;
				trace.Error(loc.Get("DropDBFailed", "Failed to drop database upon removal."), ex);
			}
			return success;
		}

		/// <summary>
		/// Joins an existing shared services database.
		/// </summary>
		/// <param name="dbConnectionString">The connectionstring.</param>
		/// <param name="serverGuid">Client Id for the server.</param>
		/// <param name="collectiveGuid">Collective Id for the server.</param>
		/// <param name="trace">Ez Trace object.</param>
		public static void Join(string dbConnectionString, Guid serverGuid, Guid collectiveGuid, EzTrace trace, int sqlCommandTimeout)
		{
			// Creates no database objects. It only inserts a configuration row for this server,
			// with collectiveGuid as its ClusterGUID, the encrypted local machine name as its key,
			// and fixed starting values in the remaining columns.
			trace.Info(string.Format("Joining shared services SQL database with collective GUID '{0}'", collectiveGuid));
			using (SqlConnection conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();
				string serverKey = WelleTecCrypto.Encrypt(System.Environment.MachineName);
				string query = String.Format("INSERT INTO Configuration " +
					"(ServerGUID, BumpData, ReqFieldsSend, ReqFieldsRec, Flags, BillDesc1, BillDesc2, VerifyCodes, BumpRunDate, ClusterGUID, ServerKey) " +
					"VALUES " +
					"('{0}', '3C63E24444E55013482D141A53941336B36B41344B2A046732530241351643D3D43E23D43E944B3E24213173333E251D1651572DF3022A71EA1652A731E1733021501D52D83333102A72B52A72AE31E2A723E1EA2062A733A1651572DF302', " +
					"0x2A002A00000000000000000000000000000000000000000000000000, 0x00000000000000000000000000000000000000000000000000000000, 2, 'Account', 'Matter', 0, '', '{1}', '{2}')",
					serverGuid.ToString("B"), collectiveGuid.ToString("B"), serverKey);
				ExecuteSqlStatement(conn, query, trace, sqlCommandTimeout);
			}
		}

		public static void Connect(string dbConnectionString, EzTrace trace, int sqlCommandTimeout, out Guid existingGuid)
		{
			trace.Info(string.Format("Connecting to existing SQL database."));
			using (SqlConnection conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();
				// The first stored server GUID is returned through existingGuid, and that same
				// row's ServerKey is overwritten with the encrypted local machine name.
				existingGuid = DbHelper.GetFirstServerGUID(conn);
				string serverKey = WelleTecCrypto.Encrypt(System.Environment.MachineName);
				string query = string.Format("UPDATE Configuration SET ServerKey='{0}' WHERE ServerGUID = '{1}'", serverKey, existingGuid.ToString("B"));
				ExecuteSqlStatement(conn, query, trace, sqlCommandTimeout);
				trace.Info(string.Format("Existing GUID is {0}", existingGuid));
			}
		}

		/// <summary>
		/// Upgrades the SQL objects.
		/// </summary>
		/// <param name="installFolder">The install folder. &lt;Product&gt;\  The script folder will be at &lt;Product&gt;\SqlScripts\*.sql.</param>
		/// <param name="dbConnectionString">The connectionstring.</param>
		/// <param name="trace">Ez Trace object.</param>
		public static void Upgrade(string installFolder, string dbConnectionString, Guid ServerGUID, EzTrace trace, int sqlCommandTimeout)
		{
			// ValidateDatabaseVersion throws for a database that is too new, too old or needs a
			// service release, which stops Upgrade before any file is edited. Its true or false
			// result is not used, so a current database still reaches the range checks below.
			ValidateDatabaseVersion(dbConnectionString);
			Version dbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
			trace.Info(string.Format("Upgrading database from {0} to {1}: Connection String='{2}'", dbVersion, InstallVersionInfo.ThisVersion, SqlConnectionStringInfo.ConvertToHiddenPassword(dbConnectionString)));

			string scriptsDir = GetScriptsDir(installFolder, trace);
			string file = Path.Combine(scriptsDir, databaseUpgradeScripts_90[1] );
			// Writes the server GUID into the second 9.0 upgrade script in plain form without
			// braces, for example 1b4e28ba-2fa1-11d2-883f-0016d3cca427, unlike the braced form
			// Install uses. This edit happens whichever list runs.
			FileTextReplacement(file, "%SERVERGUID%", ServerGUID.ToString(), trace);
			using (SqlConnection conn = new SqlConnection(dbConnectionString))
			{
				conn.Open();
				// Each range includes its minimum and excludes its maximum. A version in neither
				// range runs no scripts, and Upgrade returns without error.
				if (dbVersion >= InstallVersionInfo.Upgradable90RangeMin && dbVersion < InstallVersionInfo.Upgradable90RangeMax)
				{
					ExecuteScripts(databaseUpgradeScripts_90, scriptsDir, conn, trace, sqlCommandTimeout);
				}
				else if (dbVersion >= InstallVersionInfo.Upgradable93RangeMin && dbVersion < InstallVersionInfo.Upgradable93RangeMax)
				{
					ExecuteScripts(databaseUpgradeScripts_93, scriptsDir, conn, trace, sqlCommandTimeout);
				}
			}
		}

		public static void CreateDatabase(string connectionString, string databaseName)
		{
			// Closing brackets are doubled so the name stays a single bracketed identifier; for
			// example, x]y becomes [x]]y]. A null name is treated as empty.
			string createQuery = string.Format("CREATE DATABASE [{0}]", (databaseName ?? string.Empty).Replace("]", "]]"));
			DbHelper.ExecuteSqlStatement(createQuery, connectionString);
		}

		/// <summary>
		/// Maps the stored version to a situation and throws a localized message for every outcome
		/// except two. It returns true when an upgrade is needed and false when the database is
		/// already current.
		/// </summary>
		public static bool ValidateDatabaseVersion(string dbConnectionString)
		{
			Version dbVersion = DbHelper.GetDatabaseVersion(dbConnectionString);
			UpgradeSituation upgradeSituation = InstallVersionInfo.GetUpgradeSituation(dbVersion);
			switch (upgradeSituation)
			{
				case UpgradeSituation.TooNew:
					{
						string msg = loc.Get("CantUseNewerDatabase", "Cannot use a database newer than {0}; the specified database is version {1}.");
						msg = string.Format(msg, InstallVersionInfo.ThisVersion, dbVersion);
						throw new Exception(msg);
					}
				case UpgradeSituation.TooOld:
					{
						string msg = loc.Get("CantUpgradeTooOld", "Cannot directly upgrade databases older than {0}; the specified database is version {1}.  See the Installation Guide for information about migrating from older versions.");
						msg = string.Format(msg, InstallVersionInfo.MinimumUpgradeVersion, dbVersion);
						throw new Exception(msg);
					}
				case UpgradeSituation.NeedsServiceRelease:
					{
						string msg = loc.Get("CantUpgradeWithoutUpdates", "Cannot upgrade from database version {0}; to upgrade, you must have the latest feature or service pack and service release or hotfix.");
						msg = string.Format(msg, dbVersion);
						throw new Exception(msg);
					}
				case UpgradeSituation.Upgradable:
					return true;
				case UpgradeSituation.NoNeedToUpgrade:
					return false;
				default:
					// Any enum value not handled above throws instead of being treated as usable.
					throw new Exception(string.Format("Unsupported value '{0} for UpgradeSituation.", upgradeSituation));
			}
		}

		#region SQL Objects Install, Uninstall, Join and Connect

		public static void AddUsertoDatabase(string connectionString, string account, string databasename)
		{
			// account is used before any null handling, so it must not be null. An account
			// starting with .\LocalSystem is mapped to the NT AUTHORITY\SYSTEM login.
			if (account.StartsWith(@".\LocalSystem"))
			{
				account = @"NT AUTHORITY\SYSTEM";
			}

			// Each name gets two escaped forms: quotes doubled for string literals and closing
			// brackets doubled for identifiers. For example, O'Brien becomes 'O''Brien' and
			// [O'Brien].
			string accountLiteral = account.Replace("'", "''");
			string accountIdentifier = account.Replace("]", "]]");
			string databaseLiteral = (databasename ?? string.Empty).Replace("'", "''");
			string databaseIdentifier = (databasename ?? string.Empty).Replace("]", "]]");

			// The outer IF skips all work when the account is already a sysadmin login or already
			// owns the database, since such an account already has access without a mapped user.
			// In this variant a missing login is granted and immediately mapped to the service
			// user. Then, inside the database, the user is added if missing and placed in
			// db_owner, and the role is created, placed in db_owner and given the user.
			string query2000 = string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}' AND sysadmin=1) AND NOT (select suser_sname(sid) from master.dbo.sysdatabases where name = '{1}') = '{2}' ", accountLiteral, databaseLiteral, accountLiteral) +
								"BEGIN " +
								string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}') ", accountLiteral) +
								"BEGIN " +
								string.Format("EXEC sp_grantlogin '{0}'  ", accountLiteral) +
								string.Format("EXEC sp_grantdbaccess '{0}','_WELLETECSERVICE_' ", accountLiteral) +
								"END " +
								string.Format("USE [{0}] ", databaseIdentifier) +
								"IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
								string.Format("EXEC sp_grantdbaccess '{0}','_WELLETECSERVICE_' ", accountLiteral) +
								"EXEC sp_addrolemember 'db_owner','_WELLETECSERVICE_' " +
								"IF NOT EXISTS (select 1 from sysusers where name = '_WELLETECROLE_') " +
								"EXEC sp_addrole '_WELLETECROLE_' " +
								"EXEC sp_addrolemember 'db_owner','_WELLETECROLE_' " +
								"EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' " +
								"END";

			// This variant switches to the database before creating a missing Windows login, and
			// creates the user with the database name as its default schema. It grants select,
			// insert, update, delete and execute to both the user and the role instead of adding
			// either one to db_owner.
			string query2005plus = string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}' AND sysadmin=1) AND NOT (select suser_sname(owner_sid) from sys.databases where name = '{1}') = '{2}' ", accountLiteral, databaseLiteral, accountLiteral) +
								"BEGIN " +
								string.Format("USE [{0}] ", databaseIdentifier) +
								string.Format("IF NOT EXISTS (select * from master.dbo.syslogins where loginname = '{0}') ", accountLiteral) +
								string.Format("CREATE LOGIN [{0}] FROM WINDOWS ", accountIdentifier) +
								"IF NOT EXISTS (select * from sysusers where name = '_WELLETECSERVICE_') " +
								string.Format("CREATE USER _WELLETECSERVICE_ FOR LOGIN [{0}] WITH DEFAULT_SCHEMA = [{1}] ", accountIdentifier, databaseIdentifier) +
								"GRANT Select,Insert,Update,Delete,Execute TO _WELLETECSERVICE_ " +
								"IF NOT EXISTS (select 1 from sys.database_principals where name = '_WELLETECROLE_') " +
								"CREATE ROLE _WELLETECROLE_ " +		// migrated to CREATE ROLE from legacy sp_addrole
								"GRANT Select,Insert,Update,Delete,Execute TO \"_WELLETECROLE_\" " +
								"EXEC sp_addrolemember '_WELLETECROLE_', '_WELLETECSERVICE_' " +		// keeping sp_addrolemember because "The sp_addrolemember stored procedure will be removed in a future version of Microsoft SQL Server. Avoid using this feature in new development work, and plan to modify applications that currently use it. Use ALTER ROLE instead."
								"END";

			// The version is read outside the try block, so a failure here propagates unchanged. A
			// failure running the batch is rethrown as a new exception whose message holds the
			// full batch text and the original exception.
			string sqlver = DbHelper.GetSQLVersion(connectionString);
			try
			{
				DbHelper.ExecuteSqlStatement(sqlver.Contains("2000") ? query2000 : query2005plus, connectionString);
			}
			catch (Exception ex)
			{
				string msg = string.Format("Failed to execute SQL statements: {0}.\n\n{1}",
					sqlver.Contains("2000") ? query2000 : query2005plus, ex);
				throw new Exception(msg);
			}
		}

		#endregion

		#region Private methods

		#region GetScriptsDir
		static string GetScriptsDir(string installFolder, EzTrace trace)
		{
			string scriptsDir = Path.Combine(installFolder, "SqlScripts");
			if (!Directory.Exists(scriptsDir))
				throw new Exception(string.Format(loc.Get("DebugNoSqlScriptsDir", "SqlScripts dir does not exist: {0}."), scriptsDir));
			trace.Verbose(string.Format(loc.Get("DebugSqlScriptsDir", "SQL scripts folder is {0}"), scriptsDir));
			return scriptsDir;
		}
		#endregion

		/// <summary>
		/// Rewrites file with every occurrence of oldText replaced by newText. The first call saves
		/// the untouched file beside it with a .org extension, and every call reads from that copy,
		/// so replacements never stack: running twice with different values leaves only the second
		/// value. The target is deleted before the new text is written.
		/// </summary>
		static void FileTextReplacement(string file, string oldText, string newText, EzTrace trace)
		{
			trace.Info(string.Format("Performing text replacement of '{0}' with '{1}' in SQL script file '{2}'.", oldText, newText, file));

			// Path.ChangeExtension swaps the extension; for example,
			// SqlScripts\020_CreateDatabase.sql gives SqlScripts\020_CreateDatabase.org.
			string orgFile = Path.ChangeExtension(file, ".org");
			if (!File.Exists(orgFile))
				File.Copy(file, orgFile);

			using (StreamReader sr = new StreamReader(orgFile))
			{
				string sql = sr.ReadToEnd();
				sr.Close();
				sql = sql.Replace(oldText, newText);
				WelleTec.Tools.IO.File.Delete(file, true);
				using (StreamWriter sw = new StreamWriter(file))
				{
					sw.Write(sql);
					sw.Close();
				}
			}
		}

		/// <summary>
		/// Runs each pattern in list order and, within a pattern, each matching file in the order
		/// Directory.GetFiles returns them, all on the one shared open connection. A pattern with
		/// no match throws before anything from it runs, and the first failing statement stops all
		/// later statements and scripts.
		/// </summary>
		static void ExecuteScripts(IEnumerable<string> sqlScripts, string scriptsDir, SqlConnection conn, EzTrace trace, int sqlCommandTimeout)
		{
			foreach (string sqlScriptName in sqlScripts)
			{
				string[] files = Directory.GetFiles(scriptsDir, sqlScriptName);
				if (files.Length == 0)
				{
					string message = loc.Get("SqlScriptPatternNotFound", "No SQL Script file found matching: {0}");
					message = string.Format(message, Path.Combine(scriptsDir, sqlScriptName));
					throw new Exception(message);
				}
				foreach (string fileName in files)
				{
					string sqlScriptFilePath = Path.Combine(scriptsDir, fileName);
					if (!File.Exists(sqlScriptFilePath))
					{
						string message = loc.Get("SqlScriptNotFound", "SQL Script file not found: {0}");
						message = string.Format(message, sqlScriptFilePath);
						throw new Exception(message);
					}

					// Each statement parsed from the file is sent separately; the statement count
					// is logged at verbose level first.
					string[] statements = DbHelper.ParseSqlScriptFromFile(sqlScriptFilePath);
					string msg = loc.Get("CountOfSqlStatementsFound", "Executing {0} SQL statements from file '{1}'.)");
					msg = string.Format(msg, statements.Length, sqlScriptFilePath);
					trace.Verbose(msg);

					foreach (string statement in statements)
					{
						ExecuteSqlStatement(conn, statement, trace, sqlCommandTimeout);
					}
				}
			}
		}

		/// <summary>
		/// Logs the failing statement text with the exception, then rethrows with a bare throw so
		/// the caller sees the original exception and stack trace.
		/// </summary>
		static void ExecuteSqlStatement(SqlConnection connection, string statement, EzTrace trace, int sqlCommandTimeout)
		{
			try
			{
				DbHelper.ExecuteSqlStatement(statement, connection, sqlCommandTimeout);
			}
			catch (Exception ex)
			{
				trace.Error(string.Format(loc.Get("SqlStatementError","Failed to execute SQL statement: {0}"), statement), ex);
				throw;
			}
		}

		#endregion
	}
}
