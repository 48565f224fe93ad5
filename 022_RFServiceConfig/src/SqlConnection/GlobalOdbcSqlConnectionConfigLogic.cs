/*
 * Handles the single connection string used from version 9.4 on, which is kept at the root of the
 * product key in two forms. Loading comes from the ODBC base under the value name "ODBC
 * SqlConnection". Saving first writes that ODBC value, then merges the same settings into the
 * ADO-style value and writes that back. Availability is the inverse of the per-service items'
 * version test, so at most one of the two families is offered for an installation.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    internal class GlobalOdbcSqlConnectionConfigLogic : OdbcSqlConnectionConfigLogic
    {
        private readonly Localizer _loc = new Localizer();

        protected override string LocalRegKey
        {
            get { return "\\HKLM\\Software\\WelleTec\\"; }
        }

        protected override string RegValueName
        {
            get { return "ODBC SqlConnection"; }
        }

        public override string Title
        {
            get { return _loc.Get("Title", "General SQL Connection String"); }
        }

        protected override Service Service
        {
            get { return Service.Server; }
        }

        protected override void OnSaveData()
        {
            string valName = "ADO SqlConnection";
            // When SQLCONNECTIONNUM equals "1", the ADO value becomes "ADO SqlConnection2",
            // matching the suffix the base applies to the ODBC value.
            string useSecond = Environment.GetEnvironmentVariable("SQLCONNECTIONNUM");
            if (useSecond != null && useSecond == "1")
            {
                valName += "2";
            }

            // Writes the ODBC form first, encrypted with this item's Service key.
            base.OnSaveData();

            string adoConnectionString;

            try
            {
                adoConnectionString = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(ServerName), valName, string.Empty);
            }
            catch
            {
                // If reading the chosen name throws, the unsuffixed value is read instead, but the
                // result is still written under valName below.
                adoConnectionString = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(ServerName), "ADO SqlConnection", string.Empty);
            }

            CommonConnectionStringBuilder updatedBuilder = CommonConnectionStringBuilder.FromSqlConnectionString(adoConnectionString);
            // The existing ADO string supplies the base, and the edited ODBC settings are applied
            // over it. The cast holds because OnLoadData and SetConnectionString keep Builder an
            // ODBC builder.
            updatedBuilder.ApplyAttributesFrom(CommonConnectionStringBuilder.FromOdbcConnectionStringBuilder((OdbcConnectionStringBuilder)Builder));
            // This password is encrypted for Remoting, not for Server as the ODBC value is.
            updatedBuilder.EncryptPassword(Service.Remoting, ProductInfo.GetInstalledVersion(ServerName));

            RegistryUtil.SetValue(ProductInfo.GetBaseRegKey(ServerName), valName, updatedBuilder.ToString());
        }

        /// <summary>
        /// From 9.4 on this one string serves the services that the per-service items restart
        /// below 9.4.
        /// </summary>
        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            return new[] { Service.Server, Service.Work, Service.Remoting, Service.Mimesend, Service.DocTransport };
        }

        protected override bool OnIsConfigurable()
        {
            return ProductInfo.GetInstalledVersion(ServerName).CompareTo(new Version(9, 4)) >= 0
                   &&
                   new WelleTecServiceInfos(ServerName).CreateServiceInstances(OnGetServicesToRestart()).GetExistingServices()
                                                       .Count > 0;
        }
    }
}
