/*
 * Supplies the base ODBC logic with a per-server registry key, the "SqlConnection" value name and
 * Service.Server as the password-encryption key. Unlike the single-service items, a save here asks
 * for two services to be restarted, Server and Work. Configurability still checks only that
 * instance 0 of Server exists below version 9.4.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    class ServerSqlConnectionConfigLogic : OdbcSqlConnectionConfigLogic
    {
        private readonly Localizer _loc = new Localizer();

        protected override string LocalRegKey
        {
            get { return "\\HKLM\\Software\\WelleTec\\FaxServer\\"; }
        }

        protected override Service Service
        {
            get { return Service.Server; }
        }

        protected override string RegValueName
        {
            get { return "SqlConnection"; }
        }

        public override string Title
        {
            get { return _loc.Get("Title", "Server SQL Connection String"); }
        }

        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            return new[]
                       {
                           Service.Server,
                           Service.Work
                       };
        }
    }
}
