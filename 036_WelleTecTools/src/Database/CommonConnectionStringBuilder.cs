using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Crypto;

namespace WelleTec.Tools.Database
{
    /// <summary>
    /// This class privodes a common set of properties for a SqlConnectionStringBuilder
    /// and an OdbcConnectionStringBuilder.  This makes it easier to figure
    /// out how to change one value in a builder without having to figure out
    /// which key/value pair to change for each different case. Wrapped around
    /// a SqlConnectionStringBuilder or an OdbcConnectionStringBuilder.
    /// </summary>
    public class CommonConnectionStringBuilder
    {
        /// <summary>Key for the Data Source property used by the Sql Connection builder.</summary>
        private const string sqlKeyDataSource = "Data Source";

        /// <summary>Key for the Data Source property used by the Odbc Connection builder.</summary>
        private const string odbcKeyDataSource = "Server";

        /// <summary>Key for the Initial catalog property used by the Sql Connection builder.</summary>
        private const string sqlKeyInitialCatalog = "Initial Catalog";

        /// <summary>Key for the Initial catalog property used by the Odbc Connection builder.</summary>
        private const string odbcKeyInitialCatalog = "Database";

        /// <summary>Key for the Integrated Security property used by the Sql Connection builder.</summary>
        private const string sqlKeyIntegratedSecurity = "Integrated Security";

        /// <summary>Key for the Integrated Security used by the Odbc Connection builder.</summary>
        private const string odbcKeyIntegratedSecurity = "Trusted_Connection";

        /// <summary>Key for the user id property used by the Sql Connection builder.</summary>
        private const string sqlKeyUserID = "User ID";

        /// <summary>Key for the user id property used by the Odbc Connection builder.</summary>
        private const string odbcKeyUserID = "UID";

        /// <summary>Key for the password property used by the Sql Connection builder.</summary>
        private const string sqlKeyPassword = "Password";

        /// <summary>Key for the password property used by the Odbc Connection builder.</summary>
        private const string odbcKeyPassword = "PWD";

        /// <summary>The encapsulated builder that this class wraps.</summary>
        private readonly DbConnectionStringBuilder builder;
        
        /// <summary>
        /// Localiation settings.
        /// </summary>
        private readonly WelleTec.Tools.Localization.Localizer loc = new Localization.Localizer();

        /// <summary>Handles common initialization for the constructors.</summary>
        /// <param name="builder">A SqlConnectionStringBuilder or an OdbcConnectionStringBuilder as a base.</param>
        private CommonConnectionStringBuilder(DbConnectionStringBuilder builder)
        {
            //
            // Create a copy of the builder so it can't be changed out from
            // under this.
            //
            if (builder is OdbcConnectionStringBuilder)
            {
                // Rebuilding from the connection string separates this instance from the caller's
                // builder. A null argument gets here without matching either type and throws
                // NullReferenceException when building the message.
                builder = new OdbcConnectionStringBuilder(builder.ConnectionString);
            }
            else if (builder is SqlConnectionStringBuilder)
            {
                builder = new SqlConnectionStringBuilder(builder.ConnectionString);
            }
            else
            {
                throw new ArgumentException("Unable to convert from a connection string build of type " + builder.GetType(), "builder");
            }

            this.builder = builder;
        }

        /// <summary>Converts the connection string info from a SqlConnectionString.</summary>
        /// <param name="builder">The SqlConnection Builder.</param>
        public CommonConnectionStringBuilder(SqlConnectionStringBuilder builder)
            : this((DbConnectionStringBuilder)builder)
        {
        }

        /// <summary>Converts the connection string info from an OdbcConnectionString.</summary>
        /// <param name="builder">The ODBC Connection Builder.</param>
        public CommonConnectionStringBuilder(OdbcConnectionStringBuilder builder)
            : this((DbConnectionStringBuilder)builder)
        {
        }

        /// <summary>Creates an empty CommonConnectionStringBuilder.</summary>
        public CommonConnectionStringBuilder()
            : this(new SqlConnectionStringBuilder())
        {
        }

