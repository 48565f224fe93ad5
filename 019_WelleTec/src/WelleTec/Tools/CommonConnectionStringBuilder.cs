/*
 * Wraps either an ODBC or a SQL Server connection string builder behind one set of SQL-style
 * properties: data source, catalog, integrated security, user and password. Callers can read and
 * write these settings without knowing which keyword set is underneath. Each property gets its
 * keyword from a private key property that checks the wrapped builder's type, then reads or writes
 * the builder by that key. Static From* factories parse or wrap a builder. The To* methods return
 * a new builder of either kind, copying the common settings across when the kind differs. The
 * password helpers change the stored password in place, and act only when a password counts as
 * present.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using WelleTec.Tools.Crypto;

namespace WelleTec.Tools
{
  /// <summary>
  /// <para>This class does a simple mapping of welletec configurations to a connection string builder.</para>
  /// <para>Avoids co-mingling of ODBC and SQL nomenclature.  ODBC, SQL, and OLEDB each store data sources using different
  /// keywords.  To avoid difficulties with this, this class choose to use SQL nomenclature for keywords</para>
  /// </summary>
  public class CommonConnectionStringBuilder
  {
    /// <summary>
    /// Each setting has a SQL keyword and an ODBC keyword. The key properties below pick one of
    /// each pair by the wrapped builder's type.
    /// </summary>
    const string sqlKeyDataSource = "Data Source";
    const string odbcKeyDataSource = "Server";

    const string sqlKeyInitialCatalog = "Initial Catalog";
    const string odbcKeyInitialCatalog = "Database";

    const string sqlKeyIntegratedSecurity = "Integrated Security";
    const string odbcKeyIntegratedSecurity = "Trusted_Connection";

    const string sqlKeyUserID = "User ID";
    const string odbcKeyUserID = "UID";

    const string sqlKeyPassword = "Password";
    const string odbcKeyPassword = "PWD";

    /// <summary>
    /// The constructor only ever stores a SqlConnectionStringBuilder or an
    /// OdbcConnectionStringBuilder here, and the field is readonly, so every key lookup resolves to
    /// one of the two keyword sets.
    /// </summary>
    readonly System.Data.Common.DbConnectionStringBuilder builder;

    /// <summary>
    /// Used only to fetch the masking text for HidePassword.
    /// </summary>
    readonly Localizer loc = new Localizer();

    CommonConnectionStringBuilder(System.Data.Common.DbConnectionStringBuilder builder)
    {
      // Builds a new builder of the same type from the incoming connection string rather than
      // keeping the caller's instance. Later changes through this wrapper therefore never show up
      // in the caller's builder, and the reverse also holds. Any other builder type is rejected
      // with ArgumentException.
      if (builder is OdbcConnectionStringBuilder)
        builder = new OdbcConnectionStringBuilder(builder.ConnectionString);
      else if (builder is SqlConnectionStringBuilder)
        builder = new SqlConnectionStringBuilder(builder.ConnectionString);
      else
        throw new ArgumentException("Unable to convert from a connection string build of type " + builder.GetType(), "builder");

      this.builder = builder;
    }

    public CommonConnectionStringBuilder(SqlConnectionStringBuilder builder)
      : this((System.Data.Common.DbConnectionStringBuilder)builder)
    {
    }

    public CommonConnectionStringBuilder(OdbcConnectionStringBuilder builder)
      : this((System.Data.Common.DbConnectionStringBuilder)builder)
    {
    }

    /// <summary>
    /// Defaults to an empty SQL Server builder, so keys use the SQL names.
    /// </summary>
    public CommonConnectionStringBuilder()
      : this(new SqlConnectionStringBuilder())
    {
    }

    public CommonConnectionStringBuilder Clone()
    {
      // The private constructor re-parses the connection string into a new builder, so the clone
      // shares no state with this instance.
      return new CommonConnectionStringBuilder(builder);
    }

    /// <summary>
    /// Reached by the key properties only when the wrapped builder is neither of the two supported
    /// types.
    /// </summary>
    private Exception GetUnsupportedBuilderException()
    {
      if (builder == null)
        return new NullReferenceException();

      return new InvalidOperationException("Builders of type " + builder.GetType() + " are not supported.");
    }

    /// <summary>
    /// Maps the data source to "Data Source" for SQL or "Server" for ODBC; the other key properties
    /// below follow the same pattern.
    /// </summary>
    private string keyDataSource
    {
      get
      {
        if (builder is SqlConnectionStringBuilder) return sqlKeyDataSource;
        if (builder is OdbcConnectionStringBuilder) return odbcKeyDataSource;
        throw GetUnsupportedBuilderException();
      }
    }

    private string keyInitialCatalog
    {
      get
      {
        if (builder is SqlConnectionStringBuilder) return sqlKeyInitialCatalog;
        if (builder is OdbcConnectionStringBuilder) return odbcKeyInitialCatalog;
        throw GetUnsupportedBuilderException();
      }
    }

    private string keyIntegratedSecurity
    {
      get
      {
        if (builder is SqlConnectionStringBuilder) return sqlKeyIntegratedSecurity;
        if (builder is OdbcConnectionStringBuilder) return odbcKeyIntegratedSecurity;
        throw GetUnsupportedBuilderException();
      }
    }

    private string keyUserID
    {
      get
      {
        if (builder is SqlConnectionStringBuilder) return sqlKeyUserID;
        if (builder is OdbcConnectionStringBuilder) return odbcKeyUserID;
        throw GetUnsupportedBuilderException();
      }
    }

    private string keyPassword
    {
      get
      {
        if (builder is SqlConnectionStringBuilder) return sqlKeyPassword;
        if (builder is OdbcConnectionStringBuilder) return odbcKeyPassword;
        throw GetUnsupportedBuilderException();
      }
    }

    public string DataSource
    {
      // Reads or writes by the keyword for the wrapped type, for example "Server" on an ODBC
      // builder.
      get { return (string)builder[keyDataSource]; }
      set { builder[keyDataSource] = value; }
    }

    public bool HasDataSource
    {
      get { return builder.ContainsKey(keyDataSource); }
    }

    public string InitialCatalog
    {
      get { return (string)builder[keyInitialCatalog]; }
      set { builder[keyInitialCatalog] = value; }
    }

    public bool HasInitialCatalog
    {
      get { return builder.ContainsKey(keyInitialCatalog); }
    }

    public bool IntegratedSecurity
    {
      get
      {
        // A missing keyword counts as false.
        if (HasIntegratedSecurity == false)
          return false;

        // ODBC stores the flag as text, and only "Yes" in any letter case counts as true, so "yes"
        // is true but "true" is false.
        if (builder is OdbcConnectionStringBuilder)
          return string.Compare((string)builder[keyIntegratedSecurity], "Yes", StringComparison.InvariantCultureIgnoreCase) == 0;
        
        // The SQL builder's own typed property parses the stored value.
        if (builder is SqlConnectionStringBuilder)
          return ((SqlConnectionStringBuilder)builder).IntegratedSecurity;

        throw GetUnsupportedBuilderException();
      }
      // Writes "Yes" or "No" on ODBC builders to match the getter's comparison, and the bool
      // itself on SQL builders.
      set { builder[keyIntegratedSecurity] = (builder is OdbcConnectionStringBuilder) ? (object)(value ? "Yes" : "No") : value; }
    }

    public bool HasIntegratedSecurity
    {
      get { return builder.ContainsKey(keyIntegratedSecurity); }
    }

    public string UserID
    {
      // Returns null without touching the builder when the keyword is absent.
      get { return HasUserID ? (string)builder[keyUserID] : null; }
      set { builder[keyUserID] = value; }
    }

    public bool HasUserID
    {
      get { return builder.ContainsKey(keyUserID); }
    }

    [System.ComponentModel.PasswordPropertyText(true)]
    public string Password
    {
      // Returns null whenever HasPassword is false, including when integrated security is on even
      // though a password keyword is stored.
      get { return HasPassword ? (string)builder[keyPassword] : null; }
      set { builder[keyPassword] = value; }
    }

    public bool HasPassword
    {
      // A password only counts when integrated security is off. With "Integrated
      // Security=true;Password=x" this returns false, so Password reads null and the encrypt,
      // decrypt, hide, convert and copy paths all skip it.
      get { return builder.ContainsKey(keyPassword) && IntegratedSecurity == false; }
    }

    /// <summary>
    /// Each Remove method returns the builder's result: true if the keyword was there and was
    /// removed.
    /// </summary>
    public bool RemoveDataSource()
    {
      return builder.Remove(keyDataSource);
    }

    public bool RemoveInitialCatalog()
    {
      return builder.Remove(keyInitialCatalog);
    }

    public bool RemoveIntegratedSecurity()
    {
      return builder.Remove(keyIntegratedSecurity);
    }

    public bool RemoveUserID()
    {
      return builder.Remove(keyUserID);
    }

    public bool RemovePassword()
    {
      return builder.Remove(keyPassword);

    }

    public static CommonConnectionStringBuilder FromSqlConnectionStringBuilder(SqlConnectionStringBuilder builder)
    {
      return new CommonConnectionStringBuilder(builder);
    }

    public static CommonConnectionStringBuilder FromSqlConnectionString(string connectionString)
    {
      return FromSqlConnectionStringBuilder(new SqlConnectionStringBuilder(connectionString));
    }

    public static CommonConnectionStringBuilder FromOdbcConnectionStringBuilder(OdbcConnectionStringBuilder builder)
    {
      return new CommonConnectionStringBuilder(builder);
    }

    public static CommonConnectionStringBuilder FromOdbcConnectionString(string connectionString)
    {
      return FromOdbcConnectionStringBuilder(new OdbcConnectionStringBuilder(connectionString));
    }

    /// <summary>
    /// A builder of any type other than SQL or ODBC makes the constructor throw ArgumentException.
    /// </summary>
    public static CommonConnectionStringBuilder FromDbConnectionStringBuilder(System.Data.Common.DbConnectionStringBuilder builder)
    {
      return new CommonConnectionStringBuilder(builder);
    }

    /// <summary>
    /// Picks a parser by looking for keywords after every space is removed, so "Data Source = x"
    /// matches "DataSource=". A data source keyword wins over "Server=" or "Dsn=". For example,
    /// "Server=srv;Database=db" goes to the ODBC parser, and a string with none of these keywords
    /// throws. The unstripped string is what gets parsed.
    /// </summary>
    public static CommonConnectionStringBuilder FromDbConnectionString(string connectionString)
    {
      string cs = connectionString.Replace(" ", "");

      if (cs.IndexOf("DataSource=", StringComparison.InvariantCultureIgnoreCase) >= 0)
        return FromSqlConnectionString(connectionString);

      if (cs.IndexOf("Server=", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
        cs.IndexOf("Dsn=", StringComparison.InvariantCultureIgnoreCase) >= 0)
        return FromOdbcConnectionString(connectionString);

      throw new ArgumentException("Unable to convert from connection", "connectionString");
    }

    public SqlConnectionStringBuilder ToSqlConnectionStringBuilder()
    {
      // A SQL source is copied by re-parsing its connection string, which keeps any keywords
      // beyond the five mapped settings.
      if (builder is SqlConnectionStringBuilder)
        return new SqlConnectionStringBuilder(builder.ConnectionString);

      // Otherwise only the five common settings are carried over, and other ODBC keywords are not
      // copied.
      SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();

      if (HasDataSource)
        b.DataSource = DataSource;

      if (HasInitialCatalog)
        b.InitialCatalog = InitialCatalog;

      // With integrated security on, the user and password are not copied.
      if (IntegratedSecurity)
        b.IntegratedSecurity = true;
      else
      {
        if (HasUserID)
          b.UserID = UserID;
        else
          b.Remove(keyUserID);

        if (HasPassword)
          b.Password = Password;
        else
          b.Remove(keyPassword);
      }

      return b;
    }

    public OdbcConnectionStringBuilder ToOdbcConnectionStringBuilder()
    {
      // An ODBC source is copied whole by re-parsing its connection string.
      if (builder is OdbcConnectionStringBuilder)
        return new OdbcConnectionStringBuilder(builder.ConnectionString);

      OdbcConnectionStringBuilder b = new OdbcConnectionStringBuilder();
      // Every converted ODBC string names the "SQL Server" driver.
      b.Driver = "SQL Server";

      if (HasDataSource)
        b.Add(odbcKeyDataSource, DataSource);

      if (HasInitialCatalog)
        b.Add(odbcKeyInitialCatalog, InitialCatalog);

      // As in the SQL conversion, integrated security excludes the user and password.
      if (IntegratedSecurity)
        b.Add(odbcKeyIntegratedSecurity, "Yes");
      else
      {
        if (HasUserID)
          b.Add(odbcKeyUserID, UserID);
        else
          b.Remove(odbcKeyUserID);

        if (HasPassword)
          b.Add(odbcKeyPassword, Password);
        else
          b.Remove(odbcKeyPassword);
      }

      return b;
    }

    public string ToSqlConnectionString()
    {
      return ToSqlConnectionStringBuilder().ConnectionString;
    }

    public string ToOdbcConnectionString()
    {
      return ToOdbcConnectionStringBuilder().ConnectionString;
    }

    /// <summary>
    /// Replaces the stored password with its encrypted form for the given service and version, and
    /// does nothing when HasPassword is false. DecryptPassword below reverses it with the same
    /// arguments.
    /// </summary>
    public void EncryptPassword(WelleTec.Tools.ProductInfo.Service service, Version version)
    {
      if (HasPassword)
        Password = WelleTecCrypto.Password.EncryptSqlPassword(Password, service, version);
    }

    public void DecryptPassword(WelleTec.Tools.ProductInfo.Service service, Version version)
    {
      if (HasPassword)
        Password = WelleTecCrypto.Password.DecryptSqlPassword(Password, service, version);
    }

    /// <summary>
    /// Overwrites the password in place with localized masking text, falling back to
    /// "&lt;&lt;PASSWORD HIDDEN&gt;&gt;". The real password is gone from this builder afterwards,
    /// so Clone first if it is still needed.
    /// </summary>
    public void HidePassword()
    {
      if (HasPassword)
        Password = loc.Get("Password.HiddenText", "<<PASSWORD HIDDEN>>");
    }

    /// <summary>
    /// Copies the five settings from another builder, translating keywords between kinds through
    /// the properties. Any setting the source lacks is removed, so the target ends up with exactly
    /// the source's set. Because the source's HasPassword is false under integrated security, a
    /// source with integrated security on leaves the target with no password.
    /// </summary>
    public void ApplyAttributesFrom(CommonConnectionStringBuilder builderSource)
    {
      if (builderSource.HasDataSource)
        this.DataSource = builderSource.DataSource;
      else
        this.RemoveDataSource();

      if (builderSource.HasInitialCatalog)
        this.InitialCatalog = builderSource.InitialCatalog;
      else
        this.RemoveInitialCatalog();

      if (builderSource.HasIntegratedSecurity)
        this.IntegratedSecurity = builderSource.IntegratedSecurity;
      else
        this.RemoveIntegratedSecurity();

      if (builderSource.HasUserID)
        this.UserID = builderSource.UserID;
      else
        this.RemoveUserID();

      if (builderSource.HasPassword)
        this.Password = builderSource.Password;
      else
        this.RemovePassword();
    }

    /// <summary>
    /// Returns the wrapped builder's connection string text, including any password it holds.
    /// </summary>
    public override string ToString()
    {
      return builder.ToString();
    }
  }
}
