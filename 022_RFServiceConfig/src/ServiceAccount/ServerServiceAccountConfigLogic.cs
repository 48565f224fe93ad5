/*
 * Defines the account settings for the Server service.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class ServerServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Server; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Server Service Account"); }
      }

      /// <summary>
      /// This class keeps the base restart list, which holds only Service, so the update list here
      /// is just Server.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }
   }
}
