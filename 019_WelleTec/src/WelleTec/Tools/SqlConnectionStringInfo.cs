/*
 * Builds SQL Server connection strings from a shared part (server, database and other settings)
 * and one set of credentials for each SqlConnectionStringRole. The shared part is kept in a
 * SqlConnectionStringBuilder with its credential keywords removed, and each role's credentials
 * live in a SqlConnectionStringUserInfo. Both can be set from strings or from command-line
 * options. GetString joins the shared part with one role's credentials through
 * CommonConnectionStringBuilder, and can encrypt or hide the password or leave out the database
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace WelleTec.Tools
{
    public class SqlConnectionStringInfo
    {
        private const string CONN_PASSWORD_ENCRYPTION_KEY_FS = "ENCRYPTION_KEY_FS_PLACEHOLDER";
        private const string CONN_PASSWORD_ENCRYPTION_KEY_DT = "ENCRYPTION_KEY_DT_PLACEHOLDER";
        private const string CONN_PASSWORD_ENCRYPTION_KEY_COMMON = "ENCRYPTION_KEY_COMMON_PLACEHOLDER";
        private const string CONN_PASSWORD_ENCRYPTION_KEY_PROD = "";
        private readonly SqlConnectionStringBuilder commonBuilder;
        /// <summary>
        /// The constructor fills this with one entry for each value of SqlConnectionStringRole, so
        /// indexing by any defined role finds an entry.
        /// </summary>
        private readonly Dictionary<SqlConnectionStringRole,SqlConnectionStringUserInfo> users;

        #region Constructors

        public SqlConnectionStringInfo()
        {
            commonBuilder = new SqlConnectionStringBuilder();
            users = new Dictionary<SqlConnectionStringRole, SqlConnectionStringUserInfo>();
            foreach (SqlConnectionStringRole role in Enum.GetValues(typeof (SqlConnectionStringRole)))
                users.Add(role, new SqlConnectionStringUserInfo());
        }

        /// <summary>
        /// Chains to the default constructor first, so the per-role entries exist before the
        /// fragments are assigned to them.
        /// </summary>
        public SqlConnectionStringInfo(string commonConnectionString,
                                       string userConnectionString,
                                       string adminConnectionString)
            : this()
        {
            SetConnectionStrings(commonConnectionString,
                                 userConnectionString,
                                 adminConnectionString);
        }

        public void SetConnectionStrings(string commonConnectionString,
                                         string userConnectionString,
                                         string adminConnectionString)
        {
            CommonConnectionString = commonConnectionString;
            UserConnectionStringFragment = userConnectionString;
            AdminConnectionStringFragment = adminConnectionString;
        }

        #endregion

        /// <summary>
        /// The current value is passed along with each option name, and whatever GetOptionValue
        /// returns replaces it.
        /// </summary>
        public void Parse(string commonOptionName,
                          string userOptionName,
                          string adminOptionName,
                          string[] args)
        {
            CommonConnectionString = CommandLine.GetOptionValue(args, commonOptionName, CommonConnectionString);
            users[SqlConnectionStringRole.User].Parse(userOptionName, args);
            users[SqlConnectionStringRole.Admin].Parse(adminOptionName, args);
        }

        #region Properties

        public string CommonConnectionString
        {
            get { return commonBuilder.ConnectionString; }
            // Credentials in the assigned string are stripped, so the login comes only from the
            // role entries. For example, "Data Source=db1;User ID=sa;Password=x" is stored as
            // "Data Source=db1".
            set
            {
                commonBuilder.ConnectionString = value;
                commonBuilder.Remove("Integrated Security");
                commonBuilder.Remove("User ID");
                commonBuilder.Remove("Password");
            }
        }

        public string CommonInitialCatalog
        {
            get { return commonBuilder.InitialCatalog; }
            set { commonBuilder.InitialCatalog = value; }
        }

        public string CommonDataSource
        {
            get { return commonBuilder.DataSource; }
            set { commonBuilder.DataSource = value; }
        }

        public bool HasDataSource
        {
            get { return !String.IsNullOrEmpty(CommonDataSource); }
        }

        /// <summary>
        /// Reading returns only the credential keywords of the User role. Writing parses the string
        /// and keeps only those keywords.
        /// </summary>
        public string UserConnectionStringFragment
        {
            get { return users[SqlConnectionStringRole.User].ConnectionString; }
            set { users[SqlConnectionStringRole.User].ConnectionString = value; }
        }

        public string AdminConnectionStringFragment
        {
            get { return users[SqlConnectionStringRole.Admin].ConnectionString; }
            set { users[SqlConnectionStringRole.Admin].ConnectionString = value; }
        }

        #endregion

        public SqlConnectionStringUserInfo GetUserInfo(SqlConnectionStringRole role)
        {
            return users[role];
        }

        public string GetString(SqlConnectionStringRole role)
        {
            return GetString(role, SqlConnectionStringOptions.None);
        }

        /// <summary>
        /// The role's IntegratedSecurity flag chooses between Windows login and user name with
        /// password. When the flag is on, credentials are removed and the password options have no
        /// effect.
        /// </summary>
        public string GetString(SqlConnectionStringRole role, SqlConnectionStringOptions options)
        {
            // build the connection string
            CommonConnectionStringBuilder builder = CommonConnectionStringBuilder.FromSqlConnectionStringBuilder(commonBuilder);
            builder.IntegratedSecurity = users[role].IntegratedSecurity;
            if (builder.IntegratedSecurity)
            {
                builder.RemoveUserID();
                builder.RemovePassword();
            }
            else
            {
                builder.UserID = users[role].UserID;
                builder.Password = users[role].Password;
                // This switch matches exact values after the NoInitialCatalog flag is masked out,
                // since that flag is handled separately below; any other combination falls to the
                // default case without encrypting.
                switch(options & ~SqlConnectionStringOptions.NoInitialCatalog)
                {
                    case SqlConnectionStringOptions.EncryptPassword:
                        builder.EncryptPassword(ProductInfo.Service.Server, null);
                        break;
                    case SqlConnectionStringOptions.EncryptPasswordWithToken:
                        builder.EncryptPassword(ProductInfo.Service.Remoting, null);
                        break;
                    case SqlConnectionStringOptions.HidePassword:
                        builder.HidePassword();
                        break;
                    default: break;
                }
            }
            // NoInitialCatalog is tested on its own, so it combines with any password option.
            // Example: EncryptPassword | NoInitialCatalog encrypts the password for the Server
            // service and then removes the database name. Without the flag, the database from the
            // shared part is set.
            if ((options & SqlConnectionStringOptions.NoInitialCatalog) != 0)
                builder.RemoveInitialCatalog();
            else
                builder.InitialCatalog = CommonInitialCatalog;

            return builder.ToSqlConnectionString();
        }

        public static string ConvertToOdbc(string sqlConnectionString, 
                                           ProductInfo.Service service)
        {
            // Parses a SQL Server connection string, encrypts its password for the given service
            // and writes the result in ODBC form.
            CommonConnectionStringBuilder builder =
                CommonConnectionStringBuilder.FromSqlConnectionString(sqlConnectionString);
            builder.EncryptPassword(service, null);
            return builder.ToOdbcConnectionString();
        }

        public static string ConvertToHiddenPassword(string connectionString)
        {
            CommonConnectionStringBuilder builder =
                CommonConnectionStringBuilder.FromSqlConnectionString(connectionString);
            builder.HidePassword();
            return builder.ToSqlConnectionString();
        }
    }
}
