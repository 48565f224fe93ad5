/*
 * Defines the account settings for the Gateway service and widens the test for when it counts as
 * configurable.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace RFServiceConfig.ServiceAccount
{
   public class GatewayServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Gateway; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Gateways Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Gateway };
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return new[] { ProductInfo.Service.Gateway };
      }

      /// <summary>
      /// The non-short-circuit | runs both checks: the account is configurable when instance 0 of
      /// Gateway exists or when a Gateway key sits under the server's base registry key, so the
      /// registry entry alone is enough.
      /// </summary>
      protected override bool OnIsConfigurable()
      {
         return base.OnIsConfigurable() |
                RegistryUtil.Exists(ProductInfo.GetBaseRegKey(this.ServerName) + "\\Gateway");
      }
   }
}