        /// <summary>
        /// Returns a copy of the existing builder.
        /// </summary>
        /// <returns>Returns a copy of the underlying builder.</returns>
        public CommonConnectionStringBuilder Clone()
        {
            // Goes through the copying constructor, so the clone shares no state with this
            // instance.
            return new CommonConnectionStringBuilder(this.builder);
        }

        /// <summary>
        /// Returns an exception appropriate for the last known builder
        /// with which this instance was initialized.  Note that either
        /// OdbcConnectionBuilder and SqlConnectionBuilder extend DbConnectionBuilder
        /// so staying with the Db variant of the classes caused problems.
        /// </summary>
        /// <returns>The appropriate exception.</returns>
        private Exception GetUnsupportedBuilderException()
        {
            return (builder == null)
                ? new NullReferenceException()
                : new InvalidOperationException("Builders of type " + builder.GetType() + " are not supported.");
        }

        /// <summary>Gets the key to use based on the builder type for the Data Source property.</summary>
        private string keyDataSource
        {
            get
            {
                if (builder is SqlConnectionStringBuilder)
                    return sqlKeyDataSource;

                if (builder is OdbcConnectionStringBuilder)
                    return odbcKeyDataSource;

                throw GetUnsupportedBuilderException();
            }
        }

        /// <summary>Gets the key to use based on the builder type for the Initial Catalog property.</summary>
        private string keyInitialCatalog
        {
            get
            {
                if (builder is SqlConnectionStringBuilder)
                    return sqlKeyInitialCatalog;

                if (builder is OdbcConnectionStringBuilder)
                    return odbcKeyInitialCatalog;

                throw GetUnsupportedBuilderException();
            }
        }

        /// <summary>Gets the key to use based on the builder type for the integrated security property.</summary>
        private string keyIntegratedSecurity
        {
            get
            {
                if (builder is SqlConnectionStringBuilder)
                    return sqlKeyIntegratedSecurity;

                if (builder is OdbcConnectionStringBuilder)
                    return odbcKeyIntegratedSecurity;

                throw GetUnsupportedBuilderException();
            }
        }

        /// <summary>Gets the key to use based on the builder type for the User ID property.</summary>
        private string keyUserID
        {
            get
            {
                if (builder is SqlConnectionStringBuilder)
                    return sqlKeyUserID;

                if (builder is OdbcConnectionStringBuilder)
                    return odbcKeyUserID;

                throw GetUnsupportedBuilderException();
            }
        }

        /// <summary>Gets the key to use based on the builder type for the Password property.</summary>
        private string keyPassword
        {
            get
            {
                if (builder is SqlConnectionStringBuilder)
                    return sqlKeyPassword;

                if (builder is OdbcConnectionStringBuilder)
                    return odbcKeyPassword;

                throw GetUnsupportedBuilderException();
            }
        }

        /// <summary>Gets or sets the common data source property.
        /// When getting this value, it may return null.  When setting
        /// a null value, it will remove the data source from this builder.</summary>
        public string DataSource
        {
            get
            {
                // The Sql builder returns an empty string for an unset keyword. The Odbc indexer
                // throws KeyNotFoundException for a missing key, so check HasDataSource first.
                return (string)builder[keyDataSource];
            }
            set
            {
                builder[keyDataSource] = value;
            }
        }

        /// <summary>Gets a value indicating if the data source exists.</summary>
        public bool HasDataSource
        {
            get
            {
                return builder.ContainsKey(keyDataSource);
            }
        }

        /// <summary>Gets or sets the common initial catalog property.
        /// When getting this value, it may return null.  When setting
        /// a null value, it will remove the data source from this builder.</summary>
        public string InitialCatalog
        {
            get
            {
                return (string)builder[keyInitialCatalog];
            }
            set
            {
                builder[keyInitialCatalog] = value;
            }
        }

        /// <summary>Gets a value indicating if the initial catalog exists.</summary>
        public bool HasInitialCatalog
        {
            get
            {
                return builder.ContainsKey(keyInitialCatalog);
            }
        }

