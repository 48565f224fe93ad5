using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   /// <summary>
   /// Account logic for the RPC service, which is only offered when no WelleTec server service is
   /// installed on the machine.
   /// </summary>
   public class RpcServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.RPC; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "RPC Service Account"); }
      }

      /// <summary>
      /// Hidden when the server service exists; otherwise it falls back to the base check that
      /// instance 0 exists.
      /// </summary>
      protected override bool OnIsConfigurable()
      {
         return new WelleTecServiceInfos(this.ServerName).WelleTecServer.Exists() == false &&
                base.OnIsConfigurable();
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.RPC };
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return new[] { ProductInfo.Service.RPC };
      }
   }
}
