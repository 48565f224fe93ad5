/*
 * Defines the account settings for the Alerting service; the base class reads credentials from the
 * service's first instance and, on save, writes them to every existing instance of each service in
 * the update list.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class AlertingServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Alerting; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Alerting Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Alerting };
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return new[] { ProductInfo.Service.Alerting };
      }
   }
}
