using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Service;

namespace RFServiceConfig.ServiceAccount
{
   /// <summary>
   /// This is the base class of all ServiceAccountConfigLogic.
   /// Its primary purpose is to manage the ServiceAccount password resetting in the Control Panel Services functionality.
   /// </summary>
   public abstract class ServiceAccountConfigLogic : ConfigLogic
   {
      private ServiceCredentials credentials;

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected ServiceCredentials Credentials
      {
         get { return credentials; }
         // Setting this also refreshes the display text and the change-detection string. Value
         // must not be null.
         set
         {
            credentials = value;
            DisplayData = credentials.ToString();
            // Comparing user and password together means a password-only change still counts as a
            // change.
            CheckData = credentials.Username + @":" + credentials.Password;
         }
      }

      /// <summary>
      /// Returns true only when OK is pressed, and only then replaces the credentials.
      /// </summary>
      protected override bool OnModify(IWin32Window parent)
      {
         DlgServiceAccount dlg = new DlgServiceAccount();

         dlg.Server = this.ServerName;
         dlg.Username = credentials.Username;
         dlg.Password = credentials.Password;
         dlg.AccountType = credentials.Auth;
         dlg.Instructions = this.Instructions;

         if (dlg.ShowDialog(parent) == DialogResult.OK)
         {
            Credentials = new ServiceCredentials(dlg.Username, dlg.Password, dlg.AccountType);
            return true;
         }

         return false;
      }

      /// <summary>
      /// Returns the <see cref="ProductInfo.Service"/> whose account is shown in the ServiceAccount picker UI and loaded by <see cref="OnLoadData"/>.
      /// </summary>
      protected abstract ProductInfo.Service Service
      {
         get;
      }

      /// <summary>
      /// Returns an instructions string to display in the ServiceAccount picker UI.
      /// </summary>
      protected virtual string Instructions
      {
         get { return ""; }
      }

      private readonly Localizer loc = new Localizer();

      protected abstract IEnumerable<ProductInfo.Service> OnGetServicesToUpdate();

      /// <summary>
      /// The service whose account changed; subclasses name others.
      /// </summary>
      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { Service };
      }

      /// <summary>
      /// Wraps any failure with the title of this logic while keeping the original as the inner
      /// exception.
      /// </summary>
      public IEnumerable<ProductInfo.Service> GetServicesToUpdate()
      {
         try
         {
            return OnGetServicesToUpdate();
         }
         catch (Exception ex)
         {
            throw new Exception(string.Format(loc.Get("GetServicesToUpdate.Exception", "An error occurred getting dependent services for {0}"), this.Title), ex);
         }
      }

      /// <summary>
      /// Overriding this provides the implementation to run when the <see cref="ConfigLogic.OnSaveData"/> method is run -- handle the saving.
      /// </summary>
      protected override void OnSaveData()
      {
         // Every existing instance of each service gets the new account. The first failure aborts
         // the whole save, so services later in the list stay untouched.
         WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(this.ServerName);

         foreach (var service in this.GetServicesToUpdate())
         {
            var serviceUpdated = false;

            // Set all the instances to use the service account credentials
            foreach (ServiceInfo serviceInstance in serviceInfos.GetAllServiceInstances(service).GetExistingServices())
            {
               try
               {
                  serviceInstance.UpdateServiceCredentials(this.Credentials);
                  serviceUpdated = true;
               }
               catch (Exception ex)
               {
                  throw new Exception(string.Format(loc.Get("OnUpdateServices.Exception", "An error occurred reconfiguring {0} service"),
                     serviceInstance != null ? serviceInstance.DisplayName : service.ToString()), ex);
               }
            }

            // When no instance exists, the credentials are still recorded through ProductInfo so
            // the setting is not lost.
            if(!serviceUpdated)
               ProductInfo.SetServiceCredentials(ServerName, service, Credentials);
         }
      }

      protected override void OnLoadData()
      {
         // Read the credentials from the "main" instance of the service
         // No need to read the config, since a dialog is not presented where the user may change the config and then cancel.
         ServiceInfo si = new WelleTecServiceInfos(this.ServerName).CreateServiceInstance(Service, 0);
         // Instance 0 is the main instance; its account stands for all instances.
         this.Credentials = si.GetServiceCredentials();
      }

      /// <summary>
      /// Configurable only when the main instance exists.
      /// </summary>
      protected override bool OnIsConfigurable()
      {
         return new WelleTecServiceInfos(ServerName).CreateServiceInstance(Service, 0).Exists();
      }

      /// <summary>
      /// Copies the credentials of the given instance into this instance.
      /// </summary>
      protected override void OnCopyData(ConfigLogic logic)
      {
         base.OnCopyData(logic);
         // The cast assumes the source is also a ServiceAccountConfigLogic; any other type throws.
         // The credentials object is shared, not copied.
         this.Credentials = ((ServiceAccountConfigLogic)logic).Credentials;
      }
   }
}
