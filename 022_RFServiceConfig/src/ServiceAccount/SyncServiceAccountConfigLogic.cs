/*
 * Defines the account settings for the Sync service, reading credentials from its first instance.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class SyncServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Sync; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "WelleTec Sync Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Sync };
      }

      /// <summary>
      /// Returning the restart list keeps reconfigured and restarted services identical; a failure
      /// here is rewrapped by GetServicesToUpdate with this Title.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }
   }
}
