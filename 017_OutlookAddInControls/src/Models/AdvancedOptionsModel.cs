/*
 * Binds a mail item's advanced fax send options to the UI. Three text properties read and write
 * named user properties on the wrapped MailItem. A flag captured at construction from the server's
 * activated features tells whether secure-docs sending is allowed. Setting IsSendSecureDocsChecked
 * stores "1" or "0", then either fills the RFSD* user properties from registry values or blanks
 * them. SecureDocsOptions edits those same properties in a dialog and copies them back only when
 * the dialog closes with OK. SetParentObject has to run before SaveAllDefaultSettings, which
 * forwards to the parent model.
 */
using Fax.Localization;
using Fax.XamlTools;
using Outlook2010Tools;
using OutlookAddInControls.Windows;
using WelleTec.Api.Common;
using System;

namespace OutlookAddInControls.Models
{
    public class AdvancedOptionsModel: ModelBase
    {
        /// <summary>
        /// Fixed at construction from the server's feature flags and exposed read-only through
        /// AllowSendSecureDocs.
        /// </summary>
        private bool maySendSecureDocs;
        /// <summary>
        /// Null until SetParentObject is called; SaveAllDefaultSettings dereferences it.
        /// </summary>
        private FormRegionModel ParentObject;

        public Command ConfigureServerOptionsCommand { get; private set; }
        public Command SaveAsDefaultsCommand { get; private set; }
        public Command SecureDocsOptionsCommand { get; private set; }
        
        private Microsoft.Office.Interop.Outlook.MailItem rfMailItem;
        /// <summary>
        /// The item must be an Outlook MailItem, or the cast below throws InvalidCastException;
        /// conn is used only here, to query activated features once.
        /// </summary>
        public AdvancedOptionsModel(object outlookItem, WelleTecServerConnection conn)
        {
            rfMailItem = (Microsoft.Office.Interop.Outlook.MailItem)outlookItem;

            ConfigureServerOptionsCommand = new Command(parameter => ConfigureServerOptions(), parameter => true);
            SaveAsDefaultsCommand = new Command(parameter => SaveAllDefaultSettings(), parameter => true);
            SecureDocsOptionsCommand = new Command(parameter => SecureDocsOptions(), parameter => true);
            
            // Each text property pairs a getter and a setter on one named user property of the
            // mail item, so edits land directly on the item; the getter calls ToString on the
            // stored Value.
            RecipientFaxIDProperty = new StandardTextProperty(
                this,
                () => RecipientFaxID,
                () => rfMailItem.UserProperties["RFSecureSendID"].Value.ToString(),
                (value) => rfMailItem.UserProperties["RFSecureSendID"].Value = value,
                new LocalizedString(this.GetType(), "RFSecureSendID", "Recipient Fax ID"));
            RecipientNotifyAddressProperty = new StandardTextProperty(
                this,
                () => RecipientNotifyAddress,
                () => rfMailItem.UserProperties["RFRecipientNotifyAddress"].Value.ToString(),
                (value) => rfMailItem.UserProperties["RFRecipientNotifyAddress"].Value = value,
                new LocalizedString(this.GetType(), "RFRecipientNotifyAddress", "Recipient Notify Address"));
            SecureDocsCheckedProperty = new StandardTextProperty(
                this,
                () => SecureDocsChecked,
                () => rfMailItem.UserProperties["RFSecureDocsEnabled"].Value.ToString(),
                (value) => rfMailItem.UserProperties["RFSecureDocsEnabled"].Value = value,
                new LocalizedString(this.GetType(), "RFSecureDocsEnabled", "Send Using SecureDocs"));

            // Ties MaySendSecureAndIsChecked to IsSendSecureDocsChecked, whose value it returns.
            RegisterPropertyDependency(() => MaySendSecureAndIsChecked, () => IsSendSecureDocsChecked);

            // Masks the activated-feature bits with the SecureDocs flag; a zero result means that
            // bit is clear, so secure-docs sending is disallowed.
            if ((conn.Server.GetActivatedFeatures() & WelleTecActivatedFeatures.SecureDocs) == 0)
            {
                maySendSecureDocs = false;
            }
            else
            {
                maySendSecureDocs = true;
            }
        }

