using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.ComponentModel;

namespace WelleTec.Tools.Credentials
{
    /// <summary>
    /// Holds a SQL Server name, database name and authentication mode on top of the base sign-in
    /// details, and builds the connection and DSN strings that the setup tool tests and uses.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SqlCredentials : Credentials
    {
        public const string DefaultDatabaseName = "WelleTec";
        public const string DefaultDsnName = "WelleTec";
        public enum SqlAuth { Windows, SqlServer };

        private string serverName = null;
        private string databaseName = DefaultDatabaseName;

        public SqlCredentials()
        {
            Auth = SqlAuth.Windows;
        }
        public SqlCredentials(SqlCredentials other)
            : base(other)
        {
        }
        public SqlCredentials(string strUsername, string strPassword, SqlAuth auth)
            : base(strUsername, strPassword, auth)
        {
        }
        public SqlCredentials(string strUsername, string strPassword, SqlAuth auth, string strSqlServer)
            : this(strUsername, strPassword, auth)
        {
            this.SqlServer = strSqlServer;
        }
        public SqlCredentials(string strUsername, string strPassword, SqlAuth auth, string strSqlServer, string strDatabase)
            : this(strUsername, strPassword, auth, strSqlServer)
        {
            this.DatabaseName = strDatabase;
        }

        /// <summary>
        /// Restores the defaults that a new instance starts with: Windows authentication, no server
        /// name, and the default database name.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            strUsername = string.Empty;
            strPassword = null;
            eAuth = SqlAuth.Windows;
            serverName = null;
            databaseName = DefaultDatabaseName;
        }

        /// <summary>
        /// The server and database names are copied only when the target is also a SqlCredentials,
        /// so copying into a plain Credentials moves just the base fields.
        /// </summary>
        public override void CopyTo(Credentials other)
        {
            base.CopyTo(other);

            SqlCredentials otherSqlCredentials = other as SqlCredentials;
            if (otherSqlCredentials != null)
            {
                otherSqlCredentials.serverName = this.serverName;
                otherSqlCredentials.databaseName = this.databaseName;
            }
        }

        // Connect to the master database.  This method tests our "Server", "Username" and "Password".
        // We can't test "Database" here because this "Database" might not exist, for install purposes.
        public bool TryConnectMaster(out Exception ex)
        {
            // Connecting to master tests the server name and sign-in without needing the
            // configured database to exist yet, which matters during install.
            return TryConnect(this.ConnectionStringMasterDatabase, out ex);
        }

        // Connect to the database.  This method tests all parts of the connection string, including "Database"
        public bool TryConnectDatabase(out Exception ex)
        {
            return TryConnect(this.ConnectionString, out ex);
        }

        // Test the specified connection string before using
        protected bool TryConnect(string connectionString, out Exception ex)
        {
            // Only an empty server name is caught here; a null name falls through to the
            // connection attempt and is reported from the exception it throws.
            if (this.SqlServer == string.Empty)
            {
                ex = new ArgumentException("The SqlServer name must be specified.");
                return false;
            }

            try
            {
                // Any failure, whether bad syntax, no network or a refused login, comes back
                // through ex with false and is never thrown to the caller.
                SqlConnection sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                sqlConnection.Close();
            }
            catch (Exception e)
            {
                ex = e;
                return false;
            }

            ex = null;
            return true;
        }

        // Sql Server connection or alias IP address
        public string SqlServer
        {
            get { return serverName; }
            set
            {
                serverName = value;
                NotifyPropertyChanged("SqlServer");
            }
        }

        // Database name on Sql Server connection
        public string DatabaseName
        {
            get { return databaseName; }
            set
            {
                databaseName = value;
                // The change notice is raised under the name "InitialCatalog" rather than the
                // property name, so listeners must watch for that name.
                NotifyPropertyChanged("InitialCatalog");
            }
        }

        public string ConnectionString
        {
            get { return CreateConnectionString(this.DatabaseName); }
        }

        public string ConnectionStringMasterDatabase
        {
            get { return CreateConnectionString("master"); }
        }

        protected string CreateConnectionString(string database)
        {
            // Under Windows authentication the Integrated Security clause is added and the user id
            // and password are still written but have no effect; with SQL authentication they are
            // the actual login, for example user id sa with password pw on data source SRV and
            // initial catalog master.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.UserID = Username ?? string.Empty;
            if (Auth == SqlAuth.Windows)
                builder.IntegratedSecurity = true;
            builder.DataSource = SqlServer ?? string.Empty;
            builder.InitialCatalog = database ?? string.Empty;
            builder.Password = Password ?? string.Empty;
            string connectionString = builder.ConnectionString;

            return connectionString;
        }

        /// <summary>
        /// Each read returns a new connection that has not been opened, and the caller owns it and
        /// must dispose it.
        /// </summary>
        public SqlConnection Connection
        {
            get { return new SqlConnection(this.ConnectionString); }
        }

        public SqlConnection ConnectionMaster
        {
            get { return new SqlConnection(this.ConnectionStringMasterDatabase); }
        }

        public string GetDsnString(string dsnName)
        {
            // This uses the resolved values, so under Windows authentication Uid and PWD are both
            // empty.
            string dsnString = string.Format("DSN={0};Uid={1};PWD={2}", dsnName, UsernameResolved, PasswordResolved);
            return dsnString;
        }

        // Sql Authorization type
        public SqlAuth Auth
        {
            get { return (SqlAuth)eAuth; }
            set
            {
                eAuth = value;
                NotifyPropertyChanged("Auth");
            }
        }

        // Username property resolved to the empty string if Auth == SqlAuth.Windows
        [XmlIgnore]
        public string UsernameResolved
        {
            get { return (this.Auth == SqlAuth.SqlServer) ? this.Username : string.Empty; }
            // Assigning an empty string switches the mode to Windows and leaves Username
            // unchanged; any other value switches to SQL authentication and stores the value.
            set {
                if (value == "")
                    this.Auth = SqlAuth.Windows;
                else
                    this.Auth = SqlAuth.SqlServer;
                if (this.Auth == SqlAuth.SqlServer)
                    this.Username = value;
            }
        }

        // Password property resolved to the empty string if Auth == SqlAuth.Windows
        public string PasswordResolved {
            get { return (Auth == SqlAuth.Windows) ? string.Empty : Password; }
        }
    }
}