        /// <summary>Gets or sets the common integrated security property.  This may
        /// be true or false.</summary>
        public bool IntegratedSecurity
        {
            get
            {
                //
                // If it doesn't have a key, then it has neither true nor false
                // as a setting.
                //
                if (!HasIntegratedSecurity)
                    return false;

                // Get the value the cast vs. the Contains.
                if (builder is OdbcConnectionStringBuilder)
                    return string.Compare((string)builder[keyIntegratedSecurity], "Yes", StringComparison.InvariantCultureIgnoreCase) == 0;

                if (builder is SqlConnectionStringBuilder)
                    return ((SqlConnectionStringBuilder)builder).IntegratedSecurity;

                throw GetUnsupportedBuilderException();
            }
            set
            {
                // On the Odbc form this stores "Yes" or "No", the text the getter reads.
                builder[keyIntegratedSecurity] = (builder is OdbcConnectionStringBuilder) ? (object)(value ? "Yes" : "No") : value;
            }
        }

        /// <summary>Gets a value indicating if the integrated security exists.</summary>
        public bool HasIntegratedSecurity
        {
            get
            {
                return builder.ContainsKey(keyIntegratedSecurity);
            }
        }

        /// <summary>Gets or sets the common user id property.
        /// When getting this value, it may return null.  When setting
        /// a null value, it will remove the data source from this builder.</summary>
        public string UserID
        {
            get
            {
                // SQL doesn't allow you to return the User when integrated
                // security is being used.
                if (!HasUserID)
                    return null;

                return (string)builder[keyUserID];
            }
            set
            {
                builder[keyUserID] = value;
            }
        }

        /// <summary>Gets a value indicating if the user id exists.</summary>
        public bool HasUserID
        {
            get
            {
                return builder.ContainsKey(keyUserID);
            }
        }

        /// <summary>Gets or sets the common password property.
        /// When getting this value, it may return null.  When setting
        /// a null value, it will remove the data source from this builder.</summary>
        [global::System.ComponentModel.PasswordPropertyText]
        public string Password
        {
            get
            {
                // SQL doesn't allow you to return the password when integrated
                // security is being used.
                if (!HasPassword)
                    return null;

                return (string)builder[keyPassword];
            }
            set
            {
                builder[keyPassword] = value;
            }
        }

        /// <summary>Gets a value indicating if the Password keyword exists.</summary>
        public bool HasPassword
        {
            // The password counts as present only without integrated security. This is what makes
            // Password, ToXxx and Encrypt skip it when integrated security is on.
            get
            {
                //
                // If the keyword is there and it is not integrated
                // security, then there must be a password.
                //
                return builder.ContainsKey(keyPassword) && !IntegratedSecurity;
            }
        }

        /// <summary>Removes the Data Source property.</summary>
        /// <returns>True if the keyword was removed; otherwise, false.</returns>
        public bool RemoveDataSource()
        {
            return builder.Remove(keyDataSource);
        }

        /// <summary>Removes the Initial Catalog property.</summary>
        /// <returns>True if the keyword was removed; otherwise, false.</returns>
        public bool RemoveInitialCatalog()
        {
            return builder.Remove(keyInitialCatalog);
        }

        /// <summary>Removes the Integrated Security property.</summary>
        /// <returns>True if the keyword was removed; otherwise, false.</returns>
        public bool RemoveIntegratedSecurity()
        {
            return builder.Remove(keyIntegratedSecurity);
        }

        /// <summary>Removes the User ID property.</summary>
        /// <returns>True if the keyword was removed; otherwise, false.</returns>
        public bool RemoveUserID()
        {
            return builder.Remove(keyUserID);
        }

        /// <summary>Removes the Password property.</summary>
        /// <returns>True if the keyword was removed; otherwise, false.</returns>
        public bool RemovePassword()
        {
            return builder.Remove(keyPassword);
        }

        /// <summary>
        /// COnverts a <see cref="SqlConnectionStringBuilder"/> into the common
        /// connection string builder.
        /// </summary>
        /// <param name="builder">The Sql base builder.</param>
        /// <returns>The CommonConnectionstring builder.</returns>
        public static CommonConnectionStringBuilder FromSqlConnectionStringBuilder(SqlConnectionStringBuilder builder)
        {
            return new CommonConnectionStringBuilder(builder);
        }

