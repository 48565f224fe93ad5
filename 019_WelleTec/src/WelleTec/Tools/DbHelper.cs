#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;	// StringCollection
using System.Globalization;
using Microsoft.Win32;

using WelleTec.Tools;
using WelleTec.Tools.Utilities;

using WelleTec.Tools.Encryption;

#endregion Using Directives

namespace WelleTec.Tools {
	/// <summary>
	/// This class deals with connection mechanisms, as well as database operation support
	/// like restore devices and backup tasks
	/// </summary>
	public class DbHelper {
		#region Public Methods

		public static bool TestConnection(string connectionString) {
			// A rough test of the database would be to see if we can get it's version
			Version dbversion = GetDatabaseVersion(connectionString);
			return dbversion != null && dbversion != new Version("0.0.0.0");
		}

		public static Version GetDatabaseVersion(string connectionString) {
			using(SqlConnection conn = new SqlConnection(connectionString)) {
				return GetDatabaseVersion(conn);
			}
		}

		public static Version GetDatabaseVersion(SqlConnection connection) {
			try {
				const string strVersionExtractor = "SELECT * FROM GlobalConfiguration";
				SqlDataAdapter adapt = new SqlDataAdapter(strVersionExtractor, connection);
				DataTable dt = new DataTable("GlobalConfiguration");
				adapt.Fill(dt);
				// The schema is filled after the rows, so the column check below only sees columns
				// the query returned.
				adapt.FillSchema(dt, SchemaType.Mapped);

				// recognize and handle v9.0 databases
				if(dt.Columns.Contains("DBVersion"))
					return new Version(dt.Rows[0]["DBVersion"].ToString());
				else
					return new Version("9.0.0.0");
			} catch(SqlException) {
				return new Version("0.0.0.0");
			}
		}

		//  This method is used to determine whether the specified database is online
		//  Necessary when putting Recipient Center database OffLine

		/// <summary>
		/// IsOnline method used to determine whether the specified database is online
		/// </summary>
		/// <param name="rfdb">Database connection object</param>
		/// <returns>A Boolean value... true if the database state is online, false if not</returns>
		public static bool IsOnline(RfDbConnection rfdb) {
			bool bRes = false;

			try {
				using(SqlConnection sqlCon = rfdb.CreateConnection(true)) {
					using(SqlCommand sqlView = sqlCon.CreateCommand()) {
						sqlView.Connection = sqlCon;

						sqlView.CommandText = "SELECT cast(databasepropertyex(@database, 'status') as varchar)";
						sqlView.Parameters.AddWithValue("@database", rfdb.Database);

						// If the database name is unknown the cast returns NULL. resState is then
						// null, and the NullReferenceException ends in the wrapping exception
						// below.
						string resState = (string)sqlView.ExecuteScalar();
						resState = resState.ToUpperInvariant();

						if(resState.Contains("ONLINE"))
							bRes = true;
					}
				}
			} catch(Exception ex) {
				// Only the outer message is kept; the original exception is not attached as
				// InnerException.
				throw new Exception(String.Format("Unable to determine whether the database is online: {0}", ex.Message));
			}

			return bRes;

		}

		#region IsWelleTec

		/// <summary>
		/// Determines whether the database described by the connection is a WelleTec database.
		/// </summary>
		/// <param name="rfdb">RfDbConnection object that describes the parameters of the connection.</param>
		/// <returns>A Boolean value... true if this is a WelleTec database (not any other type of database), false if not</returns>
		public static bool IsWelleTec(RfDbConnection rfdb) {
			return IsWelleTec(rfdb.ConnectionString);
		}
		
		/// <summary>
		/// WelleTec 9.5 finally provides a version table with which we can
		/// determine if we're connected to a WelleTec database or something else.
		/// Database versions conforming to 9.0.0.0 are database versions that belong
		/// to WelleTec.
		/// </summary>
		/// <returns>True if the database version is 9 or greater.</returns>
		public static bool IsWelleTec(string connectionString) {
			Version version = GetDatabaseVersion(connectionString);
			bool result = version.Major >= 9;
			return result;
		}
		#endregion IsWelleTec

