/*
 * Defines the account settings for the Exchange Connector service, with credentials loaded from
 * its first instance.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class ExchangeConnectorServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.ExchangeConnector; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Exchange Connector Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.ExchangeConnector };
      }

      /// <summary>
      /// Reuses the restart list, so the services reconfigured on save always match those restarted
      /// afterwards.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }
   }
}
