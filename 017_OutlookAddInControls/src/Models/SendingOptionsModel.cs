/*
 * Binds a fax's sending options on an Outlook mail item to a WPF view, reading from and writing to
 * named user properties on that item. Each editable option is a StandardTextProperty whose getter
 * and setter lambdas go straight to one user property, and boolean wrapper properties turn
 * check-box states into "1"/"0" strings, or "2"/"1" for fine mode. The constructor loads the
 * server user and builds the choice lists: 48 half-hour times, forms sorted by ID, and three PDF
 * types. It seeds new faxes from the user record or restores the form choice of an existing one.
 * Registry defaults and server-required billing flags are applied after that, and then commands
 * and property dependencies are registered. Typed date and time text is parsed into last-good
 * values and combined into epoch seconds, and the lookup commands open modal dialogs whose results
 * are copied back.
 */
namespace OutlookAddInControls.Models {
   using System;
   using System.Linq;
   using System.Linq.Expressions;
   using System.Collections.ObjectModel;
   using System.Windows;
   using WelleTec.Api.Client;

   using Outlook2010Tools;
   using Microsoft.Office.Interop.Outlook;
   using Fax.Localization;
   using Fax.XamlTools;

   public class SendingOptionsModel : Fax.XamlTools.ModelBase {

      /// <summary>
      /// Server connection used for the user record, forms, billing descriptions and required-field
      /// rules, and handed on to both lookup dialogs.
      /// </summary>
      private readonly WelleTecServerConnection RfServer;

      // User Editable Fields Start Here! 
      private readonly StandardTextProperty BillingCode1Property;
      private readonly StandardTextProperty BillingCode2Property;

      /// <summary>
      /// Check-box states kept as strings in the mail item: fine mode uses "2" for on and "1" for
      /// off, while the other flags use "1" and "0".
      /// </summary>
      private readonly StandardTextProperty FineModeCheckedProperty;
      private readonly StandardTextProperty HoldForPreviewCheckedProperty;
      private readonly StandardTextProperty UseSmartResumeCheckedProperty;

      private readonly StandardTextProperty DelaySendUntilCheckedProperty;
      /// <summary>
      /// Holds the delayed send moment as text giving seconds since 1970-01-01 UTC; only the Time
      /// and Date setters compute it.
      /// </summary>
      private readonly StandardTextProperty DelaySendUntilDateTimeProperty;

      public Command LookupBillingCodesCommand { get; private set; }
      public Command LookupLibraryDocumentsCommand { get; private set; }

      private readonly StandardTextProperty LibDocListProperty;

      private readonly StandardTextProperty UseFormSelectedProperty;
      private readonly StandardTextProperty UseFormCheckedProperty;

      private readonly StandardTextProperty UsePdfAttachTypeSelectedProperty;

      /// <summary>
      /// Only stored and returned by TimeSelectedIndex; the Time setter works from the typed text
      /// and does not read this index.
      /// </summary>
      private int timeSelectedIndex;

      private ObservableCollection<string> TimeNames;

      /// <summary>
      /// Raw date and time text as the user typed it, which may not parse.
      /// </summary>
      private string time;
      private string date;
      /// <summary>
      /// The last date and time that parsed, re-formatted in the current culture; UpdateTime and
      /// UpdateDate fall back to these, and the epoch calculation always uses them rather than the
      /// raw text.
      /// </summary>
      private string lastGoodTime;
      private string lastGoodDate;

      /// <summary>
      /// Index into FormFiles in its sorted order, not in the order the server returned the forms.
      /// </summary>
      private int formSelectedIndex;
      private ObservableCollection<FancyForm> FormFiles;

      private int pdfAttachTypeIndex;
      private ObservableCollection<string> pdfAttachTypeProperties;

      private bool mayChangeForm;
      /// <summary>
      /// Backing flag for IsUseFormChecked; the UseFormChecked string is written from it, and it is
      /// read back from that string only in the constructor.
      /// </summary>
      private bool isUseFormChecked;

      private readonly MailItem rfMailItem;
      private readonly User rfuser;