        /// <summary>
        /// Converts a <see cref="SqlConnectionStringBuilder"/> format into the 
        /// common connection string builder.
        /// </summary>
        /// <param name="connectionString">The Sql connection string to parse.</param>
        /// <returns>The common connection string builder.</returns>
        public static CommonConnectionStringBuilder FromSqlConnectionString(string connectionString)
        {
            return FromSqlConnectionStringBuilder(new SqlConnectionStringBuilder(connectionString));
        }

        /// <summary>
        /// COnverts a <see cref="OdbcConnectionStringBuilder"/> into the common
        /// connection string builder.
        /// </summary>
        /// <param name="builder">The Sql base builder.</param>
        /// <returns>The CommonConnectionstring builder.</returns>
        public static CommonConnectionStringBuilder FromOdbcConnectionStringBuilder(OdbcConnectionStringBuilder builder)
        {
            return new CommonConnectionStringBuilder(builder);
        }

        /// <summary>
        /// Converts a <see cref="OdbcConnectionStringBuilder"/> format into the 
        /// common connection string builder.
        /// </summary>
        /// <param name="connectionString">The Sql connection string to parse.</param>
        /// <returns>The common connection string builder.</returns>
        public static CommonConnectionStringBuilder FromOdbcConnectionString(string connectionString)
        {
            return FromOdbcConnectionStringBuilder(new OdbcConnectionStringBuilder(connectionString));
        }

        /// <summary>Converts a <see cref="OdbcConnectionStringBuilder"/> or <see cref="SqlConnectionStringBuilder"/>
        /// format into the common connection string builder.</summary>
        /// <param name="builder">The Sql connection string Builder.</param>
        /// <returns>The common connection string builder.</returns>
        public static CommonConnectionStringBuilder FromDbConnectionStringBuilder(DbConnectionStringBuilder builder)
        {
            return new CommonConnectionStringBuilder(builder);
        }

