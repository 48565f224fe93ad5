/*
 * Shared load and save path for connection strings kept as ODBC strings in a named server's
 * registry. Subclasses supply the key below the server, the value name and the Service whose key
 * encrypts the password. Loading reads the value, replaces a resolvable DSN with explicit Server
 * and Database entries, decrypts the password and passes the result to SetConnectionString. Saving
 * encrypts the password again and writes the ODBC form.
 */
using System;
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Registry;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    public abstract class OdbcSqlConnectionConfigLogic : SqlConnectionConfigLogic
    {
        protected abstract string LocalRegKey { get; }

        protected string FullRegKey
        {
            // A ServerName of "HOST" gives "\\HOST" followed by LocalRegKey, which supplies the
            // backslash before the hive.
            get { return "\\\\" + ServerName + LocalRegKey; }
        }

        protected abstract string RegValueName { get; }

        protected abstract Service Service { get; }

        protected override void OnLoadData()
        {
            string valName = RegValueName;
            string useSecond = Environment.GetEnvironmentVariable("SQLCONNECTIONNUM");
            // When SQLCONNECTIONNUM is "1", a 2 is appended, so "SqlConnection" becomes
            // "SqlConnection2".
            if (useSecond != null && useSecond == "1")
            {
                valName += "2";
            }

            string odbcConnectionString = RegistryUtil.GetValue<string>(FullRegKey, valName, null);
            if (odbcConnectionString == null) // fall back to the one not specified by the environment variable
            {
                odbcConnectionString = RegistryUtil.GetValue<string>(FullRegKey, RegValueName, null);
            }

            // If neither name is present the load fails, and ConfigLogic.LoadData wraps the error.
            if (odbcConnectionString == null)
            {
                throw new ApplicationException(string.Format("Unable to load {0} from {1}", RegValueName, FullRegKey));
            }

            var odbcConnectionBuilder = new System.Data.Odbc.OdbcConnectionStringBuilder(odbcConnectionString);

            string server, database;
            // Only a non-empty DSN that GetDsnInfo can resolve is rewritten; otherwise the DSN
            // stays in the string as read.
            if (odbcConnectionBuilder.ContainsKey("DSN") &&
                !string.IsNullOrEmpty(odbcConnectionBuilder.Dsn) &&
                RfDbConnection.GetDsnInfo(ServerName, odbcConnectionBuilder.Dsn, out server, out database))
            {
                odbcConnectionBuilder.Remove("DSN");
                odbcConnectionBuilder["Server"] = server;
                odbcConnectionBuilder["Database"] = database;
            }

            CommonConnectionStringBuilder commonBuilder = CommonConnectionStringBuilder.FromOdbcConnectionStringBuilder(odbcConnectionBuilder);
            commonBuilder.DecryptPassword(Service, ProductInfo.GetInstalledVersion(ServerName));

            // Builder must hold an ODBC builder before SetConnectionString runs, because that
            // method picks the output format from Builder's current type.
            Builder = commonBuilder.ToOdbcConnectionStringBuilder();
            SetConnectionString(Builder.ConnectionString);
        }

        protected override bool OnIsConfigurable()
        {
            // Offered only below version 9.4, the complement of the combined item's test, and only
            // if instance 0 of this Service exists.
            return ProductInfo.GetInstalledVersion(ServerName).CompareTo(new Version(9, 4)) < 0
                   &&
                   new WelleTecServiceInfos(ServerName).CreateServiceInstance(Service, 0).Exists();
        }

        protected override void OnSaveData()
        {
            string valName = RegValueName;
            string useSecond = Environment.GetEnvironmentVariable("SQLCONNECTIONNUM");
            if (useSecond != null && useSecond == "1")
            {
                valName += "2";
            }

            var commonBuilder = CommonConnectionStringBuilder.FromDbConnectionStringBuilder(Builder);
            commonBuilder.EncryptPassword(Service, ProductInfo.GetInstalledVersion(ServerName));
            RegistryUtil.SetValue(FullRegKey, valName, commonBuilder.ToOdbcConnectionString());
        }
    }
}
