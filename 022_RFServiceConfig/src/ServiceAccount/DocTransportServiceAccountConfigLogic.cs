/*
 * Defines the account settings for the DocTransport service, whose first instance supplies the
 * credentials that are loaded and shown.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class DocTransportServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.DocTransport; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "DocTransport Service Account"); }
      }

      /// <summary>
      /// Restart and update lists each name only DocTransport, so a save reconfigures and restarts
      /// no other service.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.DocTransport };
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return new[] { ProductInfo.Service.DocTransport };
      }
   }
}
