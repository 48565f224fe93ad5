using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Globalization;

namespace WelleTec.Tools.Database
{
	/// <summary>
	/// DbHelper contains methods associated with Database administration at the server
	/// level as well as executing sql statements and scripts on a database.
	/// </summary>
	public class DbHelper
	{
        public static bool TestConnection(string connectionString)
        {
            Version dbVersion = DbHelper.GetDatabaseVersion(connectionString);
            return (dbVersion != null && !dbVersion.Equals(new Version(0, 0, 0, 0)));
        }

        public static Version GetDatabaseVersion(string connectionString)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                return GetDatabaseVersion(conn);
            }
        }

        public static Version GetDatabaseVersion(SqlConnection connection)
        {  
			try
            {
                SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM GlobalConfiguration", connection);
                System.Data.DataTable config = new System.Data.DataTable("GlobalConfiguration");
                // Fill opens and closes the connection itself when it is closed.
                adapter.Fill(config);
                adapter.FillSchema(config, SchemaType.Mapped);
                return config.Columns.Contains("DBVersion") ? new Version(config.Rows[0]["DBVersion"].ToString()) : new Version("9.0.0.0");
			}
			catch (SqlException)
			{
                return new Version("0.0.0.0");
			}
		}//end: GetDatabaseVersion()

		/// <summary>
		/// Determines if the given database is online by checking to see of
		/// the databasepropertyex value is set to online.
		/// </summary>
		public static bool IsOnline(RfDbConnection rfdb)
		{
			bool bOnline = false;
			try
			{
				using (SqlConnection conn = rfdb.CreateConnection(true))
				{
					using (SqlCommand cmd = conn.CreateCommand())
					{
						cmd.Connection = conn;
						cmd.CommandText = "SELECT cast(databasepropertyex(@database, 'status') as varchar)";
						cmd.Parameters.AddWithValue("@database", rfdb.Database);
						string status = (string)cmd.ExecuteScalar();
						// databasepropertyex returns NULL for an unknown database, so the cast
						// gives null and this line throws; the catch below rewraps that error.
						status = status.ToUpperInvariant();
						if (status.Contains("ONLINE"))//returns ONLINE, RESTORING, SUSPECT
						{
							bOnline = true;
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception(string.Format("Unable to determine whether the database is online: {0}", e.Message));
			}
			return bOnline;
		}//end: IsOnline()

		/// <summary>
		/// Determines if the specified database is a WelleTec database
		/// by checking its database version.
		/// </summary>
		public static bool IsWelleTec(RfDbConnection rfdb)
		{
			return IsWelleTec(rfdb.ConnectionString);
		}//end: IsWelleTec()

        /// <summary>
        /// Determines if the specified database is a WelleTec database
        /// by checking its database version.
        /// </summary>
		public static bool IsWelleTec(string connectionString)
		{
            Version dbVersion = GetDatabaseVersion(connectionString);
			bool isWelleTec = dbVersion.Major >= 9;
			return isWelleTec;
		}//end: IsWelleTec()

		/// <summary>
		/// Determines if the specified server is an MSDE server
		/// by checking what value is returned from "SELECT @@VERSION"
		/// </summary>
		public static bool IsMsde(RfDbConnection rfdb)
		{
			bool bMsde = false;
			try
			{
				using (SqlConnection conn = rfdb.CreateConnection(true))
				{
					using (SqlCommand cmd = conn.CreateCommand())
					{
						cmd.Connection = conn;

						cmd.CommandText = "SELECT @@VERSION";
						string value = (string)cmd.ExecuteScalar();
						value = value.ToUpperInvariant();
						// The @@VERSION text is searched case-insensitively because it was
						// upper-cased first.
						if (value.Contains("DESKTOP ENGINE"))
						{
							bMsde = true;
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception(string.Format("Unable to determine whether the SQL server is MSDE: {0}", e.Message));
			}
			return bMsde;
		}//end: IsMsde()

		/// <summary>
		/// Gets the SQL server's version
		/// </summary>
		public static string GetSQLVersion(string connectionString)
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return GetSQLVersion(conn);
            }
		}//end: GetSQLVersion()

        public static string GetSQLVersion(SqlConnection conn)
        {
            try
            {
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = "SELECT @@VERSION";
                    string sqlVer = (string)cmd.ExecuteScalar();
                    return sqlVer;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Unable to determine the SQL server version: {0}", e.Message));
            }
        }//end: GetSQLVersion()
        
		/// <summary>
		/// Gets the global cluster GUID from the database
		/// </summary>
		public static Guid GetClusterGUID(SqlConnection conn)
		{
			try
			{
				SqlDataAdapter adapter = new SqlDataAdapter("SELECT ClusterGUID FROM Configuration", conn);
				System.Data.DataTable config = new System.Data.DataTable("Configuration");
				adapter.Fill(config);
				adapter.FillSchema(config, SchemaType.Mapped);
				// Only the first row is read; a missing table, no rows or an invalid GUID all give
				// Guid.Empty.
				return new Guid(config.Rows[0]["ClusterGUID"].ToString());
			}
			catch (Exception)
			{
				return Guid.Empty;
			}
		}//end: GetClusterGUID()

		/// <summary>
		/// Gets the server GUID of the first server in the database
		/// </summary>
		public static Guid GetFirstServerGUID(SqlConnection conn)
		{
			try
			{
				SqlDataAdapter adapter = new SqlDataAdapter("SELECT ServerGUID FROM Configuration", conn);
				System.Data.DataTable config = new System.Data.DataTable("Configuration");
				adapter.Fill(config);
				adapter.FillSchema(config, SchemaType.Mapped);
				return new Guid(config.Rows[0]["ServerGUID"].ToString());
			}
			catch (Exception)
			{
				return Guid.Empty;
			}
		}//end: GetFirstServerGUID()

		/// <summary>
		/// Gets a list of databases on the SQL server.
		/// </summary>
		public static List<string> GetDatabases(SqlConnection conn)
		{
            List<string> dbs = new List<string>();
			try
			{
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = "SELECT name FROM sysdatabases";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            dbs.Add(reader.GetString(0));
                        }
                    }
                }
			}
			catch(Exception e)
			{
				throw new Exception(string.Format("Unable to get list of SQL databases: {0}", e.Message));
			}
            return dbs;
		}//end: GetDatabases()		    

		/// <summary>
		/// Executes each of the provided SQL statements in order within a new transaction.
		/// </summary>
		public static void ExecuteSqlStatements(string[] statements, SqlConnection conn)
		{
			// This overload commits the transaction it starts, or rolls it back on failure, and
			// the connection must already be open because BeginTransaction needs an open
			// connection.
			SqlTransaction trans = conn.BeginTransaction();
			ExecuteSqlStatements(statements, conn, trans, true, 30);
		}

		/// <summary>
		/// Executes each of the provided SQL statements in order.
		/// </summary>
		public static void ExecuteSqlStatements(string[] statements, SqlConnection conn, SqlTransaction trans, bool commitTrans, int timeout)
		{
			bool wasOpen = conn.State == ConnectionState.Open;
			
			try
			{
				if (!wasOpen)
				{
					conn.Open();
				}

				SqlCommand cmd = conn.CreateCommand();
				cmd.Connection = conn;
				cmd.Transaction = trans;
				
				string sql = null;
				try
				{					
					foreach (string statement in statements)
					{
						// sql holds the current statement so that the error message can name it;
						// it stays null if the failure happens before the first statement.
						ExecuteSqlStatement(sql = statement, conn, trans, false, timeout);
					}
				
					//We only commit if asked, if the transaction was passed in, then the caller takes care of the commit
					if(commitTrans && trans != null)
					{
						trans.Commit();
					}
				}
				catch(Exception e)
				{
					//We only rollback if asked, if the transaction was passed in, then the caller takes care of the rollback
					if (commitTrans && trans != null)
					{
						try
						{
							trans.Rollback();
						}
						catch(Exception re)
						{
							// The exception carries both the original error and the rollback
							// error.
							throw new DbHelperTransactionException(e, re);
						}

						throw new DbHelperTransactionException(e, null);
					}
					else if(sql == null)
					{
						throw;
					}
					else
					{
						throw new Exception(string.Format("Error executing: \"{0}\"", sql), e);
					}
				}
			}
			finally
			{
				if (!wasOpen)
				{
					conn.Close();
				}
			}
		}//end: ExecuteSqlStatements()

		/// <summary>
		/// Executes the given sql statement on the connection with the given timeout (in seconds).
		/// </summary>
		/// <param name="statement"></param>
		/// <param name="connection"></param>
		/// <param name="timeout">In seconds</param>
		public static void ExecuteSqlStatement(string statement, SqlConnection connection, int timeout)
		{
			ExecuteSqlStatement(statement, connection, null, false, timeout);
		}

		public static void ExecuteSqlStatement(string statement, string connection)
		{
			using (SqlConnection conn = new SqlConnection(connection))
			{
				ExecuteSqlStatement(statement, conn, null, false, 30);
			}
		}//end: ExecuteSqlStatement()

		public static void ExecuteSqlStatement(string statement, SqlConnection connection)
		{
		    ExecuteSqlStatement(statement, connection, null, false, 30);
		}//end: ExecuteSqlStatement()

		/// <summary>
		/// Executes a single SQL statement
		/// </summary>
		public static void ExecuteSqlStatement(string statement, SqlConnection conn, SqlTransaction trans, bool commitTrans, int timeout)
		{
			bool wasOpen = conn.State == ConnectionState.Open;
			
			try
			{
				if (!wasOpen)
				{
					conn.Open();
				}

				SqlCommand cmd = conn.CreateCommand();
				cmd.Connection = conn;
				cmd.Transaction = trans;
				
				try
				{
					cmd.CommandTimeout = timeout;
					cmd.CommandText = statement;
                    cmd.ExecuteNonQuery();
					
						//We only commit if asked, if the transaction was passed in, then the caller takes care of the commit
						if(commitTrans && trans != null)
						{
							trans.Commit();
						}
				}
				catch(Exception e)
				{
						if (commitTrans && trans != null)
						{
							try
							{
								trans.Rollback();
							}
							catch(Exception re)
							{
								throw new DbHelperTransactionException(e, re);
							}

							throw new DbHelperTransactionException(e, null);
						}

					throw;
				}
			}
			finally
			{
				if (!wasOpen)
				{
					conn.Close();
				}
			}//finally
		}//end: ExecuteSqlStatement()

		/// <summary>
		/// Extracts the SQL statements contained in the specified script file.
		/// GO commands that are commented out are skipped.  Each statement in the result is separated by the
		/// contents of the GO command.
		/// </summary>
		public static string[] ParseSqlScriptFromFile(string scriptFile)
		{
            using (Stream stream = File.Open(scriptFile, FileMode.Open, FileAccess.Read))
            {
                return ParseSqlScriptFromFile(stream);
            }
		}

        /// <summary>
        ///  Extracts the SQL statements contained in the specified script file.
        /// GO commands that are commented out are skipped.  Each statement in the result is separated by the
        /// contents of the GO command.
        /// </summary>
        public static string[] ParseSqlScriptFromFile(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                string streamText = reader.ReadToEnd();
                return ParseSqlScript(streamText);
            }
        }

        /// <summary>
        /// Extracts the SQL statements contained in the specified script file.
        /// GO commands that are commented out are skipped.  Each statement in the result is separated by the
        /// contents of the GO command.
        /// </summary>
        public static string[] ParseSqlScript(string script)
        {
            StringCollection list = new StringCollection();

            using (StringReader scriptReader = new StringReader(script))
            {
                string nextStatement = string.Empty;

                string curLine;
                while ((curLine = scriptReader.ReadLine()) != null)
                {
                    curLine = curLine.Trim();
                    // A GO line ends a batch only when it stands alone on its line, in any case;
                    // "GO 5" or GO inside a comment stays part of the batch.
                    if (string.Compare(curLine.ToUpper(CultureInfo.InvariantCulture), "GO") == 0)
                    {
                        // Blank batches, such as those between consecutive GO lines, are skipped.
                        if (!string.IsNullOrWhiteSpace(nextStatement))
                        {
                            list.Add(nextStatement);
                        }
                        nextStatement = string.Empty;
                    }
                    else
                    {
                        if (nextStatement != string.Empty)
                        {
                            nextStatement += Environment.NewLine;
                        }
                        nextStatement += curLine;
                    }
                }

                if (! string.IsNullOrWhiteSpace(nextStatement))
                {
                    list.Add(nextStatement);
                }
            }

            string[] result = new string[list.Count];
            list.CopyTo(result, 0);
            return result;
        }//end: ParseSqlScript()

        //CHG0035130
        /// <summary>
        /// Determines if the specified database is a shared services database
        /// </summary>
        public static bool IsSharedServicesDatabase(string connectionString)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return IsSharedServicesDatabase(conn);
            }
        }

        public static bool IsSharedServicesDatabase(SqlConnection connection)
        {
            SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT ClusterGUID,Count(*) AS ClusterCount FROM Configuration GROUP BY ClusterGUID ORDER BY ClusterCount DESC", connection);
            System.Data.DataTable config = new System.Data.DataTable("Configuration");
            try
            {
                dataAdapter.Fill(config);
            }
            catch (System.Data.SqlClient.SqlException exp)
            {
                // Error 207 (invalid column) or 208 (invalid object) means a database without the
                // shared-services schema; any other SqlException is swallowed, and FillSchema runs
                // anyway.
                if (exp.Number == 207 || exp.Number == 208)//Invalid column/
                {
                    return false;
                }
            }
            dataAdapter.FillSchema(config, SchemaType.Mapped);
            if (config.Rows.Count > 0)
            {
                // The largest cluster group comes first, so more than one server with the same
                // ClusterGUID means the database is shared.
                return (int)config.Rows[0]["ClusterCount"] > 1;
            }
            return false;
        }
        
        public static bool CanJoinSharedServicesDatabase(string connectionString, Guid serverGuid)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return CanJoinSharedServicesDatabase(conn, serverGuid);
            }
        }

        public static bool CanJoinSharedServicesDatabase(SqlConnection connection, Guid serverGuid)
        {
            // The server's own row is excluded, so a join is possible when at least one other
            // server row exists.
            SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT ClusterGUID,Count(*) AS ClusterCount FROM Configuration WHERE ServerGUID <> @serverGuid GROUP BY ClusterGUID ORDER BY ClusterCount DESC", connection);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@serverGuid", serverGuid.ToString());
            System.Data.DataTable config = new System.Data.DataTable("Configuration");
            try
            {
                dataAdapter.Fill(config);
            }
            catch (System.Data.SqlClient.SqlException exp)
            {
                if (exp.Number == 207 || exp.Number == 208)//Invalid column/object
                {
                    return false;
                }
            }
            dataAdapter.FillSchema(config, SchemaType.Mapped);
            if (config.Rows.Count > 0)
            {
                return (int)config.Rows[0]["ClusterCount"] >= 1;
            }
            return false;
        }
        //end: CHG0035130
        /// <summary>
        /// Determines if database is empty.  This is used to determine whether to install,
        /// upgrade, or overwrite.
        /// </summary>
        public static bool IsEmptyDatabase(string connectionString)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return IsEmptyDatabase(conn);
            }
        }

        public static bool IsEmptyDatabase(SqlConnection conn)
        {
			string sqlTables = "SELECT count(*) FROM sys.Tables";
			string sql2000Tables = "SELECT count(*) FROM sysobjects where type = 'U'";//type = 'U' is the documented means of determining user table names
			string sqlVer;

			try
			{
				sqlVer = GetSQLVersion(conn);

				using (SqlCommand cmd = conn.CreateCommand())
				{
					cmd.Connection = conn;
					// Servers whose version text contains "2000" do not have sys.tables, so
					// sysobjects type 'U' is used for them instead.
					cmd.CommandText = (sqlVer.Contains("2000") ? sql2000Tables : sqlTables);
					object o = cmd.ExecuteScalar();
					// object.Equals with a boxed int 0 matches only an int count of zero.
					return object.Equals(o, 0);
				}
            }
            catch (Exception e)
            {
				throw new Exception(string.Format("Unable to determine if the database is empty: {0}", e.Message));
            }
        }//end: IsEmptyDatabase()
 	}//end: DbHelper{}
}//end: namespace
