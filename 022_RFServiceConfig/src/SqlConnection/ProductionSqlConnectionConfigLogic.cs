using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.SqlConnection
{
    public class ProductionSqlConnectionConfigLogic : OdbcSqlConnectionConfigLogic
    {
        private readonly Localizer _loc = new Localizer();

        protected override string LocalRegKey
        {
            get { return "\\HKLM\\Software\\WelleTec\\Production\\INL\\"; }
        }

        protected override Service Service
        {
            get { return Service.Mimesend; }
        }

        protected override string RegValueName
        {
            get { return "DSN"; }
        }

        public override string Title
        {
            get { return _loc.Get("Title", "eTransport SQL Connection String"); }
        }

        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            return new[]
                       {
                           Service.Mimesend 
                       };
        }
    }
}
