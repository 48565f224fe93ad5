/*
 * Backs a SecureDocs options form with ten string settings held in a nested
 * ConfiguredSecureDocOptions store, each exposed through a StandardTextProperty whose getter and
 * setter lambdas read and write that store. The Boolean Is...Checked properties turn checkbox
 * state into the string flags "1" and "0" and back, and switching the create-PDF flag turns the
 * password fields' length and required rules on or off. IsValid adds a password-match rule on top
 * of ModelBase validation. Write copies the store to the registry, saving every setting only when
 * the remember flag is "1".
 */
using System;
using Fax.Localization;
using Fax.XamlTools;
using Outlook2010Tools;
using WelleTec.Api.Common;

namespace OutlookAddInControls.Models
{
    public class SecureDocsOptionsModel : ModelBase
    {
        public SecureDocsOptionsModel()
        {
            // The store is created before any property wrapper, because every getter and setter
            // lambda below reads or writes it.
            UserOptions = new ConfiguredSecureDocOptions();
            // Only the remember flag is read back from the registry here. A missing key comes back
            // as null and is turned into an empty string, so the later ToString and Equals calls
            // in Write work on a string and IsRememberSettingsChecked reads false.
            UserOptions.ConfiguredSDRememberSettings = OutlookRegistryInfo.ReadRegistryKey("SDRememberSettings") ?? string.Empty;


            // Each wrapper gets the public property it backs, a getter and setter on the matching
            // store field, and a localized label with a fallback text. The same pattern repeats
            // for all ten settings.
            this.sdCreatePDFProperty = new StandardTextProperty(this, (() => CreatePDF),
                (() => UserOptions.ConfiguredSDCreatePasswordPDF),
                (value => UserOptions.ConfiguredSDCreatePasswordPDF = value),
                 new LocalizedString(GetType(), "RFSDCreatePDF", "Create Password Protected PDF"));

            this.sdPDFPasswordProperty = new StandardTextProperty(this, (() => PDFPassword),
                (() => UserOptions.ConfiguredSDPDFPassword),
                (value => UserOptions.ConfiguredSDPDFPassword = value),
                    new LocalizedString(GetType(), "RFSDPDFPassword", "PDF Password"));

            this.sdPDFConfirmPasswordProperty = new StandardTextProperty(this, (() => PDFConfirmPassword),
                (() => UserOptions.ConfiguredSDPDFConfirmPassword),
                (value => UserOptions.ConfiguredSDPDFConfirmPassword = value),
                    new LocalizedString(GetType(), "RFSDPDFPasswordConfirm", "PDF Confirm Password"));

            this.sdPDFPrintProperty = new StandardTextProperty(this, (() => PDFPrint),
                (() => UserOptions.ConfiguredSDPDFPrint),
                (value => UserOptions.ConfiguredSDPDFPrint = value),
                    new LocalizedString(GetType(), "RFSDPDFPrint", "PDF Print"));

            this.sdPDFChangeProperty = new StandardTextProperty(this, (() => PDFChange),
                (() => UserOptions.ConfiguredSDPDFChange),
                (value => UserOptions.ConfiguredSDPDFChange = value),
                    new LocalizedString(GetType(), "RFSDPDFChange", "PDF Change"));

            this.sdPDFCopyProperty = new StandardTextProperty(this, (() => PDFCopy),
                (() => UserOptions.ConfiguredSDPDFCopy),
                (value => UserOptions.ConfiguredSDPDFCopy = value),
                    new LocalizedString(GetType(), "RFSDPDFCopy", "PDF Copy"));

            this.sdPDFAnnotateProperty = new StandardTextProperty(this, (() => PDFAnnotate),
                (() => UserOptions.ConfiguredSDPDFAnnotate),
                (value => UserOptions.ConfiguredSDPDFAnnotate = value),
                    new LocalizedString(GetType(), "RFSDPDFAnnotate", "PDF Annotate"));

            this.sdPDFSaveAsProperty = new StandardTextProperty(this, (() => PDFSaveAs),
                (() => UserOptions.ConfiguredSDPDFSaveAs),
                (value => UserOptions.ConfiguredSDPDFSaveAs = value),
                    new LocalizedString(GetType(), "RFSDPDFSaveAs", "PDF SaveAs"));

            this.sdUseCertifiedDeliveryProperty = new StandardTextProperty(this, (() => UseCertifiedDelivery),
                (() => UserOptions.ConfiguredSDUseCertifiedDlvry),
                (value => UserOptions.ConfiguredSDUseCertifiedDlvry = value),
                    new LocalizedString(GetType(), "RFSDUseCertifiedDelivery", "Use Certified Delivery"));

            this.sdRememberSettingsProperty = new StandardTextProperty(this, (() => RememberSettings),
                (() => UserOptions.ConfiguredSDRememberSettings),
                (value => UserOptions.ConfiguredSDRememberSettings = value),
                    new LocalizedString(GetType(), "SDRememberSettings", "Remember Settings"));

                // CreatePDFIsChecked only forwards to IsCreatePDFChecked and raises no change of
                // its own, so it is registered with ModelBase as depending on IsCreatePDFChecked.
                RegisterPropertyDependency(() => CreatePDFIsChecked, () => IsCreatePDFChecked);
                Title = new LocalizedString(GetType(), "SecureDocsTitle", "SecureDocs");
        }