        public void SetParentObject(FormRegionModel MyParentObject)
        {
            ParentObject = MyParentObject;
        }

         /// <summary>
         /// Static because it touches no mail item state, only the server configuration model shown
         /// in its own dialog.
         /// </summary>
         private static void ConfigureServerOptions()
        {
             var configModel = new ConfigureServerModel();

             var configWindow = new ConfigureServer(configModel)
             {
                 DataContext = configModel
             };

             var configResult = configWindow.ShowDialog();

             // ShowDialog returns a nullable bool; only an explicit true calls Write, so
             // cancelling or closing the window leaves the configuration model unwritten.
             if (configResult.HasValue && configResult.Value)
             {
                 configModel.Write();
             }
        }

         public void SaveAllDefaultSettings()
         {
             // Delegates to the parent form-region model, so SetParentObject must have supplied
             // one.
             ParentObject.SaveAllDefaultSettings();
        }

         public void LoadDefaultSettings()
         {
             int defaultSettings;
             // Only the exact string "1" counts as set; any other value, including null, gives 0.
             if (OutlookRegistryInfo.ReadRegistryKey("DefaultSettings") == "1")
                 defaultSettings = 1;
             else
                 defaultSettings = 0;

         }

         public void SaveDefaultSettings()
         {
         }

         public void ClearDefaultSettings()
         {
         }
        
