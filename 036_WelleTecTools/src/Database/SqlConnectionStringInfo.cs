using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Odbc;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Text;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.Database
{
	/// <summary>
	/// General-purpose package for holding information about SQL connections
	/// </summary>
	/// <remarks>
	/// This class was created to support WebAccess' existing but non-standard
	/// connection string format, which contains both admin and user connection string
	/// data.
	/// </remarks>
	public class SqlConnectionStringInfo
	{
		/// <summary>
		/// Initializes a blank instance
		/// </summary>
		public SqlConnectionStringInfo()
		{
			commonBuilder = new SqlConnectionStringBuilder();
			users = new Dictionary<SqlConnectionStringRole,SqlConnectionStringUserInfo>();
			// One entry is created per role value, so the users lookups in this class always find
			// the role's entry.
			foreach(SqlConnectionStringRole role in Enum.GetValues(typeof(SqlConnectionStringRole)))
			{
				users.Add(role, new SqlConnectionStringUserInfo());
			}
		}
		/// <summary>
		/// Initializes a new instance with common, user, and admin SQL connection strings
		/// </summary>
		/// <param name="commonConnectionString"></param>
		/// <param name="userConnectionString"></param>
		/// <param name="adminConnectionString"></param>
		public SqlConnectionStringInfo(string commonConnectionString, string userConnectionString, string adminConnectionString)
			: this()
		{
			SetConnectionStrings(commonConnectionString, userConnectionString, adminConnectionString);
		}
		/// <summary>
		/// Sets the connection string information given the combonents of the WA
		/// connstring format
		/// </summary>
		/// <param name="commonConnectionString"></param>
		/// <param name="userConnectionString"></param>
		/// <param name="adminConnectionString"></param>
		public void SetConnectionStrings(string commonConnectionString, string userConnectionString, string adminConnectionString)
		{
			CommonConnectionString = commonConnectionString;
			UserConnectionStringFragment = userConnectionString;
			AdminConnectionStringFragment = adminConnectionString;
		}
		/// <summary>
		/// Parses a set of command line arguments for standard options.
		/// </summary>
		/// <param name="commonOptionName">The option name, including the hyphen (-) or slash (/) for the common connection string.</param>
		/// <param name="userOptionName">The option name, including the hyphen (-) or slash (/) for the user connection string.</param>
		/// <param name="adminOptionName">The option name, including the hyphen (-) or slash (/) for the admin connection string.</param>
		/// <param name="args">The array of command line arguments to parse</param>
		public void Parse( string commonOptionName, string userOptionName, string adminOptionName, string[] args )
		{
      // The current value is passed as the default, so an option missing from args leaves the
      // existing setting in place; assigning it also strips any credentials.
      CommonConnectionString = CommandLine.GetOptionValue(args, commonOptionName, CommonConnectionString);
			users[SqlConnectionStringRole.User].Parse( userOptionName, args );
			users[SqlConnectionStringRole.Admin].Parse( adminOptionName, args );
		}

		/// <summary>
		/// Gets or sets the common connection string. This string should identify the SQL database information (Data Source and Initial Catalog).
		/// </summary>
		public string CommonConnectionString
		{
			get { return commonBuilder.ConnectionString; }
			set
			{
				commonBuilder.ConnectionString = value;
				// Only server and database settings are kept here; credentials always come from
				// the per-role user info, so any identity in the common string is dropped.
				commonBuilder.Remove("Integrated Security");
				commonBuilder.Remove("User ID");
				commonBuilder.Remove("Password");
			}
		}

		/// <summary>
		/// Gets or sets the Initial Catalog (database) value of the common connection string.
		/// </summary>
		public string CommonInitialCatalog
		{
			get { return commonBuilder.InitialCatalog; }
			set { commonBuilder.InitialCatalog = value; }
		}

		/// <summary>
		/// Gets or sets the Data Source value of the common connection string.
		/// </summary>
		public string CommonDataSource
		{
			get { return commonBuilder.DataSource; }
			set { commonBuilder.DataSource = value; }
		}

		/// <summary>
		/// Gets whether this instance has Data Source value
		/// </summary>
		public bool HasDataSource
		{
			get { return !string.IsNullOrEmpty(CommonDataSource); }
		}

    /// <summary>
    /// Gets or sets the user connection string.
    /// </summary>
    public string UserConnectionStringFragment
    {
      get { return users[SqlConnectionStringRole.User].ConnectionString; }
      set { users[SqlConnectionStringRole.User].ConnectionString = value; }
    }

    /// <summary>
    /// Gets or sets the admin connection string.
    /// </summary>
    public string AdminConnectionStringFragment
    {
      get { return users[SqlConnectionStringRole.Admin].ConnectionString; }
      set { users[SqlConnectionStringRole.Admin].ConnectionString = value; }
    }

		public SqlConnectionStringUserInfo GetUserInfo(SqlConnectionStringRole role)
		{
			return users[role];
		}
		/// <summary>
		/// Gets the combined connection string for a specified role (user or admin).
		/// </summary>
		/// <param name="role"></param>
		/// <returns></returns>
		public string GetString(SqlConnectionStringRole role)
		{
			return GetString( role, SqlConnectionStringOptions.None );
		}
		/// <summary>
		/// Gets the combined connection string for a specified role (user or admin).
		/// </summary>
		/// <param name="role"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		public string GetString(SqlConnectionStringRole role, SqlConnectionStringOptions options)
		{
      // The builder is rebuilt from the common settings on every call, so per-role credentials and
      // options never leak back into commonBuilder.
      CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromSqlConnectionStringBuilder( commonBuilder );
			builder.IntegratedSecurity = users[role].IntegratedSecurity;
			// With integrated security any user ID or password is stripped, so the options switch
			// that follows never applies.
			if(builder.IntegratedSecurity)
			{
				builder.RemoveUserID();
				builder.RemovePassword();
			}
			else
			{
				builder.UserID = users[role].UserID;
				builder.Password = users[role].Password;

				// This switch matches options with NoInitialCatalog masked out, so a password option
				// combined with NoInitialCatalog still applies.
				switch(options & ~SqlConnectionStringOptions.NoInitialCatalog)
				{
					case SqlConnectionStringOptions.EncryptPassword:
						builder.EncryptPassword( ProductInfo.Service.Server, null );
						break;
					case SqlConnectionStringOptions.EncryptPasswordWithToken:
						builder.EncryptPassword( ProductInfo.Service.Remoting, null );
						break;
					case SqlConnectionStringOptions.HidePassword:
						builder.HidePassword();
						break;
				}
			}

			// NoInitialCatalog is tested as a flag, so it takes effect whether given alone or
			// combined with other options.
			if( (options & SqlConnectionStringOptions.NoInitialCatalog) != 0 )
			{
				builder.RemoveInitialCatalog();
			}
			else
			{
				builder.InitialCatalog = CommonInitialCatalog;
			}
			
			return builder.ToSqlConnectionString();
		}
		/// <summary>
		/// Converts a SQL connection string to ODBC format
		/// </summary>
		/// <param name="sqlConnectionString"></param>
		/// <param name="service"></param>
		/// <returns></returns>
		public static string ConvertToOdbc(string sqlConnectionString, ProductInfo.Service service)
		{
			CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromSqlConnectionString( sqlConnectionString );
			// The password is always encrypted for the given service before conversion, so the
			// ODBC result never carries it in plain form.
			builder.EncryptPassword( service, null );
			return builder.ToOdbcConnectionString();
		}

    /// <summary>
    /// Returns the connection string with its password hidden
    /// </summary>
    /// <remarks>
    /// Same behavior as HidePassword()
    /// </remarks>
    /// <param name="connectionString"></param>
    /// <returns></returns>
		public static string ConvertToHiddenPassword(string connectionString)
		{
      CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromSqlConnectionString( connectionString );
			builder.HidePassword();
			return builder.ToSqlConnectionString();
		}

		private readonly SqlConnectionStringBuilder commonBuilder;
		private readonly Dictionary<SqlConnectionStringRole,SqlConnectionStringUserInfo> users;

    private const string CONN_PASSWORD_ENCRYPTION_KEY_FS = "<ENCRYPTION_KEY_FS>";
    private const string CONN_PASSWORD_ENCRYPTION_KEY_DT = "<ENCRYPTION_KEY_DT>";
    private const string CONN_PASSWORD_ENCRYPTION_KEY_COMMON = "<ENCRYPTION_KEY_COMMON>";
    private const string CONN_PASSWORD_ENCRYPTION_KEY_PROD = "";
	}

  /// <summary>
  /// Thrown by SqlHelper.ExecuteTransaction when a SqlException occurs
  /// and a failed rollback is encountered
  /// </summary>
  public class DbHelperTransactionException : Exception
  {
    public Exception OriginalException;
    public Exception RollbackException;

    public DbHelperTransactionException(Exception original, Exception rollback)
      : base(GetMessage(rollback))
    {
      OriginalException = original;
      RollbackException = rollback;
    }

    static private string GetMessage(Exception rollback)
    {
      // A null rollback exception means the rollback succeeded; only the message differs, and the
      // original exception is kept either way.
      if(rollback == null)
      {
        return string.Format("SQL error occurred; transaction rollback succeeded.");
      }
      else
      {
        return string.Format("SQL error occurred; transaction rollback failed.");
      }
    }
  }

	/// <summary>
	/// Encapsulates WelleTec DB connection information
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
		/// Retrives connection configuration value name
		/// </summary>
		/// <param name="computer"></param>
		/// <returns></returns>
		public static string GetWelleTecSqlConnKey(string computer)
		{
			// Installed versions of 9.4 or later read one shared value under the base key, so no
			// component subkey is added.
			if(DoesUseGlobalConnectionString(computer))
				return string.Empty;

			ProductInfo.WelleTecComponents installed = ProductInfo.QueryInstalledComponents(computer);
			// Server takes precedence, so a machine with both components installed reads the
			// FaxServer subkey.
			if((installed & ProductInfo.WelleTecComponents.Server) != 0)
			{
				return @"\FaxServer";
			}
			else if((installed & ProductInfo.WelleTecComponents.DocTransport) != 0)
			{
				return @"\DocTransport";
			}
			else
			{
				return string.Empty;
			}
		}
		public static bool DoesUseGlobalConnectionString(string computer)
		{
			// Versions are compared numerically, e.g. 9.10 counts as later than 9.4.
			return ProductInfo.GetInstalledVersion(computer).CompareTo(new Version("9.4")) >= 0;
		}
		/// <summary>
		/// Retrives connection string value name
		/// </summary>
		/// <param name="computer"></param>
		/// <returns></returns>
		public static string GetWelleTecSqlConnValue(string computer)
		{
			// The value name is tied to the same version check as the subkey, so the two must stay
			// in step.
			if(DoesUseGlobalConnectionString(computer))
				return @"ODBC SqlConnection";
			return "SqlConnection";
		}

		/// <summary>
		/// Initializes new object.
		/// </summary>
		public RfDbConnection()
			: this(string.Empty, false)
		{
		}
		public RfDbConnection(string computer)
			: this(computer, false)
		{
		}
		/// <summary>
		/// Initializes new object.
		/// </summary>
		/// <param name="throwExceptionIfInvalid"> Whether to throw an exception if no valid connection string found </param>
		public RfDbConnection(bool throwExceptionIfInvalid)
			: this(string.Empty, throwExceptionIfInvalid)
		{
		}

		/// <summary>
		/// Initializes new object
		/// </summary>
		/// <param name="computer"></param>
		/// <param name="throwExceptionIfInvalid"> Whether to throw an exception if no valid connection string found </param>
		public RfDbConnection(string computer, bool throwExceptionIfInvalid)
		{
			// All fields are filled even when the stored string is invalid; they may then be null
			// and should be checked with FoundValidConnectionString.
			infoValid = GetWelleTecSqlInfo(computer, out server, out database, out dsn, out userid, out password);

			if(throwExceptionIfInvalid && !FoundValidConnectionString)
			{
        string msg = loc.Get("InvalidSqlConnectionString", "The existing WelleTec SQL connection string is invalid.");
				throw new Exception(msg);
			}
		}

		/// <summary>
		/// Creates a new SqlConnection instance, optionally opened
		/// </summary>
		/// <returns></returns>
		public SqlConnection CreateConnection(bool open)
		{
			SqlConnection conn = new SqlConnection(ConnectionString);
			if(open)
				conn.Open();
			return conn;
		}

		/// <summary>
		/// Constructs proper connection string, assuming there is no DSN.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				string result = "";
				// An empty user ID falls back to integrated security, and a null password is left
				// out entirely rather than written as empty.
				if((userid != null) && (userid != string.Empty))
				{
					result += String.Format("user id={0};", userid);
					if(password != null)
						result += String.Format("password={0};", password);
				}
				else
				{
					result += String.Format("Integrated Security=SSPI;Persist Security Info=True;");
				}
				// Values are inserted unquoted, so a value holding a semicolon changes how the
				// string is read; a DSN is never used here.
				result += String.Format("data source={0};", server);
				result += String.Format("initial catalog={0};", database);
				return result;
			}
		}
    public string GetNonDsnConnectionString(bool includeDatabase)
    {
      SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
      sb.DataSource = Server;
      // An empty database is treated like includeDatabase being false, so no empty Initial Catalog
      // is written.
      if(includeDatabase && !string.IsNullOrEmpty(database))
      {
        sb.InitialCatalog = database;
      }
      else
      {
        sb.Remove( "Initial Catalog");
      }
      // Integrated security is chosen exactly when no user ID is stored, the same rule
      // ConnectionString uses.
      sb.IntegratedSecurity = string.IsNullOrEmpty(UserID);
      if(!sb.IntegratedSecurity)
      {
        sb.UserID = UserID;
        sb.Password = Password;
      }
      return sb.ConnectionString;
    }
		/// <summary>
		/// Gets the server name
		/// </summary>
		public string Server
		{
			get { return server; }
		}
		/// <summary>
		/// Gets the database name
		/// </summary>
		public string Database
		{
			get { return database; }
		}
		/// <summary>
		/// Gets the user ID
		/// </summary>
		public string UserID
		{ 
			get { return userid; }
		}
		/// <summary>
		/// Gets the password
		/// </summary>
		public string Password
		{ 
			get { return password; }
		}
		/// <summary>
		/// Gets the name of the DSN.
		/// </summary>
		public string DSNName
		{
			get { return dsn; }
		}
		/// <summary>
		/// Gets whether a valid connection string was found
		/// </summary>
		public bool FoundValidConnectionString
		{
			get { return infoValid; }
		}
		/// <summary>
		/// Gets whether the server is local (based on its name)
		/// </summary>
		public bool IsLocalServer
		{
			get { return SqlHelper.IsLocalServer(server); }
		}

    public static bool GetWelleTecSqlInfo(string computer, out string server, out string database, out string dsn, out string uid, out string pwd)
    {
      bool result = false;
      server = null;
      database = null;
      dsn = null;
      uid = null;
      pwd = null;

      // The key combines the base key with the component subkey, which is empty for the shared
      // value or when no component is installed.
      string keyName = ProductInfo.GetBaseRegKey(computer) + GetWelleTecSqlConnKey(computer);
      string conn = (string)WelleTec.Tools.Registry.RegistryUtil.GetValue(keyName, GetWelleTecSqlConnValue(computer), null);
      if(conn != null)
      {
        // The stored value is always read as ODBC form, the same format ConvertToOdbc writes.
        CommonConnectionStringBuilder commonBuilder = CommonConnectionStringBuilder.FromOdbcConnectionString( conn );

				uid = commonBuilder.UserID;
				// The installed version is passed along with the service so the stored password is
				// decrypted for that install.
				commonBuilder.DecryptPassword( ProductInfo.Service.Server, ProductInfo.GetInstalledVersion(computer) );
				pwd = commonBuilder.Password;
				// With SQL authentication a missing password becomes an empty string, so a
				// password key is still written later.
				if(!commonBuilder.IntegratedSecurity && pwd == null)
					pwd = "";

        OdbcConnectionStringBuilder ocsb = new OdbcConnectionStringBuilder(conn);
        dsn = ocsb.Dsn;

        // With a DSN, server and database come from the DSN's registry entry; otherwise both must
        // be in the string itself for the result to count as valid.
        if(!string.IsNullOrEmpty(dsn) )
        {
          result = GetDsnInfo( computer, dsn, out server, out database );
        }
        else
        {
          result = commonBuilder.HasDataSource && commonBuilder.HasInitialCatalog;
          server = commonBuilder.DataSource;
          database = commonBuilder.InitialCatalog;
        }
      }

      return result;
    }

		public static bool GetDsnInfo(string computer, string dsn, out string server, out string database)
		{
			// The DSN entry is read from the target computer's machine-wide ODBC settings.
			string odbcIniRoot = WelleTec.Tools.Registry.RegistryUtil.MakeRemotePath(computer, @"\HKLM\SOFTWARE\ODBC\ODBC.INI\");

			bool result = false;
			server = database = null;
			if(WelleTec.Tools.Registry.RegistryUtil.Exists(odbcIniRoot + dsn))
			{
				// extract server, database
				server = (string)WelleTec.Tools.Registry.RegistryUtil.GetValue(odbcIniRoot + dsn, "Server", null);
				database = (string)WelleTec.Tools.Registry.RegistryUtil.GetValue(odbcIniRoot + dsn, "Database", null);
				// if server is localhost, swap in computer name
				if(server != null && server.StartsWith(@"localhost\", StringComparison.InvariantCultureIgnoreCase))
				{
					server = server.Replace(@"localhost\", computer + @"\");
				}
				// Both values must be non-empty; a DSN that exists but lacks either still returns
				// false.
				if(!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(database))
					result = true;
			}
			return result;
		}
	}


	/// <summary>
	/// Represents user connection information (e.g User ID, Password)
	/// </summary>
	[Serializable]
	public class SqlConnectionStringUserInfo
	{
		private bool integratedSecurity;
		private string userID;
		private string password;

    public SqlConnectionStringUserInfo()
    {
    }
    public SqlConnectionStringUserInfo(string connectionString)
    {
      CopyFromBuilder( new SqlConnectionStringBuilder(connectionString) );
    }
    public SqlConnectionStringUserInfo(SqlConnectionStringBuilder builder)
    {
      CopyFromBuilder( builder );
    }

		public void Parse(string optionName, string[] args)
		{
			ConnectionString = CommandLine.GetOptionValue(args, optionName, ConnectionString);
		}

    public string ConnectionString
    {
      get
      {
        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        CopyToBuilder( builder );
        return builder.ConnectionString;
      }
      set
      {
        // Assigning replaces all three fields; keys other than integrated security, user ID and
        // password are dropped.
        CopyFromBuilder( new SqlConnectionStringBuilder( value ) );
      }
    }
    public void CopyFromBuilder(SqlConnectionStringBuilder builder)
    {
      if(builder == null)
        throw new ArgumentNullException("builder");

      integratedSecurity = builder.IntegratedSecurity;
      userID = builder.UserID;
      password = builder.Password;
    }
    public void CopyToBuilder(SqlConnectionStringBuilder builder)
    {
      if(builder == null)
        throw new ArgumentNullException("builder");

      builder.IntegratedSecurity = integratedSecurity;
      // Integrated security clears any user ID and password left in a reused builder.
      if(integratedSecurity)
      {
        builder.Remove("User ID");
        builder.Remove("Password");
      }
      else
      {
        // An empty user ID or null password leaves whatever the builder already holds, so a reused
        // builder may keep earlier credentials.
        if( !string.IsNullOrEmpty( userID ) )
        {
          builder.UserID = userID;
        }
        if( password != null )
        {
          builder.Password = password;
        }
      }
    }

		/// <summary>
		/// Gets or sets whether to use Integrated Security for the connection
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IntegratedSecurity
		{
			get	{ return integratedSecurity; }
			set	{ integratedSecurity = value; }
		}
		/// <summary>
		/// Gets or sets the User ID. Ignored if IntegratedSecurity is true
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string UserID
		{
			get	{ return userID; }
			set	{ userID = value; }
		}
		/// <summary>
		/// Gets or sets the Password.  Ignored if IntegratedSecurity is true
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string Password
		{
			get	{ return password; }
			set { password = value; }
		}
	}
}
