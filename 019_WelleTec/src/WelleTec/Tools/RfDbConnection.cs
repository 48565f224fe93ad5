using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Windows.Forms;
using WelleTec.Tools.Registry;

namespace WelleTec.Tools
{
	/// <summary>
	/// Reads the WelleTec SQL connection settings and builds connections from them.
	/// </summary>
	public class RfDbConnection
	{
		private static readonly Localizer loc = new Localizer();
		private readonly string server;
		private readonly string database;
		private readonly string dsn;
		private readonly string userid;
		private readonly string password;
		private readonly bool infoValid;

        /// <summary>
        /// Gets the subkey that holds the SQL connection string.
        /// </summary>
        /// <param name="computer">
        /// The machinename locator of the target.
        /// </param>
        /// <returns>The requested key.</returns>
        public static string GetWelleTecSqlConnKey(string computer)
        {
            // From 9.4 the connection string sits directly under the base key, so no subkey is
            // added.
            if (DoesUseGlobalConnectionString(computer))
            {
                return string.Empty;
            }

            WelleTec.Tools.ProductInfo.WelleTecComponents installed = WelleTec.Tools.ProductInfo.QueryInstalledComponents(computer);
            // Server takes precedence when both Server and DocTransport are installed.
            if ((installed & WelleTec.Tools.ProductInfo.WelleTecComponents.Server) != 0)
            {
                return @"\FaxServer";
            }
            if ((installed & WelleTec.Tools.ProductInfo.WelleTecComponents.DocTransport) != 0)
            {
                return @"\DocTransport";
            }

            return string.Empty;
        }

		public static bool DoesUseGlobalConnectionString(string computer)
		{
			// The global connection string is used from version 9.4 on.
			return ProductInfo.GetInstalledVersion(computer).CompareTo(new Version(9, 4)) >= 0;
		}

		/// <summary>
		/// Uses the same version test as GetWelleTecSqlConnKey, so the key and the value name
		/// always match.
		/// </summary>
		public static string GetWelleTecSqlConnValue(string computer)
		{
			if (DoesUseGlobalConnectionString(computer))
			{
				return "ODBC SqlConnection";
			}
			else
			{
				return "SqlConnection";
			}
		}

		#region Public Constructors
		public RfDbConnection() : this(string.Empty, false)
		{
		}

        public RfDbConnection(string computer) : this(computer, false)
        {
        }

        public RfDbConnection(bool throwExceptionIfInvalid) : this(string.Empty, throwExceptionIfInvalid)
        {
        }

        public RfDbConnection(string computer, bool throwExceptionIfInvalid)
		{
			// All five fields are set once here from the registry and never change afterwards.
			infoValid = GetWelleTecSqlInfo(computer, out server, out database, out dsn, out userid, out password);
			// By default a missing or invalid string is not an error, and callers check
			// FoundValidConnectionString.
			if (throwExceptionIfInvalid && !FoundValidConnectionString)
			{
				string message = loc.Get("InvalidSqlConnectionString", "The existing WelleTec SQL connection string is invalid.");
				throw new Exception(message);
			}
		}
		#endregion
		#region Public Methods
		public SqlConnection CreateConnection(bool open)
		{
			// The caller owns and must dispose the returned connection. It is opened only when
			// open is true.
			SqlConnection connection = new SqlConnection(ConnectionString);
			if (open) connection.Open();
			return connection;
		}
		#endregion

		#region Public Properties
		public string ConnectionString
		{
			get
			{
				String strConn = "";

                // User "fax", password "pw", server "db1" and database "rf" give "user
                // id=fax;password=pw;data source=db1;initial catalog=rf;". An empty user id gives
                // Windows authentication instead.
                if (userid != null && userid != String.Empty)
                {
                    strConn += String.Format("user id={0};", this.userid);
                    if (this.password !=null)                        
                    {
                        strConn += String.Format("password={0};", this.password);
                    }
                }
                else
                {
                    strConn += String.Format("Integrated Security=SSPI;Persist Security Info=True;");
                }
                strConn += String.Format("data source={0};", this.server);
				strConn += String.Format("initial catalog={0};", this.database);
			
				return strConn;
			}
		}

		/// <summary>
		/// Returns a Non-DSN connection string to the requested server
		/// and database.
		/// </summary>
		/// <param name="includeDatabase">True to include the database in the connection
		/// string, false to return a conn string for the master database.
		/// </param>
		/// <returns>The requested string.</returns>
		/// <remarks>
		/// Integrated Security is used when no user id is set.
		/// </remarks>
		public string GetNonDsnConnectionString(bool includeDatabase)
		{
			//
			// Always use the server name, even if it's the local machine, since
			// access via "localhost" will not work remotely.
			//

			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = this.Server;
			// Without a database, Initial Catalog is removed so the login's default database
			// applies.
			if (includeDatabase && !string.IsNullOrEmpty(database))
				builder.InitialCatalog = this.database;
			else
				builder.Remove("Initial Catalog");

            // A null or empty user id selects Windows authentication. A user id and password are
            // set only otherwise.
            builder.IntegratedSecurity = string.IsNullOrEmpty(UserID);
            if (!builder.IntegratedSecurity)
            {
                builder.UserID = UserID;
                builder.Password = Password;
            }
            return builder.ConnectionString;
        }