      /// <summary>
      /// Localized format string with a {0} slot that the two billing tool tips fill with the
      /// server's billing descriptions.
      /// </summary>
      private readonly string billingToolTip;

      /// <summary>
      /// Throws InvalidCastException if outlookItem is not a MailItem. Setup has to come before
      /// loading, because the loading step writes through the property objects created there, and
      /// the dependencies are registered last.
      /// </summary>
      public SendingOptionsModel(object outlookItem, WelleTecServerConnection conn) {
         this.rfMailItem = (MailItem) outlookItem;
         this.RfServer = conn;

         try {
            // If loading the user throws or yields null, the constructor returns before creating
            // any property objects or commands, so they all stay null.
            this.rfuser = this.RfServer.Server.LoadUser(this.RfServer.Server.ConnectionInfo.LoginUserID);
         } catch (System.Exception) {
            // Bail from the constructor if the user cannot be loaded, to avoid cascading errors.
            return;
         }

         if (this.rfuser == null) {
            return;
         }

         #region Setup fields

         // The getter reads the user property's value as text and the setter writes it back, so
         // every edit lands on the mail item at once.
         this.BillingCode1Property = new StandardTextProperty(this, () => this.BillingCode1,
            () => this.rfMailItem.UserProperties["RFBI1"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFBI1"].Value = value,
            new LocalizedString(this.GetType(), "BC1Description", "Billing Code 1")
         );

         this.BillingCode2Property = new StandardTextProperty(this, () => this.BillingCode2,
            () => this.rfMailItem.UserProperties["RFBI2"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFBI2"].Value = value,
            new LocalizedString(this.GetType(), "BC2Description", "Billing Code 2")
         );

         this.LibDocListProperty = new StandardTextProperty(this, () => this.LibDocList,
            () => this.rfMailItem.UserProperties["RFLibDocList"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFLibDocList"].Value = value,
            new LocalizedString(this.GetType(), "RFLibDocList", "Library Document Attachments")
         );

         // The library document list has no practical length limit, unlike the two billing codes.
         this.BillingCode1Property.MaximumLength = 15;
         this.BillingCode2Property.MaximumLength = 15;
         this.LibDocListProperty.MaximumLength = int.MaxValue;

         this.billingToolTip = (string) new LocalizedString(this.GetType(), "BCTipDescription1", "Enter a '{0}' billing code.");

         this.FineModeCheckedProperty = new StandardTextProperty(this, () => this.FineModeChecked,
            () => this.rfMailItem.UserProperties["RFFaxRes"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFFaxRes"].Value = value,
            new LocalizedString(this.GetType(), "RFFaxRes", "Fine mode")
         );

         this.HoldForPreviewCheckedProperty = new StandardTextProperty(this, () => this.HoldForPreviewChecked,
            () => this.rfMailItem.UserProperties["RFPreviewFax"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFPreviewFax"].Value = value,
            new LocalizedString(this.GetType(), "RFPreviewFax", "Hold for preview")
         );

         this.UseSmartResumeCheckedProperty = new StandardTextProperty(this, () => this.UseSmartResumeChecked,
            () => this.rfMailItem.UserProperties["RFSmartResume"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFSmartResume"].Value = value,
            new LocalizedString(this.GetType(), "RFSmartResume", "Use smart resume")
         );

         this.DelaySendUntilCheckedProperty = new StandardTextProperty(this, () => this.DelaySendUntilChecked,
            () => this.rfMailItem.UserProperties["RFDelaySend"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFDelaySend"].Value = value,
            new LocalizedString(this.GetType(), "RFDelaySend", "Delay send until")
         );

         this.DelaySendUntilDateTimeProperty = new StandardTextProperty(this, () => this.DelaySendUntilDateTime,
            () => this.rfMailItem.UserProperties["RFDelaySendTime"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFDelaySendTime"].Value = value,
            new LocalizedString(this.GetType(), "RFDelaySendTime", "Delay send until time")
         );

         // This local shadows the time field; the field is set explicitly with this.time further
         // down.
         var time = DateTime.Now;
         this.timeSelectedIndex = 0;
         this.TimeOptions = new ObservableCollection<string>();
         // Each hour adds a whole-hour entry and a half-hour entry, giving 48 items; index 2h is
         // h:00 and index 2h+1 is h:30, so index 29 is 14:30. They use the culture's long time
         // pattern.
         for (var i = 0; i < 24; i++) {
            var hh0_0 = new DateTime(time.Year, time.Month, time.Day, i, 0, 0);
            var hh0_30 = new DateTime(time.Year, time.Month, time.Day, i, 30, 0);
            this.TimeOptions.Add(hh0_0.ToString("T", System.Globalization.DateTimeFormatInfo.CurrentInfo));
            this.TimeOptions.Add(hh0_30.ToString("T", System.Globalization.DateTimeFormatInfo.CurrentInfo));
         }
         // The date and time fields are set directly rather than through their setters, so
         // DelaySendUntilDateTime is not recomputed from the current moment here.
         this.time = time.ToString("T", System.Globalization.DateTimeFormatInfo.CurrentInfo);
         this.date = time.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
         // The initial text comes from the same formats the setters use, so it also serves as the
         // first last-good values.
         this.lastGoodTime = this.Time;
         this.lastGoodDate = this.Date;

         this.UseFormCheckedProperty = new StandardTextProperty(this, () => this.UseFormChecked,
            () => this.rfMailItem.UserProperties["RFUseFormOverlay"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFUseFormOverlay"].Value = value,
            new LocalizedString(this.GetType(), "RFUseFormOverlay", "Use Form Overlay")
         );

         this.UseFormSelectedProperty = new StandardTextProperty(this, () => this.UseFormSelected,
            () => this.rfMailItem.UserProperties["RFFormOverlay"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFFormOverlay"].Value = value,
            new LocalizedString(this.GetType(), "RFFormOverlay", "Form Overlay to Use")
         );

         var forms = RfServer.Server.LoadForms();
         var i0 = 0;

         this.FormFiles = new ObservableCollection<FancyForm>();
         for (i0 = 0; i0 < forms.Count; i0++) {
            // The display text joins ID and description, so a form with ID "A7" and description
            // "Invoice" shows as "A7 - Invoice".
            var f = new FancyForm {form = forms[i0], ID = forms[i0].ID, DisplayDescription = forms[i0].ID + " - " + forms[i0].Description};
            this.FormFiles.Add(f);
         }

         // Re-sorted with FancyForm.CompareTo, an ordinal comparison of ID, so an ID of "10" sorts
         // before "9".
         this.FormFiles = new ObservableCollection<FancyForm>(this.FormFiles.OrderBy(a => a));

         this.UsePdfAttachTypeSelectedProperty = new StandardTextProperty(this, () => this.UsePdfAttachTypeSelected,
            () => this.rfMailItem.UserProperties["RFPdfAttachType"].Value.ToString(),
            value => this.rfMailItem.UserProperties["RFPdfAttachType"].Value = value,
            new LocalizedString(this.GetType(), "PdfAttachTypeToolTip", "Adjust the fax conversion settings to match the content of attached PDF documents.")
         );

         // The position in this list is the value stored in RFPdfAttachType: "0" is Text, "1" is
         // Photos & Images and "2" is Light.
         this.PdfAttachTypeOptions = new ObservableCollection<string> {
            (string) new LocalizedString(this.GetType(), "PdfTypeText", "Text"),
            (string) new LocalizedString(this.GetType(), "PdfTypePhotosImages", "Photos & Images"),
            (string) new LocalizedString(this.GetType(), "PdfTypeLight", "Light")
         };

         // Going through the setter writes "0" into RFPdfAttachType, so every model starts with
         // the Text conversion type.
         this.PdfAttachTypeIndex = 0;

         #endregion

         #region Load fields

         // The RFState user property marks whether the item is a fresh fax or one being reopened.
         var state = this.rfMailItem.UserProperties["RFState"].Value;
         if (state == "RF_NEW") {
            // New fax
            this.BillingCode1 = this.rfuser.DefaultBillingInfo1;
            this.BillingCode2 = this.rfuser.DefaultBillingInfo2;

            // The user's fine-body setting maps to "2" for fine and "1" for normal, the same
            // encoding IsFineModeChecked reads.
            this.FineModeChecked = this.rfuser.FineBody ? "2" : "1";
            this.UseSmartResumeChecked = this.rfuser.SmartResume ? "1" : "0";
         } else {
            // The stored overlay value may be either the form number or the display text, so both
            // are compared; if several forms match, the last one in sorted order wins.
            for (i0 = 0; i0 < forms.Count; i0++) {
               if (FormFiles[i0].form.Num.ToString() == (UseFormSelected) || FormFiles[i0].DisplayDescription == (UseFormSelected)) {
                  this.FormSelectedIndex = i0;
               }
            }
            // The check-box flag is restored from the stored "1"/"0" string only after the form
            // index has been chosen.
            this.IsUseFormChecked = this.UseFormChecked == "1";
         }

         #endregion

         // Always read the default settings for the billing codes for the user
         this.LoadDefaultSettings();

         // Set the Required lit for both billing codes
         this.SetRequiredFields();

         #region Commands

         // Both commands use GetBillingCodes to decide whether they can run, and it always returns
         // true, so both are always enabled.
         this.LookupBillingCodesCommand = new Command(parameter => {
            this.LookupBillingCodes();
         }, parameter => this.GetBillingCodes);

         this.LookupLibraryDocumentsCommand = new Command(parameter => {
            this.SelectLibraryDocuments();
         }, parameter => this.GetBillingCodes);

         #endregion

         #region Dependencies

         this.RegisterCommandDependency(this.LookupBillingCodesCommand);


         // These dependencies raise change notifications for the derived display properties
         // whenever their sources change, such as bold labels when a billing code becomes
         // required.
         this.RegisterPropertyDependency(() => this.BillingCode1RequiredWeight,
            () => this.BillingCode1Property.IsRequired
         );

         this.RegisterPropertyDependency(() => this.BillingCode2RequiredWeight,
            () => this.BillingCode2Property.IsRequired
         );

         this.RegisterPropertyDependency(() => this.ValidityBackground,
            () => this.IsValid
         );

         this.RegisterPropertyDependency(() => this.MayChangeTime,
            () => this.IsDelaySendUntilChecked
         );

         this.RegisterPropertyDependency(() => this.MayChangeDate,
            () => this.IsDelaySendUntilChecked
         );

         this.RegisterPropertyDependency(() => this.MayChangeForm,
            () => this.IsUseFormChecked
         );

         #endregion
      }

      #region Defaults

      /// <summary>
      /// Applies the per-user registry defaults only when the DefaultSettings key is exactly "1";
      /// otherwise the values from the mail item or the user record stay as they are.
      /// </summary>
      public void LoadDefaultSettings() {
         if (OutlookRegistryInfo.ReadRegistryKey("DefaultSettings") == "1") {
            var billingCode1IsRequired = this.BillingCode1Property.IsRequired;
            var billingCode2IsRequired = this.BillingCode2Property.IsRequired;

            // Missing keys fall back to normal resolution ("1") and smart resume off ("0").
            var fm = OutlookRegistryInfo.ReadRegistryKey("FineMode") ?? "1";
            var us = OutlookRegistryInfo.ReadRegistryKey("UseSmartResume") ?? "0";

            // The required flags are switched off while the billing codes are written and then put
            // back to their earlier values, so the assignments happen with the required rule off.
            this.BillingCode1Property.IsRequired = false;
            this.BillingCode2Property.IsRequired = false;

            this.BillingCode1 = OutlookRegistryInfo.ReadRegistryKey("BillingCode1") ?? string.Empty;
            this.BillingCode2 = OutlookRegistryInfo.ReadRegistryKey("BillingCode2") ?? string.Empty;

            this.IsFineModeChecked = fm == "2";
            this.IsUseSmartResumeChecked = us == "1";

            this.BillingCode1Property.IsRequired = billingCode1IsRequired;
            this.BillingCode2Property.IsRequired = billingCode2IsRequired;
         }
      }

      /// <summary>
      /// Writes the same four keys and encodings that LoadDefaultSettings reads; it does not set
      /// the DefaultSettings switch itself.
      /// </summary>
      public void SaveDefaultSettings() {
         OutlookRegistryInfo.WriteRegistryKey("BillingCode1", this.BillingCode1);
         OutlookRegistryInfo.WriteRegistryKey("BillingCode2", this.BillingCode2);

         OutlookRegistryInfo.WriteRegistryKey("FineMode", this.IsFineModeChecked ? "2" : "1");
         OutlookRegistryInfo.WriteRegistryKey("UseSmartResume", this.IsUseSmartResumeChecked ? "1" : "0");
      }

      /// <summary>
      /// Writes null to the four value keys but leaves the DefaultSettings switch alone;
      /// LoadDefaultSettings then uses its ?? fallbacks whenever a read returns null.
      /// </summary>
      public void ClearDefaultSettings() {
         OutlookRegistryInfo.WriteRegistryKey("BillingCode1", null);
         OutlookRegistryInfo.WriteRegistryKey("BillingCode2", null);

         OutlookRegistryInfo.WriteRegistryKey("FineMode", null);
         OutlookRegistryInfo.WriteRegistryKey("UseSmartResume", null);
      }

      #endregion

      /// <summary>
      /// A billing code becomes required only when the server's rule for it is a RequiredFieldInfo
      /// that applies to faxes. This method only ever sets the flag to true, never back to false.
      /// </summary>
      private void SetRequiredFields() {
         if (this.RfServer.RequiredFields[Server.RequiredFieldNames.Bi1] is RequiredFieldInfo
            && ((RequiredFieldInfo) this.RfServer.RequiredFields[Server.RequiredFieldNames.Bi1]).RequiredFor(Server.RequiredFieldFlags.Fax)) {
            this.BillingCode1Property.IsRequired = true;
         }

         if (this.RfServer.RequiredFields[Server.RequiredFieldNames.Bi2] is RequiredFieldInfo
            && ((RequiredFieldInfo) this.RfServer.RequiredFields[Server.RequiredFieldNames.Bi2]).RequiredFor(Server.RequiredFieldFlags.Fax)) {
            this.BillingCode2Property.IsRequired = true;
         }
      }

      /// <summary>
      /// Mirrors the chosen list position into RFPdfAttachType as text, so index 1 is stored as "1"
      /// for Photos &amp; Images.
      /// </summary>
      public int PdfAttachTypeIndex {
         get {
            return this.pdfAttachTypeIndex;
         }
         set {
            this.pdfAttachTypeIndex = value;
            this.UsePdfAttachTypeSelected = Convert.ToString(this.pdfAttachTypeIndex);
         }
      }

      public string PdfAttachTypeSelectedToolTip {
         get {
            return (string) new LocalizedString(this.GetType(), "PdfAttachTypeSelectedToolTip", "Adjust the fax conversion settings to match the content of attached PDF documents.");
         }
      }

      public ObservableCollection<string> PdfAttachTypeOptions {
         get {
            return this.pdfAttachTypeProperties;
         }
         set {
            this.pdfAttachTypeProperties = value;
         }
      }

      public string UsePdfAttachTypeSelected {
         get {
            return this.UsePdfAttachTypeSelectedProperty.Value;
         }
         set {
            this.UsePdfAttachTypeSelectedProperty.Value = value;
         }
      }

      public string BillingCodesLabel1 {
         get {
            return this.RfServer.Server.BillingDescription1;
         }
      }

      public string BillingCodesLabel2 {
         get {
            return this.RfServer.Server.BillingDescription2;
         }
      }

      /// <summary>
      /// With a billing description of "Matter", this yields "Enter a 'Matter' billing code." in
      /// the default language.
      /// </summary>
      public string BillingCodesToolTip1 {
         get {
            return String.Format(this.billingToolTip, this.RfServer.Server.BillingDescription1);
         }
      }

      public string BillingCodesToolTip2 {
         get {
            return String.Format(this.billingToolTip, this.RfServer.Server.BillingDescription2);
         }
      }

      public string BillingCode1 {
         get {
            return this.BillingCode1Property.Value;
         }
         set {
            this.BillingCode1Property.Value = value;
         }
      }

      public string BillingCode2 {
         get {
            return this.BillingCode2Property.Value;
         }
         set {
            this.BillingCode2Property.Value = value;
         }
      }

      /// <summary>
      /// Labels of required billing codes show bold; the dependency registered in the constructor
      /// refreshes them when IsRequired changes.
      /// </summary>
      public FontWeight BillingCode1RequiredWeight {
         get {
            return this.BillingCode1Property.IsRequired ? FontWeights.Bold : FontWeights.Normal;
         }
      }

      public FontWeight BillingCode2RequiredWeight {
         get {
            return this.BillingCode2Property.IsRequired ? FontWeights.Bold : FontWeights.Normal;
         }
      }

      public bool CanUserLookupBillingCodes {
         get {
            return this.rfuser.AllowBillingCodeLookup;
         }
      }

      public bool CanUserEditBillingCodes {
         get {
            return this.rfuser.AllowBillingCodeEdit;
         }
      }

      public string FineModeChecked {
         get {
            return this.FineModeCheckedProperty.Value;
         }
         set {
            this.FineModeCheckedProperty.Value = value;
         }
      }

      /// <summary>
      /// Only "2" counts as fine mode, so "1", an empty string or any other text reads as
      /// unchecked.
      /// </summary>
      public bool IsFineModeChecked {
         get {
            return this.FineModeChecked == "2";
         }
         set {
            if (value) {
               this.FineModeChecked = "2";
            } else {
               this.FineModeChecked = "1";
            }
         }
      }

      public string HoldForPreviewChecked {
         get {
            return this.HoldForPreviewCheckedProperty.Value;
         }
         set {
            this.HoldForPreviewCheckedProperty.Value = value;
         }
      }

      /// <summary>
      /// Only "1" counts as checked; setting false stores "0".
      /// </summary>
      public bool IsHoldForPreviewChecked {
         get {
            return this.HoldForPreviewChecked == "1";
         }
         set {
            if (value) {
               this.HoldForPreviewChecked = "1";
            } else {
               this.HoldForPreviewChecked = "0";
            }
         }
      }

      public string UseSmartResumeChecked {
         get {
            return this.UseSmartResumeCheckedProperty.Value;
         }
         set {
            this.UseSmartResumeCheckedProperty.Value = value;
         }
      }

      public bool IsUseSmartResumeChecked {
         get {
            return this.UseSmartResumeChecked == "1";
         }
         set {
            if (value) {
               this.UseSmartResumeChecked = "1";
            } else {
               this.UseSmartResumeChecked = "0";
            }
         }
      }

      public string UseFormChecked {
         get {
            return this.UseFormCheckedProperty.Value;
         }
         set {
            this.UseFormCheckedProperty.Value = value;
         }
      }

      /// <summary>
      /// Reading this property also rewrites the stored overlay: it stores the selected form's
      /// Description when checked and an empty string when not. Any binding or MayChangeForm read
      /// therefore updates the mail item.
      /// </summary>
      public Boolean IsUseFormChecked {
         get {
            this.UseFormSelectedProperty.Value = this.isUseFormChecked ? FormOptions[formSelectedIndex].form.Description : "";
            return this.isUseFormChecked;
         }
         // The setter raises its own change notification, which also refreshes MayChangeForm
         // through the registered dependency.
         set {
            this.isUseFormChecked = value;
            this.UseFormChecked = this.isUseFormChecked ? "1" : "0";
            this.DoPropertyChanged("IsUseFormChecked");
         }
      }

      public string UseFormSelected {
         get {
            return this.UseFormSelectedProperty.Value;
         }
         set {
            // While the overlay box is unchecked, any assigned value is replaced by a single
            // space.
            this.UseFormSelectedProperty.Value = this.isUseFormChecked ? value : " ";
         }
      }

      /// <summary>
      /// Goes through the IsUseFormChecked getter, so it carries that getter's write to the overlay
      /// property.
      /// </summary>
      public Boolean MayChangeForm {
         get {
            return this.IsUseFormChecked;
         }
      }

      public ObservableCollection<FancyForm> FormOptions {
         get {
            return this.FormFiles;
         }
         set {
            this.FormFiles = value;
         }
      }

      public string FormToolTip {
         get {
            return (string) new LocalizedString(this.GetType(), "FormToolTip", "Select the form you want to overlay.");
         }
      }

      /// <summary>
      /// When the overlay box is checked, the setter stores the form number as text; otherwise it
      /// stores an empty string. The IsUseFormChecked getter instead stores the Description, so the
      /// stored value depends on which of the two ran last.
      /// </summary>
      public int FormSelectedIndex {
         get {
            return this.formSelectedIndex;
         }
         set {
            this.formSelectedIndex = value;
            this.UseFormSelectedProperty.Value = this.isUseFormChecked
                                                    ? FormOptions[this.formSelectedIndex].form.Num.ToString()
                                                    : "";
         }
      }

      public string DelaySendUntilChecked {
         get {
            return this.DelaySendUntilCheckedProperty.Value;
         }
         set {
            this.DelaySendUntilCheckedProperty.Value = value;
         }
      }

      /// <summary>
      /// Raising the change here lets the registered dependencies refresh MayChangeTime and
      /// MayChangeDate, which enable the time and date inputs.
      /// </summary>
      public bool IsDelaySendUntilChecked {
         get {
            return this.DelaySendUntilChecked == "1";
         }
         set {
            if (value) {
               this.DelaySendUntilChecked = "1";
            } else {
               this.DelaySendUntilChecked = "0";
            }
            this.DoPropertyChanged("IsDelaySendUntilChecked");
         }
      }

      public string DelaySendUntilDateTime {
         get {
            return this.DelaySendUntilDateTimeProperty.Value;
         }
         set {
            this.DelaySendUntilDateTimeProperty.Value = value;
         }
      }

      public int TimeSelectedIndex {
         get {
            return this.timeSelectedIndex;
         }
         set {
            this.timeSelectedIndex = value;
         }
      }

      public ObservableCollection<string> TimeOptions {
         get {
            return this.TimeNames;
         }
         set {
            this.TimeNames = value;
         }
      }

      /// <summary>
      /// Always keeps the raw text, but updates lastGoodTime and the epoch value only when the text
      /// parses. Text that does not parse leaves the scheduled moment on the previous good value
      /// until UpdateTime restores the display.
      /// </summary>
      public string Time {
         get {
            return this.time;
         }
         set {
            this.time = value;
            DateTime t;
            if (DateTime.TryParse(this.time, out t)) {
               this.lastGoodTime = t.ToString("T", System.Globalization.DateTimeFormatInfo.CurrentInfo);

               DateTime t1, t2;
               if (DateTime.TryParse(this.lastGoodTime, out t1) && DateTime.TryParse(this.lastGoodDate, out t2)) {
                  // Takes the day from the last good date and the clock time from the last good
                  // time, treated as local time.
                  var t3 = new DateTime(t2.Year, t2.Month, t2.Day, t1.Hour, t1.Minute, t1.Second, DateTimeKind.Local);
                  var t4 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                  // Converts the local moment to UTC before measuring from the epoch. In a UTC+2
                  // zone, 10:00 local becomes 08:00 UTC, so the stored seconds are that day's
                  // midnight UTC count plus 28800.
                  var span = t3.ToUniversalTime() - t4;

                  this.DelaySendUntilDateTime = span.TotalSeconds.ToString();
               }
            }
         }
      }

      /// <summary>
      /// Mirrors the Time setter: it keeps the raw text and, on a successful parse, refreshes
      /// lastGoodDate and recomputes the epoch seconds together with the last good time.
      /// </summary>
      public string Date {
         get {
            return this.date;
         }
         set {
            this.date = value;
            DateTime d;
            if (DateTime.TryParse(this.date, out d)) {
               this.lastGoodDate = d.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
               DateTime t1, t2;
               if (DateTime.TryParse(this.lastGoodTime, out t1) && DateTime.TryParse(this.lastGoodDate, out t2)) {
                  var t3 = new DateTime(t2.Year, t2.Month, t2.Day, t1.Hour, t1.Minute, t1.Second, DateTimeKind.Local);
                  var t4 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

                  var span = t3.ToUniversalTime() - t4;

                  this.DelaySendUntilDateTime = span.TotalSeconds.ToString();
               }
            }
         }
      }

      public Boolean MayChangeTime {
         get {
            return this.IsDelaySendUntilChecked;
         }
      }

      public string TimeToolTip {
         get {
            return (string) new LocalizedString(this.GetType(), "TimeToolTip", "Select the time of day at which to send the fax.");
         }
      }

      public Boolean MayChangeDate {
         get {
            return this.IsDelaySendUntilChecked;
         }
      }

      public string LibDocList {
         get {
            return this.LibDocListProperty.Value;
         }
         set {
            this.LibDocListProperty.Value = value;
         }
      }

      /// <summary>
      /// Returns a brush name for the view, red while IsValid is false; the constructor registers
      /// it to refresh when IsValid changes.
      /// </summary>
      public string ValidityBackground {
         get {
            return !this.IsValid ? "Red" : "Black";
         }
      }

      public Boolean GetBillingCodes {
         get {
            return true;
         }
      }

      /// <summary>
      /// Puts the displayed time back to the last parsed value and raises the change only if the
      /// text actually differed.
      /// </summary>
      public void UpdateTime() {
         if (this.time != this.lastGoodTime) {
            this.time = this.lastGoodTime;
            this.DoPropertyChanged("Time");
         }
      }

      /// <summary>
      /// Does the same for the date, restoring the last parsed date.
      /// </summary>
      public void UpdateDate() {
         if (this.date != this.lastGoodDate) {
            this.date = this.lastGoodDate;
            this.DoPropertyChanged("Date");
         }
      }

      /// <summary>
      /// Wraps a server form with its ID and display text, and sorts by ID using ordinal
      /// comparison. CompareTo casts its argument, so comparing with anything other than a
      /// FancyForm throws InvalidCastException.
      /// </summary>
      public class FancyForm : IComparable {
         public string ID;
         public Form form;

         public string DisplayDescription { get; set; }

         public int CompareTo(Object obj) {
            var a = (FancyForm) obj;
            return String.CompareOrdinal(this.ID, a.ID);
         }
      }

      /// <summary>
      /// Opens the library document picker seeded with the current list, and replaces the list only
      /// when the dialog returns true and the model's list is not null.
      /// </summary>
      private void SelectLibraryDocuments() {
         var vm = new LibDocLookupModel(this.RfServer, this.LibDocList);
         var lookup = new LibDocs {DataContext = vm};
         // A null dialog result counts as cancelled.
         var ret = lookup.ShowDialog() ?? false;
         var lv = vm.VmLibDocList;

         if (ret && (lv != null)) {
            this.LibDocList = lv;
         }
      }

      /// <summary>
      /// Opens the billing code picker as a modal dialog and copies both codes from the selected
      /// row when the dialog is confirmed.
      /// </summary>
      private void LookupBillingCodes() {
         var vm = new BillingCodeLookupModel(this.RfServer);
         var lookup = new BillingCodeLookup {DataContext = vm};
         var ret = lookup.ShowDialog() ?? false;
         // The selection is expected to be a DataRowView, whose row supplies the BillInfo1 and
         // BillInfo2 columns.
         var bc = (System.Data.DataRowView) vm.SelectedBillingCode;

         if (ret && (bc != null)) {
            var billingCode1IsRequired = this.BillingCode1Property.IsRequired;
            var billingCode2IsRequired = this.BillingCode2Property.IsRequired;

            // As in LoadDefaultSettings, the required flags are switched off while both codes are
            // written and restored afterwards.
            this.BillingCode1Property.IsRequired = false;
            this.BillingCode2Property.IsRequired = false;
            var model = bc.Row;
            this.BillingCode1 = model["BillInfo1"].ToString();
            this.BillingCode2 = model["BillInfo2"].ToString();
            this.BillingCode1Property.IsRequired = billingCode1IsRequired;
            this.BillingCode2Property.IsRequired = billingCode2IsRequired;
         }
         // Raised whether or not a code was chosen, so the validity colour is refreshed after
         // every lookup.
         this.DoPropertyChanged("ValidityBackground");
      }
   }
}
