/*
 * Holds a BackgroundWorker that runs one typed delegate, and a wrapper that edits SQL Server and
 * ODBC connection strings through one set of properties. The wrapper keeps its own copy of a
 * SqlConnectionStringBuilder or OdbcConnectionStringBuilder and, on every access, picks that
 * provider's key name for data source, catalog, integrated security, user and password, so callers
 * use the same property names for both. Factory methods parse strings into the right builder,
 * conversion methods rebuild the settings in the other format, and the password helpers rewrite
 * the stored password in place.
 */
using System;
using System.Collections.Generic;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Crypto;
using System.Runtime;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace WelleTec.Tools
{
	/// <summary>
	/// Runs work(argument) on the background thread and exposes its return value both through
	/// Result and through the RunWorkerCompleted event's arguments.
	/// </summary>
	public class SimpleWorker<TArgument, TResult> : System.ComponentModel.BackgroundWorker	
	{
		public SimpleWorker(WorkDelegate work, TArgument argument)
		{
			this.work = work;
			this.argument = argument;
		}

		public TResult Result	{
			get	{
				return result;
			}
		}
				
		protected override void OnDoWork(System.ComponentModel.DoWorkEventArgs e)
		{
			// Handlers attached to DoWork run first; any e.Result they set is then overwritten by
			// the delegate's return value.
			base.OnDoWork (e);
			result = work(argument);
			e.Result = result;
		}

		public delegate TResult WorkDelegate(TArgument argument);
		private readonly WorkDelegate work;
		private readonly TArgument argument;
		/// <summary>
		/// Holds default(TResult) until the work delegate returns.
		/// </summary>
		private TResult result;
	}

	public class CommonConnectionStringBuilder
	{
		#region Private constants
		private const string sqlKeyDataSource           = "Data Source";
		private const string odbcKeyDataSource          = "Server";

		private const string sqlKeyInitialCatalog       = "Initial Catalog";
		private const string odbcKeyInitialCatalog      = "Database";

		private const string sqlKeyIntegratedSecurity   = "Integrated Security";
		private const string odbcKeyIntegratedSecurity	= "Trusted_Connection";

		private const string sqlKeyUserID               = "User ID";
		private const string odbcKeyUserID              = "UID";

		private const string sqlKeyPassword             = "Password";
		private const string odbcKeyPassword            = "PWD";
		#endregion

		#region Private members
		private readonly DbConnectionStringBuilder builder = null;
		private readonly Localizer loc = new Localizer();
		#endregion

		#region Private methods
		/// <summary>
		/// Accepts only SQL and ODBC builders; the given builder is copied through its connection
		/// string, so later edits here do not reach the caller's builder and vice versa. Any other
		/// builder type throws ArgumentException.
		/// </summary>
		private CommonConnectionStringBuilder(DbConnectionStringBuilder builder)
		{
			if(builder is OdbcConnectionStringBuilder)
			{
				// Reassigns the parameter to a fresh builder of the same type; the field is set
				// from it below.
				builder = new OdbcConnectionStringBuilder(builder.ConnectionString);
			}
			else if(builder is SqlConnectionStringBuilder)
			{
				builder = new SqlConnectionStringBuilder(builder.ConnectionString);
			}
			else
			{
				throw new ArgumentException(
					"Unable to convert from a connection string build of type " + builder.GetType(),
					"builder");
			}

			this.builder = builder;
		}
		#endregion

		#region Constructors

		public CommonConnectionStringBuilder(SqlConnectionStringBuilder builder) : this((DbConnectionStringBuilder)builder)
		{
		}

		public CommonConnectionStringBuilder(OdbcConnectionStringBuilder builder) : this((DbConnectionStringBuilder)builder)
		{
		}

		/// <summary>
		/// Wraps an empty SqlConnectionStringBuilder.
		/// </summary>
		public CommonConnectionStringBuilder() : this(new SqlConnectionStringBuilder())
		{

		}

		public CommonConnectionStringBuilder Clone()
		{
			// The private constructor copies the builder again, so the clone and this instance do
			// not share state.
			return new CommonConnectionStringBuilder(builder);
		}

		private Exception GetUnsupportedBuilderException()
		{
			// A missing builder yields a NullReferenceException, any other type an
			// InvalidOperationException naming that type.
			return builder == null ?
				(Exception)new NullReferenceException():
				(Exception)new InvalidOperationException("Builders of type " + builder.GetType() + " are not supported.");
		}
		#endregion
		#region Attributes
		/// <summary>
		/// Maps the data source setting to the provider's key, "Data Source" for SQL and "Server"
		/// for ODBC; the four key properties below follow the same pattern for catalog, integrated
		/// security, user and password.
		/// </summary>
		private string keyDataSource
		{
			get
			{
				if(builder is SqlConnectionStringBuilder)
				{
					return sqlKeyDataSource;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return odbcKeyDataSource;
				}

				throw GetUnsupportedBuilderException();
			}
		}

		private string keyInitialCatalog
		{
			get
			{
				if(builder is SqlConnectionStringBuilder)
				{
					return sqlKeyInitialCatalog;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return odbcKeyInitialCatalog;
				}

				throw GetUnsupportedBuilderException();
			}
		}

		private string keyIntegratedSecurity
		{
			get
			{
				if(builder is SqlConnectionStringBuilder)
				{
					return sqlKeyIntegratedSecurity;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return odbcKeyIntegratedSecurity;
				}

				throw GetUnsupportedBuilderException();
			}
		}

		private string keyUserID
		{
			get
			{
				if(builder is SqlConnectionStringBuilder)
				{
					return sqlKeyUserID;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return odbcKeyUserID;
				}

				throw GetUnsupportedBuilderException();
			}
		}

		private string keyPassword
		{
			get
			{
				if(builder is SqlConnectionStringBuilder)
				{
					return sqlKeyPassword;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return odbcKeyPassword;
				}

				throw GetUnsupportedBuilderException();
			}
		}

		public string DataSource
		{
			get { return (string)builder[keyDataSource]; }
			set { builder[keyDataSource] = value; }
		}

		public bool HasDataSource { get	{ return builder.ContainsKey(keyDataSource); } }

		public string InitialCatalog
		{
			get { return (string)builder[keyInitialCatalog]; }
			set { builder[keyInitialCatalog] = value; }
		}

		public bool HasInitialCatalog { get
			{
				return builder.ContainsKey(keyInitialCatalog);
			}
		}

		public bool IntegratedSecurity
		{
			get
			{
				// A missing key means false. For ODBC the stored text must equal "Yes" ignoring
				// case, so "yes" is true but "true" or "1" is false; for SQL the builder's typed
				// property is read.
				if(HasIntegratedSecurity == false)
				{
					return false;
				}
				else if(builder is OdbcConnectionStringBuilder)
				{
					return
						string.Compare(
							(string)builder[keyIntegratedSecurity],
							"Yes",
							StringComparison.InvariantCultureIgnoreCase) == 0;
				}
				else if(builder is SqlConnectionStringBuilder)
				{
					return ((SqlConnectionStringBuilder)builder).IntegratedSecurity;
				}

				throw GetUnsupportedBuilderException();
			}

			set
			{
				// ODBC stores the text "Yes" or "No"; for SQL the bool itself is written through
				// the indexer.
				if(builder is OdbcConnectionStringBuilder)
				{
					builder[keyIntegratedSecurity] = value ? "Yes" : "No";
				}
				else
				{
					builder[keyIntegratedSecurity] = value;
				}
			}
		}

		public bool HasIntegratedSecurity { get
			{
				return builder.ContainsKey(keyIntegratedSecurity);
			}
		}


		public string UserID
		{
			get
			{
				// Returns null rather than reading the indexer when the key is absent.
				return HasUserID == false ?
					null :
					(string)builder[keyUserID];
			}

			set { builder[keyUserID] = value; }
		}

		public bool HasUserID { get
			{
				return builder.ContainsKey(keyUserID);
			}
		}

		[System.ComponentModel.PasswordPropertyText(true)]
		public string Password
		{
			get
			{
				return HasPassword == false ?
					null :
					(string)builder[keyPassword];
			}

			set { builder[keyPassword] = value; }
		}

		public bool HasPassword { get
			{
				// A password counts as present only when its key is set and integrated security is
				// off, so Password reads null and the conversion and encryption helpers skip it
				// whenever integrated security is on.
				return builder.ContainsKey(keyPassword) && IntegratedSecurity == false;
			}
		}

		/// <summary>
		/// Each Remove returns true only when the key was present and removed from the wrapped
		/// builder.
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
		#endregion

		#region Static constructors
		public static CommonConnectionStringBuilder FromSqlConnectionStringBuilder(SqlConnectionStringBuilder builder)
		{
			return new CommonConnectionStringBuilder(builder);
		}

		public static CommonConnectionStringBuilder FromSqlConnectionString(string connectionString)
		{
			return FromSqlConnectionStringBuilder(
				new SqlConnectionStringBuilder(connectionString));
		}

		public static CommonConnectionStringBuilder FromOdbcConnectionStringBuilder(OdbcConnectionStringBuilder builder)
		{
			return new CommonConnectionStringBuilder(builder);
		}

		public static CommonConnectionStringBuilder FromOdbcConnectionString(string connectionString)
		{
			return FromOdbcConnectionStringBuilder(
				new OdbcConnectionStringBuilder(connectionString));
		}

		public static CommonConnectionStringBuilder FromDbConnectionStringBuilder(DbConnectionStringBuilder builder)
		{
			return new CommonConnectionStringBuilder(builder);
		}

		public static CommonConnectionStringBuilder FromDbConnectionString(string connectionString)
		{
			// Spaces are stripped only for detection, and the original string is parsed. Example:
			// "Server = db1; Database = x" becomes "Server=db1;Database=x" and is parsed as ODBC,
			// while "Data Source=srv" is seen as "DataSource=srv" and parsed as SQL. A string
			// holding both patterns goes to SQL, since that test comes first; one holding neither
			// throws ArgumentException.
			string connectionStringLite = connectionString.Replace(" ", "");

			if(connectionStringLite.IndexOf("DataSource=", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				return FromSqlConnectionString(connectionString);
			}

			if(connectionStringLite.IndexOf("Server=", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				connectionStringLite.IndexOf("Dsn=", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				return FromOdbcConnectionString(connectionString);
			}

			throw new ArgumentException("Unable to convert from connection", "connectionString");
		}
		#endregion

		#region Convertion methods
		public SqlConnectionStringBuilder ToSqlConnectionStringBuilder()
		{
			// A SQL source is simply copied through its connection string; otherwise the ODBC
			// settings are moved field by field under SQL key names.
			if(builder is SqlConnectionStringBuilder)
			{
				return new SqlConnectionStringBuilder(builder.ConnectionString);
			}

			SqlConnectionStringBuilder builderNew = new SqlConnectionStringBuilder();

			if(HasDataSource)
			{
				builderNew.DataSource = DataSource;
			}

			if(HasInitialCatalog)
			{
				builderNew.InitialCatalog = InitialCatalog;
			}

			// With integrated security on, user and password are not carried over.
			if(IntegratedSecurity)
			{
				builderNew.IntegratedSecurity = true;
			}
			else
			{
				if(HasUserID)
				{
					builderNew.UserID = UserID;
				}
				else
				{
					builderNew.Remove(keyUserID);
				}

				if(HasPassword)
				{
					builderNew.Password = Password;
				}
				else
				{
					builderNew.Remove(keyPassword);
				}
			}

			return builderNew;
		}

		public OdbcConnectionStringBuilder ToOdbcConnectionStringBuilder()
		{
			if(builder is OdbcConnectionStringBuilder)
			{
				return new OdbcConnectionStringBuilder(builder.ConnectionString);
			}

			OdbcConnectionStringBuilder builderNew = new OdbcConnectionStringBuilder();
			// The driver name "SQL Server" is set only when converting from a SQL source; an ODBC
			// source keeps its own driver through the copy above.
			builderNew.Driver = "SQL Server";

			if(HasDataSource)
			{
				builderNew.Add(odbcKeyDataSource, DataSource);
			}

			if(HasInitialCatalog)
			{
				builderNew.Add(odbcKeyInitialCatalog, InitialCatalog);
			}

			if(IntegratedSecurity)
			{
				// Written as "Yes", the text the IntegratedSecurity getter recognises for ODBC.
				builderNew.Add(odbcKeyIntegratedSecurity, "Yes");
			}
			else
			{
				if(HasUserID)
				{
					builderNew.Add(odbcKeyUserID, UserID);
				}
				else
				{
					builderNew.Remove(odbcKeyUserID);
				}

				if(HasPassword)
				{
					builderNew.Add(odbcKeyPassword, Password);
				}
				else
				{
					builderNew.Remove(odbcKeyPassword);
				}
			}

			return builderNew;
		}

		public string ToSqlConnectionString()
		{
			return ToSqlConnectionStringBuilder().ConnectionString;
		}

		public string ToOdbcConnectionString()
		{
			return ToOdbcConnectionStringBuilder().ConnectionString;
		}
		#endregion

		#region Miscellaneous methods
		/// <summary>
		/// Replaces the password with the result of EncryptSqlPassword for the given service and
		/// version; nothing happens when HasPassword is false, including under integrated security.
		/// </summary>
		public void EncryptPassword(ProductInfo.Service service, Version version)
		{
			if(HasPassword)
			{
				Password = WelleTec.Tools.Crypto.WelleTecCrypto.Password.EncryptSqlPassword(Password, service, version);
			}
		}

		public void DecryptPassword(ProductInfo.Service service, Version version)
		{
			if(HasPassword)
			{
				Password = WelleTec.Tools.Crypto.WelleTecCrypto.Password.DecryptSqlPassword(Password, service, version);
			}
		}

		/// <summary>
		/// Overwrites the stored password with display text from the localizer, falling back to
		/// "&lt;&lt;PASSWORD HIDDEN&gt;&gt;", so ToString no longer shows the real password and it
		/// cannot be read back from this instance.
		/// </summary>
		public void HidePassword()
		{
			if(HasPassword)
			{
				Password = loc.Get("Password.HiddenText", "<<PASSWORD HIDDEN>>");
			}
		}

		/// <summary>
		/// Copies each of the five settings from builderSource, removing it here when the source
		/// lacks it, so these settings end up matching the source under this builder's key names. A
		/// source with integrated security on reports no password, so the password here is removed.
		/// </summary>
		public void ApplyAttributesFrom(CommonConnectionStringBuilder builderSource)
		{
			if(builderSource.HasDataSource)
			{
				DataSource = builderSource.DataSource;
			}
			else
			{
				RemoveDataSource();
			}

			if(builderSource.HasInitialCatalog)
			{
				InitialCatalog = builderSource.InitialCatalog;
			}
			else
			{
				RemoveInitialCatalog();
			}

			if(builderSource.HasIntegratedSecurity)
			{
				IntegratedSecurity = builderSource.IntegratedSecurity;
			}
			else
			{
				RemoveIntegratedSecurity();
			}

			if(builderSource.HasUserID)
			{
				UserID = builderSource.UserID;
			}
			else
			{
				RemoveUserID();
			}

			if(builderSource.HasPassword)
			{
				Password = builderSource.Password;
			}
			else
			{
				RemovePassword();
			}
		}

		public override string ToString()
		{
			// Returns the wrapped builder's connection string, including any password it holds.
			return builder.ToString();
		}
		#endregion
	}
}