		//  This method is used to determine whether the specified database resides on MSDE or not
		//  Necessary If MSDE, will need to use SCM to shut sql server down

		/// <summary>
		/// IsMsde method used to determine whether the specified database resides on MSDE or not
		/// </summary>
		/// <param name="rfdb">Database connection object</param>
		/// <returns>A Boolean value... true if SQL server is MSDE, false if not</returns>
		public static bool IsMsde(RfDbConnection rfdb) {
			bool bRes = false;

			try {
				using(SqlConnection sqlCon = rfdb.CreateConnection(true)) {
					using(SqlCommand sqlView = sqlCon.CreateCommand()) {
						sqlView.Connection = sqlCon;

						sqlView.CommandText = "SELECT @@VERSION";

						string resState = (string)sqlView.ExecuteScalar();
						resState = resState.ToUpperInvariant();

						// Matches the "Desktop Engine" edition text in @@VERSION, in any case.
						if(resState.Contains("DESKTOP ENGINE"))
							bRes = true;
					}
				}
			} catch(Exception ex) {
				throw new Exception(String.Format("Unable to determine whether the SQL server is MSDE: {0}", ex.Message));
			}
			return bRes;

		}

		//  This method is used to determine type of SQL Server we are dealing with (unauthenticated)
		public static string GetSQLVersion(string connectionString) {
			using(SqlConnection conn = new SqlConnection(connectionString)) {
				conn.Open();

				return GetSQLVersion(conn);
			}
		}

