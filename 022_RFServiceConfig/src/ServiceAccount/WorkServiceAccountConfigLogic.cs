/*
 * Defines the account settings for the Work service, which the dialog titles as Workservers.
 */
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace RFServiceConfig.ServiceAccount
{
   public class WorkServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.Work; }
      }

      public override string Title
      {
         get { return loc.Get("Title", "Workservers Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.Work };
      }

      /// <summary>
      /// Each existing Work instance gets the new credentials on save; with none present they are
      /// stored through ProductInfo instead.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }
   }
}
