/*
 * Checks CommonConnectionStringBuilder, SqlCredentials and the registry-backed credential classes
 * by round trips: a value is encrypted or saved, then decrypted or loaded, and compared with the
 * plain input. Encryption is keyed by a ProductInfo.Service value and a version, and each decrypt
 * here uses the same pair as its encrypt. Registry tests work under a per-run key below HKCU.
 */
using System;
using System.Data.SqlClient;
using System.ServiceProcess;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Registry;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// Connection strings and credentials as the services store them: a SQL password is encrypted
	/// with the key of the service that owns it, survives conversion to ODBC form, and decrypts
	/// again; credentials go into the registry as an encrypted cookie and come back.
	/// </summary>
	public class DatabaseCredentialsTests
	{
		/// <summary>
		/// SQL-form string whose password s3cret is the text looked for after encryption and
		/// hiding.
		/// </summary>
		const string Plain = "Data Source=127.0.0.1;Initial Catalog=WelleTec;User ID=faxuser;Password=s3cret";

		[Fact]
		public void ServerPasswordIsEncryptedCarriedIntoOdbcFormAndDecrypted()
		{
			var builder = CommonConnectionStringBuilder.FromDbConnectionString(Plain);
			builder.EncryptPassword(ProductInfo.Service.Server, new Version(10, 0));
			Assert.NotEqual("s3cret", builder.Password);
			// After encryption neither the Password property nor the generated SQL string holds
			// the plain text.
			Assert.DoesNotContain("s3cret", builder.ToSqlConnectionString());

			// Converting to ODBC form and parsing again keeps server, catalog and user and still
			// carries the encrypted password, which decrypts to the original.
			var odbc = CommonConnectionStringBuilder.FromDbConnectionString(builder.ToOdbcConnectionString());
			Assert.Equal("127.0.0.1", odbc.DataSource);
			Assert.Equal("WelleTec", odbc.InitialCatalog);
			Assert.Equal("faxuser", odbc.UserID);
			odbc.DecryptPassword(ProductInfo.Service.Server, new Version(10, 0));
			Assert.Equal("s3cret", odbc.Password);

			// After HidePassword the plain password no longer appears in the ODBC string.
			odbc.HidePassword();
			Assert.DoesNotContain("s3cret", odbc.ToOdbcConnectionString());
		}

		[Fact]
		public void PasswordWithLettersBeyondLatin1DecryptsAsTyped()
		{
			// ż, ł and ć lie outside Latin-1; the round trip must return them unchanged.
			var builder = CommonConnectionStringBuilder.FromDbConnectionString(Plain.Replace("s3cret", "Zażółć1é"));
			builder.EncryptPassword(ProductInfo.Service.Server, new Version(10, 0));
			builder.DecryptPassword(ProductInfo.Service.Server, new Version(10, 0));
			Assert.Equal("Zażółć1é", builder.Password);
		}

		[Fact]
		public void PasswordOfAServiceWithoutAKeyIsRefused()
		{
			var builder = CommonConnectionStringBuilder.FromDbConnectionString(Plain);
			// Service.Work has no key, so encrypting for it throws ArgumentOutOfRangeException; a
			// string with no recognised keys throws ArgumentException when parsed.
			Assert.Throws<ArgumentOutOfRangeException>(() => builder.EncryptPassword(ProductInfo.Service.Work, new Version(10, 0)));
			Assert.Throws<ArgumentException>(() => CommonConnectionStringBuilder.FromDbConnectionString("Foo=bar"));
		}

		[Fact]
		public void OdbcIntegratedSecurityReadsBackAsSet()
		{
			var odbc = CommonConnectionStringBuilder.FromDbConnectionString("Driver={SQL Server};Server=srv;Database=WelleTec");
			odbc.IntegratedSecurity = true;
			Assert.True(odbc.IntegratedSecurity);
		}

		[Fact]
		public void EmptyBuilderTakesAServerAndDatabase()
		{
			var builder = new CommonConnectionStringBuilder { DataSource = "srv", InitialCatalog = "WelleTec" };
			// Only the keys that were set appear, in this order, with no trailing semicolon.
			Assert.Equal("Data Source=srv;Initial Catalog=WelleTec", builder.ToSqlConnectionString());
		}

		[Fact]
		public void SqlPasswordWithASemicolonIsKeptWholeInTheConnectionString()
		{
			var creds = new SqlCredentials("faxuser", "a;b", SqlCredentials.SqlAuth.SqlServer, "srv", "WelleTec");
			// The password reads back as a;b only if ConnectionString quotes or escapes the
			// semicolon instead of ending the value there.
			Assert.Equal("a;b", new SqlConnectionStringBuilder(creds.ConnectionString).Password);
		}

		[Fact]
		public void ProductionPasswordIsStoredAndReadBack()
		{
			var builder = CommonConnectionStringBuilder.FromDbConnectionString(Plain);
			builder.EncryptPassword(ProductInfo.Service.Production, new Version(10, 0));
			builder.DecryptPassword(ProductInfo.Service.Production, new Version(10, 0));
			Assert.Equal("s3cret", builder.Password);
		}

		[Fact]
		public void CredentialsRoundTripThroughTheRegistryAsEncryptedCookies()
		{
			// A GUID-named key keeps runs apart; the finally block deletes it even when an
			// assertion fails.
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			try
			{
				new WelleTecCredentials("faxuser", "pa55", WelleTecCredentialsAuth.User).Save(key, "WelleTec", true, true);
				new ServiceCredentials(@"DOMAIN\svc", "svcpass", ServiceAccount.User).Save(key, "Service", true, true);
				// The stored value is a string that does not contain the plain password.
				Assert.DoesNotContain("pa55", (string)RegistryUtil.GetValue(key, "WelleTec", null));

				var welleTec = new WelleTecCredentials();
				welleTec.Load(key, "WelleTec", true);
				Assert.Equal(WelleTecCredentialsAuth.User, welleTec.Auth);
				Assert.Equal("faxuser", welleTec.Username);
				Assert.Equal("pa55", welleTec.Password);

				var service = new ServiceCredentials();
				service.Load(key, "Service", true);
				Assert.Equal(ServiceAccount.User, service.Auth);
				// UsernameResolved and PasswordResolved give back the saved account and password.
				Assert.Equal(@"DOMAIN\svc", service.UsernameResolved);
				Assert.Equal("svcpass", service.PasswordResolved);

				// A missing value falls back to the defaults: local system, no password.
				service.Load(key, "Missing", true);
				Assert.Equal(ServiceAccount.LocalSystem, service.Auth);
				Assert.Equal(string.Empty, service.PasswordResolved);
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}
	}
}
