/*
 * Defines the account settings for the Remoting service, with credentials read from its first
 * instance.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class RemotingServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Remoting; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Remoting Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Remoting };
      }

      /// <summary>
      /// Mirrors the restart list, so the services reconfigured and restarted after a save stay the
      /// same.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }
   }
}
