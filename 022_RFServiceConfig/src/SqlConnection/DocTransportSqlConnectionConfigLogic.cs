/*
 * Binds the shared ODBC load and save path to one service. It supplies the registry key below the
 * server, the "SqlConnection" value name and the Service whose key encrypts the password. After a
 * save, that same service is the only one it asks to restart. Loading, saving and the below-9.4
 * availability test all come from the base class.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    public class DocTransportSqlConnectionConfigLogic : OdbcSqlConnectionConfigLogic
    {
        private readonly Localizer _loc = new Localizer();

        protected override string LocalRegKey
        {
            get { return "\\HKLM\\Software\\WelleTec\\DocTransport\\"; }
        }

        protected override Service Service
        {
            get { return Service.DocTransport; }
        }

        protected override string RegValueName
        {
            get { return "SqlConnection"; }
        }

        public override string Title
        {
            get { return _loc.Get("Title", "DocTransport SQL Connection String"); }
        }

        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            return new[]
                       {
                           Service.DocTransport
                       };
        }
    }
}