        /// <summary>
        /// Called from the IsSendSecureDocsChecked setter after the flag is stored, so it sees the
        /// new state.
        /// </summary>
        private void LoadSecureDocRegistryOptions()
        {
            if (IsSendSecureDocsChecked)
            {
                // A missing registry value becomes an empty string, so every user property holds a
                // string.
                rfMailItem.UserProperties["RFSDCreatePDF"].Value = OutlookRegistryInfo.ReadRegistryKey("SDCreatePDF") ?? String.Empty;
                rfMailItem.UserProperties["RFSDPDFPassword"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFPassword") ?? String.Empty;
                // The registry value is treated as encrypted: only a non-empty one is passed to
                // strDecrypt with the key from GetEncryptionKey, and the result replaces it on the
                // item.
                if (!rfMailItem.UserProperties["RFSDPDFPassword"].Value.Equals(string.Empty))
                {
                    string decryptedPassword = RFApi32.strDecrypt(rfMailItem.UserProperties["RFSDPDFPassword"].Value, RFApi32.GetEncryptionKey());
                    rfMailItem.UserProperties["RFSDPDFPassword"].Value = decryptedPassword;
                }
                rfMailItem.UserProperties["RFSDPDFPrint"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFPrint") ?? String.Empty;
                rfMailItem.UserProperties["RFSDPDFChange"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFChange") ?? String.Empty;
                rfMailItem.UserProperties["RFSDPDFCopy"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFCopy") ?? String.Empty;
                rfMailItem.UserProperties["RFSDPDFAnnotate"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFAnnotate") ?? String.Empty;
                rfMailItem.UserProperties["RFSDPDFSaveAs"].Value = OutlookRegistryInfo.ReadRegistryKey("SDPDFSaveAs") ?? String.Empty;
                rfMailItem.UserProperties["RFSDUseCertifiedDelivery"].Value = OutlookRegistryInfo.ReadRegistryKey("SDUseCertifiedDelivery") ?? String.Empty;
            }
            else
            {
                // Unchecking clears every secure-docs property, so checking again reloads from the
                // registry instead of keeping earlier dialog edits.
                rfMailItem.UserProperties["RFSDCreatePDF"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFPassword"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFPrint"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFChange"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFCopy"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFAnnotate"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDPDFSaveAs"].Value = String.Empty;
                rfMailItem.UserProperties["RFSDUseCertifiedDelivery"].Value = String.Empty;

            }
        }
        
        
        
        private void SecureDocsOptions()
        {
            // The dialog model is seeded from the current user properties; the confirm field gets
            // the same password so both fields start out matching.
            var secureDocsModel = new SecureDocsOptionsModel()
            {
                CreatePDF = rfMailItem.UserProperties["RFSDCreatePDF"].Value,
                PDFPassword = rfMailItem.UserProperties["RFSDPDFPassword"].Value,
                PDFConfirmPassword = rfMailItem.UserProperties["RFSDPDFPassword"].Value,
                PDFPrint = rfMailItem.UserProperties["RFSDPDFPrint"].Value,
                PDFChange = rfMailItem.UserProperties["RFSDPDFChange"].Value,
                PDFCopy = rfMailItem.UserProperties["RFSDPDFCopy"].Value,
                PDFAnnotate = rfMailItem.UserProperties["RFSDPDFAnnotate"].Value,
                PDFSaveAs = rfMailItem.UserProperties["RFSDPDFSaveAs"].Value,
                UseCertifiedDelivery = rfMailItem.UserProperties["RFSDUseCertifiedDelivery"].Value
            };
            var configWindow = new SecureDocs()
            {
                DataContext = secureDocsModel
            };

            var configResult = configWindow.ShowDialog();

            if (configResult.HasValue && configResult.Value)
            {
                // The model persists its own values first, then each field is copied back onto the
                // mail item; on cancel the item keeps its previous values.
                secureDocsModel.Write();

                rfMailItem.UserProperties["RFSDCreatePDF"].Value = secureDocsModel.CreatePDF;
                rfMailItem.UserProperties["RFSDPDFPassword"].Value = secureDocsModel.PDFPassword;
                rfMailItem.UserProperties["RFSDPDFPrint"].Value = secureDocsModel.PDFPrint;
                rfMailItem.UserProperties["RFSDPDFChange"].Value = secureDocsModel.PDFChange;
                rfMailItem.UserProperties["RFSDPDFCopy"].Value = secureDocsModel.PDFCopy;
                rfMailItem.UserProperties["RFSDPDFAnnotate"].Value = secureDocsModel.PDFAnnotate;
                rfMailItem.UserProperties["RFSDPDFSaveAs"].Value = secureDocsModel.PDFSaveAs;
                rfMailItem.UserProperties["RFSDUseCertifiedDelivery"].Value = secureDocsModel.UseCertifiedDelivery;
            }

        }

        private readonly StandardTextProperty RecipientFaxIDProperty;
        public string RecipientFaxID
        {
            get
            {
                return RecipientFaxIDProperty.Value;
            }
            set
            {
                RecipientFaxIDProperty.Value = value;
            }
        }

        private readonly StandardTextProperty RecipientNotifyAddressProperty;
        public string RecipientNotifyAddress
        {
            get
            {
                return RecipientNotifyAddressProperty.Value;
            }
            set
            {
                RecipientNotifyAddressProperty.Value = value;
            }
        }

        public bool AllowSendSecureDocs
        {
            get
            {
                return maySendSecureDocs;
            }
        }

        private readonly StandardTextProperty SecureDocsCheckedProperty;
        public string SecureDocsChecked
        {
            get
            {
                return SecureDocsCheckedProperty.Value;
            }
            set
            {
                SecureDocsCheckedProperty.Value = value;
            }
        }

        /// <summary>
        /// Maps the stored text flag to a bool: only "1" is true, so "0", empty or any other text
        /// reads false.
        /// </summary>
        public bool IsSendSecureDocsChecked
        {
            get
            {
                if (SecureDocsChecked == "1")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    SecureDocsChecked = "1";
                }
                else
                {
                    SecureDocsChecked = "0";
                }
                // Loading runs after the flag is stored, so registry values fill in on check and
                // are wiped on uncheck; the notification comes last, after the item is updated.
                LoadSecureDocRegistryOptions();
                DoPropertyChanged("IsSendSecureDocsChecked");
            }
        }

        /// <summary>
        /// Returns just the checked state; whether sending is allowed at all is exposed separately
        /// through AllowSendSecureDocs.
        /// </summary>
        public bool MaySendSecureAndIsChecked
        {
            get
            {
                return IsSendSecureDocsChecked;
            }
        }

    }
}