		/// <summary>
		/// GetSQLVersion method used to determine type of SQL Server we are dealing with  (unauthenticated)
		/// </summary>
		/// <param name="conn">Database connection object</param>
		/// <returns>string contining the version </returns>
		public static string GetSQLVersion(SqlConnection conn) {

			try {
				using(SqlCommand sqlView = conn.CreateCommand()) {
					sqlView.Connection = conn;


					sqlView.CommandText = "SELECT @@VERSION";

					return (string)sqlView.ExecuteScalar();
				}
			} catch(Exception ex) {
				throw new Exception(String.Format("Unable to determine the SQL server version: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Gets the GUID associated with the given database.  This method implies that the target database
		/// is fully configured for WelleTec use, that it is a recipient center database, and that
		/// all configured servers are using this database to share information.
		/// </summary>
		/// <param name="conn">SqlConnection that the operation is executed on.</param>
		/// <returns>Guid that represents the current WelleTec configuration.</returns>
		public static Guid GetClusterGUID(SqlConnection conn) {
			try {
				const string strEnterpriseExtractor = "SELECT ClusterGUID FROM Configuration";
				SqlDataAdapter adapt = new SqlDataAdapter(strEnterpriseExtractor, conn);
				DataTable dt = new DataTable("Configuration");
				adapt.Fill(dt);
				adapt.FillSchema(dt, SchemaType.Mapped);

				// Reads the first row only. Any failure, including no rows or text that is not a
				// GUID, gives Guid.Empty.
				return new Guid(dt.Rows[0]["ClusterGUID"].ToString());
			} catch(Exception) {
				return Guid.Empty;
			}
		}

		public static Guid GetFirstServerGUID(SqlConnection conn) {
			try {
				const string strEnterpriseExtractor = "SELECT ServerGUID FROM Configuration";
				SqlDataAdapter adapt = new SqlDataAdapter(strEnterpriseExtractor, conn);
				DataTable dt = new DataTable("Configuration");
				adapt.Fill(dt);
				adapt.FillSchema(dt, SchemaType.Mapped);

				return new Guid(dt.Rows[0]["ServerGUID"].ToString());
			} catch(Exception) {
				return Guid.Empty;
			}
		}

		public static List<string> GetDatabases(SqlConnection conn) {
			List<string> myDbList = new List<string>();

			try {
				using(SqlCommand sqlView = conn.CreateCommand()) {
					sqlView.Connection = conn;


					sqlView.CommandText = "SELECT name FROM sysdatabases";

					using(SqlDataReader rdr = sqlView.ExecuteReader()) {
						while(rdr.Read()) {
							myDbList.Add(rdr.GetString(0));
						}
					}
				}
			} catch(Exception ex) {
				throw new Exception(String.Format("Unable to get list of SQL databases: {0}", ex.Message));
			}
			return myDbList;
		}


		/// <summary>
		/// ExecSqlStmt method used to execute sql statements
		/// WARNING!!! SqlConnection object passed in must be initialized for proper use
		/// </summary>
		/// <param name="statements">Sql statement strings</param>
		/// <param name="conn">Connection object for sql server where database exists</param>
		/// <returns>Void</returns>
		public static void ExecuteSqlStatements(string[] statements, SqlConnection conn) {
			// A transaction is begun on conn, which must already be open. The callee sees it open
			// and so leaves it open afterwards.
			ExecuteSqlStatements(statements, conn, conn.BeginTransaction(), true, 30);
		}

		public static void ExecuteSqlStatements(string[] statements, SqlConnection conn, SqlTransaction trans, bool commitTrans, int timeout) {
			bool isConnOpen = conn.State == ConnectionState.Open;
			try {
				if(!isConnOpen)
					conn.Open();

				SqlCommand commSql = conn.CreateCommand();
				commSql.Connection = conn;
				commSql.Transaction = trans;

				try {
					foreach(string statement in statements)
						ExecuteSqlStatement(statement, conn, trans, false, timeout);

					if(commitTrans && trans != null)
						trans.Commit();
				} catch(Exception ex) {
					if(commitTrans && trans != null) {
						try {
							trans.Rollback();
						}
						catch(Exception exRoll) {
							// Both the failure and the rollback failure are reported. A successful
							// rollback still rethrows, wrapped with no second exception.
							throw new DbHelperTransactionException(ex, exRoll);
						}
						throw new DbHelperTransactionException(ex, null);
					} else
						throw;
				}
			} finally {
				// The connection is closed only when this method opened it, so a caller's open
				// connection stays open.
				if(!isConnOpen)
					conn.Close();
			}
		}

		/// <summary>
		/// ExecSqlStmt method used to execute sql statements
		/// WARNING!!! SqlConnection object passed in must be initialized for proper use
		/// </summary>
		/// <param name="statement">Sql statement string</param>
		/// <param name="connection">Connection object for sql server where database exists</param>
		public static void ExecuteSqlStatement(string statement, SqlConnection connection, int timeout) {
			ExecuteSqlStatement(statement, connection, null, false, timeout);
		}

		public static void ExecuteSqlStatement(string statement, string connection) {
			using(SqlConnection conn = new SqlConnection(connection)) {
				ExecuteSqlStatement(statement, conn, null, false, 30);
			}
		}

		public static void ExecuteSqlStatement(string statement, SqlConnection connection) {
			ExecuteSqlStatement(statement, connection, null, false, 30);
		}

		/// <summary>
		/// ExecSqlStmt method used to execute sql statements
		/// WARNING!!! SqlConnection object passed in must be initialized for proper use
		/// </summary>
		/// <param name="statement">Sql statement string</param>
		/// <param name="conn">Connection object for sql server where database exists</param>
		/// <returns>Void</returns>
		public static void ExecuteSqlStatement(string statement, SqlConnection conn, SqlTransaction trans, bool commitTrans, int timeout) {
			bool isConnOpen = conn.State == ConnectionState.Open;
			try {
				if(!isConnOpen)
					conn.Open();

				SqlCommand commSql = conn.CreateCommand();
				commSql.Connection = conn;
				commSql.Transaction = trans;

				try {
					// Seconds; 0 means no limit in ADO.NET.
					commSql.CommandTimeout = timeout; // this can take a while
					commSql.CommandText = statement;
					commSql.ExecuteNonQuery();
					if(commitTrans && trans != null)
						trans.Commit();
				} catch(Exception ex) {
					if(commitTrans && trans != null) {
						try {
							trans.Rollback();
						} catch(Exception exRoll) {
							throw new DbHelperTransactionException(ex, exRoll);
						}
						throw new DbHelperTransactionException(ex, null);
					} else
						throw;
				}
			} finally {
				if(!isConnOpen)
					conn.Close();
			}
		}

		/// <summary>
		/// Parses a SQL Script into runnable statements.
		/// </summary>
		/// <param name="scriptFile">The path to a SQL Script to run.</param>
		/// <returns>An array of strings which are statements to execute in order.</returns>
		/// <see cref="ParseSqlScript"/>
		public static string[] ParseSqlScriptFromFile(string scriptFile) {
			using(Stream fileStream = File.Open(scriptFile, FileMode.Open, FileAccess.Read)) {
				return ParseSqlScriptFromFile(fileStream);
			}
		}

		/// <summary>
		/// Parses a SQL Script into runnable statements.
		/// </summary>
		/// <param name="stream">A stream containing the SQL Script.</param>
		/// <returns>An array of strings which are statements to execute in order.</returns>
		/// <see cref="ParseSqlScript"/>
		public static string[] ParseSqlScriptFromFile(Stream stream) {
			using(StreamReader reader = new StreamReader(stream)) {
				string inputScript = reader.ReadToEnd();
				return ParseSqlScript(inputScript);
			}
		}

		/// <summary>
		/// Parses a SQL Script into runnable statements.  This method is optimized to handle
		/// files up to approximately 64k.
		/// </summary>
		/// <param name="script">The input SQL script.</param>
		/// <returns>An array of strings which are statements to execute in order of SQL statements found by GO.</returns>
		/// <remarks>GO is not a valid reserved SQL Directive, it must be sent by the client (this class) for proper execution</remarks>
		public static string[] ParseSqlScript(string script) {
			StringCollection coll = new StringCollection();

			using(StringReader reader = new StringReader(script)) {
				string line = string.Empty;
				string str = string.Empty;

				while((line = reader.ReadLine()) != null) {
					line = line.Trim();

					// A "GO" line ends a batch no matter what case or whitespace it has. Text
					// after the last GO is added as a final batch once the script is read.
					if(string.Compare(line.ToUpper(CultureInfo.InvariantCulture), "GO") == 0) {
						// A GO with no text since the last one adds no empty batch.
						if(str != string.Empty)
							coll.Add(str);
						str = string.Empty;
					} else {
						// Lines are trimmed, so indentation is lost but line breaks are kept.
						if(str != string.Empty) str += Environment.NewLine;
						str += line;
					}
				}
				if(str != string.Empty)
					coll.Add(str);
			}

			string[] arr = new string[coll.Count];
			coll.CopyTo(arr, 0);

			return arr;
		}


		#region IsSharedServicesDatabase

		/// <summary>
		/// Determines if the provided database is a Shared Services database.
		/// </summary>
		/// <param name="connectionString">The connection string of the database to be checked.</param>
		/// <returns>True if the database has more than one server.</returns>
		public static bool IsSharedServicesDatabase(string connectionString) {
			using(SqlConnection connection = new SqlConnection(connectionString)) {
				connection.Open();

				return IsSharedServicesDatabase(connection);
			}
		}

		public static bool IsSharedServicesDatabase(SqlConnection connection) {
			SqlDataAdapter adapter = new SqlDataAdapter("SELECT ClusterGuid,Count(*) AS ClusterCount FROM Configuration GROUP BY ClusterGUID ORDER BY ClusterCount DESC", connection);
			DataTable dt = new DataTable("Configuration");
			try {
				adapter.Fill(dt);
			} catch(SqlException ex) {
				// 207 and 208 are the SQL Server errors for an invalid column and an invalid
				// object. Any other SqlException is swallowed and the method goes on with an empty
				// table.
				if(ex.Number == 207 || ex.Number == 208) {	// Config Table does not exist
					return false;
				}
			}

			adapter.FillSchema(dt, SchemaType.Mapped);
			if(dt.Rows.Count > 0)
				return (int)dt.Rows[0]["ClusterCount"] > 1;
			else
				return false;
		}

		#endregion IsSharedServicesDatabase


		#region CanJoinSharedServicesDatabase

		/// <summary>
		/// Determines if the current server can be added to a Shared Services cluster or if it is blocked for
		/// being a different version.
		/// </summary>
		/// <param name="connectionString">The target database's connection string.</param>
		/// <param name="serverGuid">The source server's unique identifier.</param>
		/// <returns>True if the cluster version allows the addition of this server.</returns>
		public static bool CanJoinSharedServicesDatabase(string connectionString, Guid serverGuid) {
			using(SqlConnection connection = new SqlConnection(connectionString)) {
				connection.Open();

				return CanJoinSharedServicesDatabase(connection, serverGuid);
			}
		}
		public static bool CanJoinSharedServicesDatabase(SqlConnection connection, Guid serverGuid) {
			// The caller's own server row is excluded, so a cluster that holds only this server
			// counts as empty.
			SqlDataAdapter adapter = new SqlDataAdapter("SELECT ClusterGuid,Count(*) AS ClusterCount FROM Configuration WHERE ServerGUID <> @serverGuid GROUP BY ClusterGUID ORDER BY ClusterCount DESC", connection);
			adapter.SelectCommand.Parameters.AddWithValue("@serverGuid", serverGuid.ToString());
			DataTable dt = new DataTable("Configuration");
			try {
				adapter.Fill(dt);
			} catch(SqlException ex) {
				// A missing column (207) or a missing table (208) returns false here.
				if(ex.Number == 207 || ex.Number == 208) {	// Configuration Table does not exist
					return false;
				}
			}

			adapter.FillSchema(dt, SchemaType.Mapped);
			if(dt.Rows.Count > 0)
				return (int)dt.Rows[0]["ClusterCount"] >= 1;
			else
				return false;
		}

		#endregion CanJoinSharedServicesDatabase


		#region IsEmptyDatabase

		/// <summary>
		/// Determines whether the database specified by the Connection string is completely empty or not.
		/// </summary>
		/// <param name="connectionString">A valid database connection string.</param>
		/// <returns>True if the database is empty and all tables can be destroyed.</returns>
		/// <remarks>This method is compatible with SQL Server 2000 or greater.</remarks>
		public static bool IsEmptyDatabase(string connectionString) {
			using(SqlConnection connection = new SqlConnection(connectionString)) {
				connection.Open();

				return IsEmptyDatabase(connection);
			}
		}

		/// <summary>
		/// Determines whether the database specified by the connected SQL Connection is completely empty or not.
		/// </summary>
		/// <param name="conn">A valid database SQL connection.</param>
		/// <returns>True if the database is empty and all tables can be destroyed.</returns>
		public static bool IsEmptyDatabase(SqlConnection conn) {
			// values obtained from Books Online, Counting the Number of Tables in a database
			const string stmt2k5 = "SELECT count(*) FROM sys.Tables";
			const string stmt2k = "SELECT count(*) FROM sysobjects where type = 'U'";

			try {
				string myString = GetSQLVersion(conn);
				using(SqlCommand commSql = conn.CreateCommand()) {
					commSql.Connection = conn;

					// @@VERSION text holding "2000" picks the sysobjects query, because sys.Tables
					// does not exist there.
					commSql.CommandText = (myString.Contains("2000")) ? stmt2k : stmt2k5;

					object o = commSql.ExecuteScalar();
					// COUNT(*) comes back as a boxed int, so it must be compared with the int 0
					// through Equals.
					return Object.Equals(o, 0);
				}
			} catch(Exception ex) {
				throw new Exception(String.Format("Unable to determine if the database is empty: {0}", ex.Message));
			}
		}
		#endregion IsEmptyDatabase

		#endregion
	}
}
