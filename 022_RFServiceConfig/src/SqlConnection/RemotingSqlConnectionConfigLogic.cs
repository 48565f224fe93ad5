/*
 * Manages the connection string for Service.Remoting. Unlike the ODBC items, this string is stored
 * in SQL client format under a fixed value name. Loading reads it, decrypts the password with this
 * service's key and puts an SqlConnectionStringBuilder in Builder. Saving encrypts the password
 * again and writes the SQL-format string back to the same value. The SQLCONNECTIONNUM suffix used
 * by the ODBC items is not applied here.
 */
using System;
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    class RemotingSqlConnectionConfigLogic : SqlConnectionConfigLogic
    {
        private readonly Localizer loc = new Localizer();
        private const string regValueName = "SqlConnectionString";

        protected static string LocalRegKey
        {
            get { return "\\HKLM\\Software\\WelleTec\\Remoting\\"; }
        }

        protected string FullRegKey
        {
            get { return "\\\\" + ServerName + LocalRegKey; }
        }

        protected Service Service
        {
            get { return Service.Remoting; }
        }

        protected override void OnLoadData()
        {
            // A missing value is an error; there is no fallback name.
            string sqlConnectionString = RegistryUtil.GetValue<string>(FullRegKey, regValueName, null);

            if (sqlConnectionString == null)
            {
                throw new ApplicationException(string.Format("Unable to load {0} from {1}", regValueName, FullRegKey));
            }

            CommonConnectionStringBuilder commonBuilder = CommonConnectionStringBuilder.FromSqlConnectionString(sqlConnectionString);
            commonBuilder.DecryptPassword(Service, ProductInfo.GetInstalledVersion(ServerName));

            // Assigning a SQL builder first makes SetConnectionString keep the SQL format for
            // DisplayData and CheckData.
            Builder = commonBuilder.ToSqlConnectionStringBuilder();
            SetConnectionString(Builder.ConnectionString);
        }

        protected override bool OnIsConfigurable()
        {
            // Offered only below version 9.4 and only when instance 0 of the Remoting service
            // exists.
            return ProductInfo.GetInstalledVersion(ServerName).CompareTo(new Version(9, 4)) < 0
                   &&
                   new WelleTecServiceInfos(ServerName).CreateServiceInstance(Service, 0).Exists();
        }

        protected override void OnSaveData()
        {
            CommonConnectionStringBuilder commonBuilder = CommonConnectionStringBuilder.FromDbConnectionStringBuilder(Builder);
            commonBuilder.EncryptPassword(Service, ProductInfo.GetInstalledVersion(ServerName));
            // Only this one value is written; no ODBC or ADO copy is touched.
            RegistryUtil.SetValue(FullRegKey, regValueName, commonBuilder.ToSqlConnectionString());
        }

        public override string Title
        {
            get { return loc.Get("Title", "Remoting SQL Connection String"); }
        }

        /// <summary>
        /// After a save, only this one service is asked to restart.
        /// </summary>
        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            return new[]
                       {
                           Service.Remoting
                       };
        }
    }
}
