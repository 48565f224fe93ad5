/*
 * Defines the account settings for integration work, which runs as the Production service:
 * loading, saving, restart and update all target Production.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class IntegrationServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Production; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Integration Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Production };
      }

      /// <summary>
      /// Saving with no existing Production instance falls back to storing the credentials through
      /// ProductInfo.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return new[] { ProductInfo.Service.Production };
      }
   }
}