        /// <summary>Converts any connection string into the common connection string builder.</summary>
        /// <param name="connectionString">The string that contains the connection string information.</param>
        /// <returns>The common connection string builder.</returns>
        public static CommonConnectionStringBuilder FromDbConnectionString(string connectionString)
        {
            // Spaces are removed so that both "Data Source" and "DataSource" match the Sql check.
            // The original string, with its spaces, is what gets parsed.
            var str = connectionString.Replace(" ", "");

            // The Data Source info is common for a SqlConnection and it is required, so there is little chance of error here.
            if (str.IndexOf("DataSource=", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return FromSqlConnectionString(connectionString);
            }
            else if (str.IndexOf("Server=", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                str.IndexOf("Dsn=", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return FromOdbcConnectionString(connectionString);
            }

            throw new ArgumentException("Unable to convert from connection", "connectionString");
        }

        /// <summary>
        /// Converts from a Common builder into a <see cref="SqlConnectionStringBuilder"/> type.
        /// </summary>
        /// <returns>A <see cref="SqlConnectionStringBuilder"/>.</returns>
        public SqlConnectionStringBuilder ToSqlConnectionStringBuilder()
        {
            if (builder is SqlConnectionStringBuilder)
            {
                // The same type is returned as a fresh copy. Otherwise only the five common
                // properties are carried over, and all other keywords are dropped.
                return new SqlConnectionStringBuilder(builder.ConnectionString);
            }

            var sqlBuilder = new SqlConnectionStringBuilder();
            if (HasDataSource)
                sqlBuilder.DataSource = DataSource;
            if (HasInitialCatalog)
                sqlBuilder.InitialCatalog = InitialCatalog;
            if (IntegratedSecurity)
                sqlBuilder.IntegratedSecurity = true;
            else
            {
                if (HasUserID)
                    sqlBuilder.UserID = UserID;
                else
                    sqlBuilder.Remove(keyUserID);


                if (HasPassword)
                    sqlBuilder.Password = Password;
                else
                    sqlBuilder.Remove(keyPassword);
            }

            return sqlBuilder;
        }

        /// <summary>
        /// Converts from a Common builder into a <see cref="OdbcConnectionStringBuilder"/> type.
        /// </summary>
        /// <returns>A <see cref="OdbcConnectionStringBuilder"/>.</returns>
        public OdbcConnectionStringBuilder ToOdbcConnectionStringBuilder()
        {
            if (builder is OdbcConnectionStringBuilder)
            {
                return new OdbcConnectionStringBuilder(builder.ConnectionString);
            }

            var sqlBuilder = new OdbcConnectionStringBuilder();

            // Presuming we will in some cases be converting to this.
            sqlBuilder.Driver = "SQL Server";

            if (HasDataSource)
                sqlBuilder.Add(odbcKeyDataSource, DataSource);
            if (HasInitialCatalog)
                sqlBuilder.Add(odbcKeyInitialCatalog, InitialCatalog);
            // With integrated security on, the user and password are left out entirely.
            if (IntegratedSecurity)
                sqlBuilder.Add(odbcKeyIntegratedSecurity, "Yes");
            else
            {
                if (HasUserID)
                    sqlBuilder.Add(odbcKeyUserID, UserID);
                else
                    sqlBuilder.Remove(odbcKeyUserID);


                if (HasPassword)
                    sqlBuilder.Add(odbcKeyPassword, Password);
                else
                    sqlBuilder.Remove(odbcKeyPassword);
            }

            return sqlBuilder;
        }

        /// <summary>
        /// Converts from a Common builder into a <see cref="SqlConnectionStringBuilder"/> type and
        /// returns the generated connection string information.
        /// </summary>
        /// <returns>The connection string.</returns>
        public string ToSqlConnectionString()
        {
            return ToSqlConnectionStringBuilder().ConnectionString;
        }

        /// <summary>
        /// Converts from a Common builder into a <see cref="OdbcConnectionStringBuilder"/> type and
        /// returns the generated connection string information.
        /// </summary>
        /// <returns>The connection string.</returns>
        public string ToOdbcConnectionString()
        {
            return ToOdbcConnectionStringBuilder().ConnectionString;
        }

        /// <summary>Encoders the password.</summary>
        /// <param name="service">The service encrypting this password.</param>
        /// <param name="version">The version for which encryption is based.</param>
        public void EncryptPassword(ProductInfo.Service service, Version version)
        {
            // Skipped when integrated security is on, because HasPassword is then false.
            if (HasPassword)
            {
                Password = WelleTecCrypto.Password.EncryptSqlPassword(
                    Password, service, version);
            }
        }

        /// <summary>Decrypto the password.</summary>
        /// <param name="service">The service encrypting this password.</param>
        /// <param name="version">The version for which encryption is based.</param>
        public void DecryptPassword(ProductInfo.Service service, Version version)
        {
            if (HasPassword)
            {
                Password = WelleTecCrypto.Password.DecryptSqlPassword(
                    Password, service, version);
            }
        }

        /// <summary>
        /// Ensures that the password is replaced for identifying information.
        /// </summary>
        public void HidePassword()
        {
            if (HasPassword)
            {
                // The hidden text is stored as the password, so the connection string is no longer
                // usable for connecting.
                Password = loc.Get("Password.HiddenText",@"<<PASSWORD HIDDEN>>");
            }
        }

        /// <summary>
        /// Copies any common attributes from the given database connection
        /// string to this instance.  This will have to guess at some if they
        /// have not been set to a known state.
        /// </summary>
        /// <param name="builderSource">The source of the attributes to copy with.</param>
        public void ApplyAttributesFrom(CommonConnectionStringBuilder builderSource)
        {
            if (builderSource.HasDataSource)
            {
                DataSource = builderSource.DataSource;
            }
            else
            {
                RemoveDataSource();
            }

            if (builderSource.HasInitialCatalog)
            {
                InitialCatalog = builderSource.InitialCatalog;
            }
            else
            {
                RemoveInitialCatalog();
            }

            if (builderSource.HasIntegratedSecurity)
            {
                IntegratedSecurity = builderSource.IntegratedSecurity;
            }
            else
            {
                RemoveIntegratedSecurity();
            }

            if (builderSource.HasUserID)
            {
                UserID = builderSource.UserID;
            }
            else
            {
                RemoveUserID();
            }

            if (builderSource.HasPassword)
            {
                Password = builderSource.Password;
            }
            else
            {
                RemovePassword();
            }
        }

        /// <summary>
        /// Converts to a string based on the contained builder.
        /// </summary>
        /// <returns>This will return the equivalent of the contained builder.</returns>
        public override string ToString()
        {
            return builder.ToString();
        }
    }
}