        /// <summary>
        /// The password rule applies only while CreatePDF is "1". With it unset this returns true
        /// without asking base.IsValid, so other field rules are not checked in that case.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                var returnResult = true;
                if (CreatePDFIsChecked)
                {
                    // The comparison is case-sensitive. For example, "abc" and "abc" defer to
                    // base.IsValid, "abc" and "Abc" give false, and an empty password gives false
                    // even when both fields match.
                    if(PDFPassword.Length >= 1 && PDFPassword.Equals(PDFConfirmPassword))
                        returnResult = base.IsValid;
                    else
                        returnResult = false;
                }  
                return returnResult;
            }
        }

    /// <summary>
    /// Saves settings only from the UserOptions store, which the wrappers' setter lambdas write
    /// into. No setting is read back here.
    /// </summary>
    public void Write()
    {
            var rememberSettings = this.UserOptions.ConfiguredSDRememberSettings.ToString();
            // The whole set is saved only when the remember flag is exactly "1". An empty string
            // or "0" saves the flag alone.
            if (rememberSettings.Equals("1"))
            {
                var pw = this.UserOptions.ConfiguredSDPDFPassword;
                // The password is stored as the result of RFApi32.strEncrypt with the key from
                // GetEncryptionKey, never as entered. The confirm-password value is not written at
                // all.
                OutlookRegistryInfo.WriteRegistryKey("SDPDFPassword", RFApi32.strEncrypt(pw,RFApi32.GetEncryptionKey()));
                OutlookRegistryInfo.WriteRegistryKey("SDCreatePDF", UserOptions.ConfiguredSDCreatePasswordPDF);
                OutlookRegistryInfo.WriteRegistryKey("SDPDFPrint", UserOptions.ConfiguredSDPDFPrint);
                OutlookRegistryInfo.WriteRegistryKey("SDPDFChange", UserOptions.ConfiguredSDPDFChange);
                OutlookRegistryInfo.WriteRegistryKey("SDPDFCopy", UserOptions.ConfiguredSDPDFCopy);
                OutlookRegistryInfo.WriteRegistryKey("SDPDFAnnotate", UserOptions.ConfiguredSDPDFAnnotate);
                OutlookRegistryInfo.WriteRegistryKey("SDPDFSaveAs", UserOptions.ConfiguredSDPDFSaveAs);
                OutlookRegistryInfo.WriteRegistryKey("SDUseCertifiedDelivery", UserOptions.ConfiguredSDUseCertifiedDlvry);
                // The remember flag is written last in both branches, and it is the only value the
                // constructor reads back.
                OutlookRegistryInfo.WriteRegistryKey("SDRememberSettings", UserOptions.ConfiguredSDRememberSettings);
            }
            else
            {
                // Writing the flag even when it is off records that choice, so the next
                // constructor reads "0" rather than an older "1".
                OutlookRegistryInfo.WriteRegistryKey("SDRememberSettings", UserOptions.ConfiguredSDRememberSettings);
            }
        }

        #region properties
        /// <summary>
        /// The settings are held as strings: the checkbox flags use "1" and "0", and the two
        /// password properties hold text.
        /// </summary>
        public String CreatePDF
        {
            get { return sdCreatePDFProperty.Value; }
            set { sdCreatePDFProperty.Value = value; }
        }
        public String PDFPassword
        {
            get { return sdPDFPasswordProperty.Value; }
            set { sdPDFPasswordProperty.Value = value; }
        }
        public String PDFConfirmPassword
        {
            get { return sdPDFConfirmPasswordProperty.Value; }
            set { sdPDFConfirmPasswordProperty.Value = value; }
        }
        public String PDFPrint
        {
            get { return sdPDFPrintProperty.Value; }
            set { sdPDFPrintProperty.Value = value; }
        }
        public String PDFCopy
        {
            get { return sdPDFCopyProperty.Value; }
            set { sdPDFCopyProperty.Value = value; }
        }
        public String PDFChange
        {
            get { return sdPDFChangeProperty.Value; }
            set { sdPDFChangeProperty.Value = value; }
        }
        public String PDFAnnotate
        {
            get { return sdPDFAnnotateProperty.Value; }
            set { sdPDFAnnotateProperty.Value = value; }
        }
        public String PDFSaveAs
        {
            get { return sdPDFSaveAsProperty.Value; }
            set { sdPDFSaveAsProperty.Value = value; }
        }
        public String UseCertifiedDelivery
        {
            get { return sdUseCertifiedDeliveryProperty.Value; }
            set { sdUseCertifiedDeliveryProperty.Value = value; }
        }
        public String RememberSettings
        {
            get { return sdRememberSettingsProperty.Value;}set{sdRememberSettingsProperty.Value = value;}
        }
        #endregion
        #region Booleans
        /// <summary>
        /// Any value other than "1" reads as unchecked, including the empty string a new store
        /// starts with.
        /// </summary>
        public Boolean IsCreatePDFChecked
        {
            get
            {
                if (CreatePDF == "1")
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    CreatePDF = "1";
                    // When the box is checked, both password fields need at least one character
                    // and are marked required, so ModelBase validation can fail on them. When it
                    // is cleared, both rules are lifted and the fields may stay empty.
                    sdPDFPasswordProperty.MinimumLength = 1;
                    sdPDFConfirmPasswordProperty.MinimumLength = 1;
                    sdPDFPasswordProperty.IsRequired = true;
                    sdPDFConfirmPasswordProperty.IsRequired = true;
                }
                else
                {
                    CreatePDF = "0";
                    sdPDFPasswordProperty.MinimumLength = 0;
                    sdPDFConfirmPasswordProperty.MinimumLength = 0;
                    sdPDFPasswordProperty.IsRequired = false;
                    sdPDFConfirmPasswordProperty.IsRequired = false;
                }

                // The change is raised explicitly after the flag and the rules are updated, so a
                // listener that reads the flag sees the new state.
                DoPropertyChanged("IsCreatePDFChecked");
          }
        }
        /// <summary>
        /// This is a read-only mirror used by IsValid and by the dependency registration.
        /// </summary>
        public Boolean CreatePDFIsChecked
        {
            get { return IsCreatePDFChecked; }
        }
        /// <summary>
        /// This and the checkbox properties below follow one mapping: true stores "1", false stores
        /// "0", and the getter reports true only for "1". These setters raise no change themselves,
        /// unlike IsCreatePDFChecked.
        /// </summary>
        public Boolean IsPrintPDFChecked
        {
            get
            {
                if (PDFPrint == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    PDFPrint = "1";
                else
                    PDFPrint = "0";
            }
        }
        public Boolean IsSaveAsPDFChecked
        {
            get
            {
                if (PDFSaveAs == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    PDFSaveAs = "1";
                else
                    PDFSaveAs = "0";
            }
        }
        public Boolean IsAnnotatePDFChecked
        {
            get
            {
                if (PDFAnnotate == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    PDFAnnotate = "1";
                else
                    PDFAnnotate = "0";
            }
        }
        public Boolean IsCopyPDFChecked
        {
            get
            {
                if (PDFCopy == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    PDFCopy = "1";
                else
                    PDFCopy = "0";
            }
        }
        public Boolean IsChangePDFChecked
        {
            get
            {
                if (PDFChange == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    PDFChange = "1";
                else
                    PDFChange = "0";
            }
        }
        public Boolean IsUseCertDelChecked
        {
            get
            {
                if (UseCertifiedDelivery == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    UseCertifiedDelivery = "1";
                else
                    UseCertifiedDelivery = "0";
            }
        }
        /// <summary>
        /// The remember flag decides how much Write saves, and it is the one setting the
        /// constructor loads from the registry.
        /// </summary>
        public Boolean IsRememberSettingsChecked
        {
            get
            {
                if (RememberSettings == "1")
                    return true;
                return false;
            }
            set
            {
                if (value) 
                    RememberSettings = "1";
                else
                    RememberSettings = "0";
            }
        }
        #endregion
        /// <summary>
        /// This is the single backing store shared by every wrapper and by Write. It is assigned
        /// once, in the constructor.
        /// </summary>
        private ConfiguredSecureDocOptions UserOptions;

        #region properties
        /// <summary>
        /// Every wrapper is created in the constructor. The password and confirm wrappers also have
        /// MinimumLength and IsRequired changed later by IsCreatePDFChecked.
        /// </summary>
        private readonly StandardTextProperty sdCreatePDFProperty;
        private readonly StandardTextProperty sdPDFPasswordProperty;
        private readonly StandardTextProperty sdPDFConfirmPasswordProperty;
        private readonly StandardTextProperty sdPDFPrintProperty;
        private readonly StandardTextProperty sdPDFChangeProperty;
        private readonly StandardTextProperty sdPDFCopyProperty;
        private readonly StandardTextProperty sdPDFAnnotateProperty;
        private readonly StandardTextProperty sdPDFSaveAsProperty;
        private readonly StandardTextProperty sdUseCertifiedDeliveryProperty;
        private readonly StandardTextProperty sdRememberSettingsProperty;
        #endregion

        #region interior class for default secure doc options
        /// <summary>
        /// Plain holder of the raw setting strings. The wrappers and Write both go through it, so
        /// it is where values meet before they are saved.
        /// </summary>
        protected class ConfiguredSecureDocOptions
        {
            public ConfiguredSecureDocOptions()
            {
                // Starting every field as an empty string keeps the getters from returning null.
                // It also means every checkbox flag starts unchecked until it is set.
                this.ConfiguredSDCreatePasswordPDF = string.Empty;
                this.ConfiguredSDPDFAnnotate = string.Empty;
                this.ConfiguredSDPDFChange = string.Empty;
                this.ConfiguredSDPDFConfirmPassword = string.Empty;
                this.ConfiguredSDPDFPassword = string.Empty;
                this.ConfiguredSDPDFCopy = string.Empty;
                this.ConfiguredSDPDFSaveAs = string.Empty;
                this.ConfiguredSDUseCertifiedDlvry = string.Empty;
                this.ConfiguredSDRememberSettings = string.Empty;
                this.ConfiguredSDPDFPrint = string.Empty;
            }

            public string ConfiguredSDCreatePasswordPDF { get; set; }
            public string ConfiguredSDPDFPassword { get; set; }
            public string ConfiguredSDPDFConfirmPassword { get; set; }
            public string ConfiguredSDPDFPrint { get; set; }
            public string ConfiguredSDPDFChange { get; set; }
            public string ConfiguredSDPDFCopy { get; set; }
            public string ConfiguredSDPDFAnnotate { get; set; }
            public string ConfiguredSDPDFSaveAs { get; set; }
            public string ConfiguredSDRememberSettings { get; set; }
            public string ConfiguredSDUseCertifiedDlvry { get; set; }
        }
        #endregion interior class
    }
}