		public string Server
		{
			get { return server;}
		}

		public string Database
		{
			get { return database;}
		}

		public string UserID
		{
			get { return userid; }
		}

		public string Password
		{
			get { return password; }
		}

		public string DSNName
		{
			get { return dsn; }
		}

		/// <summary>
		/// Gets a value indicating whether a valid connection string was found by the constructor.
		/// </summary>
		/// <value>
		/// true if a valid connection string was found by the constructor and false otherwise.
		/// </value>
		public bool FoundValidConnectionString
		{
			get { return infoValid;	}
		}

		public bool IsLocalServer
		{
			get { return SqlHelper.IsLocalServer(server);}
		}
		#endregion

		#region Public Static Methods
		public static bool GetWelleTecSqlInfo(string computer, out string server, out string database, out string dsn, out string uid, out string pwd)
		{
			// Default return false
			bool bRet = false;

			// Outputs start as null, so a missing registry value returns false with every output
			// null.
			server = null;
			database = null;
			dsn = null;
			uid = null;
			pwd = null;

			// SQL Server Location and name for WelleTec
			string regSqlConnKey = ProductInfo.GetBaseRegKey(computer) +  
                GetWelleTecSqlConnKey(computer);
			string regSqlConnValue = GetWelleTecSqlConnValue(computer);
			string sSQLConn = (string) Registry.RegistryUtil.GetValue(regSqlConnKey, regSqlConnValue, null);

            if (sSQLConn != null)
			{
                // Parse the full connection string
                CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromOdbcConnectionString(sSQLConn);

                // The user id and the decrypted password always come
                // from the connection string itself.
                uid = builder.UserID;
                // Decryption depends on the installed version of the target computer, so it runs
                // before Password is read.
                builder.DecryptPassword(ProductInfo.Service.Server, ProductInfo.GetInstalledVersion(computer));
                pwd = builder.Password;
                // With SQL authentication a missing password becomes "", so ConnectionString still
                // writes a password entry.
                if (!builder.IntegratedSecurity && pwd == null)
                {
                    pwd = "";
                }

                // Next, is this a DSN reference or an actual SQL
                // connection string?  If this is indicated by DSN=..., then
                // the server and database are looked up from the DSN.
                OdbcConnectionStringBuilder odBuilder = new OdbcConnectionStringBuilder(sSQLConn);
                // If a DSN is named, server and database come from that DSN's registry entry. The
                // user id and password always come from this string.
                dsn = odBuilder.Dsn;

                if (!String.IsNullOrEmpty(dsn))
                {
                    // Look up the DSN information for the settings
                    // that are not password related, namely the server
                    // name and the database.
                    // UID and pwd still come from the existing data.

                    bRet = GetDsnInfo(computer, dsn, out server, out database);
                }
                else
                {
                    // We're using the actual SQL Connection string,
                    // and we can just pick it apart.
                    bRet = (builder.HasDataSource && builder.HasInitialCatalog);
                    server = builder.DataSource;
                    database = builder.InitialCatalog;
                }
			}

			return bRet;
		}

		public static bool GetDsnInfo(string computer, string dsn, out string server, out string database)
		{
			// For computer "fax01" and DSN "RF", values are read from ODBC.INI\RF on fax01.
			string regODBC = Registry.RegistryUtil.MakeRemotePath(
				computer, @"\HKLM\SOFTWARE\ODBC\ODBC.INI\"
			);
			// Default Return...
			bool bRet = false;

			server = null;
			database = null;

			// See if this odbc exists first
			if (Registry.RegistryUtil.Exists(regODBC + dsn))
			{
				// Server is what matters
				server = (string) Registry.RegistryUtil.GetValue(regODBC + dsn, "Server", null);
				database = (string) Registry.RegistryUtil.GetValue(regODBC + dsn, "Database", null);

                // Replace a local server specifier by the target computer's name.
                if (server != null && server.StartsWith(@"localhost\", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Computer "FAX01" and server "localhost\SQLEXPRESS" give "FAX01\SQLEXPRESS".
                    // The prefix test ignores case, and a bare "localhost" with no instance is
                    // left unchanged.
                    server = computer + @"\" + server.Substring(@"localhost\".Length);
                }

                // Now, we've got everything we need to return...
                if (!String.IsNullOrEmpty(server) && !String.IsNullOrEmpty(database))
                    bRet = true;
			}

			return bRet;
		}
		#endregion
	}
}
