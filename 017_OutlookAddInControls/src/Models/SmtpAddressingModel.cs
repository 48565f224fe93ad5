using Fax.Localization;
using Fax.XamlTools;
using Outlook2010Tools;
using Microsoft.Office.Interop.Outlook;

namespace OutlookAddInControls.Models
{
    /// <summary>
    /// View model for the SMTP form region's page (SmtpPage): one recipient's name, company and fax number, added to
    /// the mail item's To or Cc list as the fax address the server routes (as FaxAddressingModel builds it, e.g.
    /// "[RFax:Ann@/FN=5551234/CO=Acme]"), and the two billing codes, kept in the item's RFBI1/RFBI2 properties.
    /// </summary>
    public class SmtpAddressingModel : ModelBase
    {
        readonly SmtpRecipient recipient = new SmtpRecipient();
        readonly StandardTextProperty toNameProperty;
        readonly StandardTextProperty toCompanyProperty;
        readonly PhoneNumberProperty faxNumberProperty;
        readonly StandardTextProperty billingCode1Property;
        readonly StandardTextProperty billingCode2Property;

        protected MailItem OutlookItem;

        public WelleTecServerConnection RFServer;

        public SmtpAddressingModel(object outlookItem, WelleTecServerConnection conn)
        {
            OutlookItem = (MailItem)outlookItem;
            RFServer = conn;

            toNameProperty = new StandardTextProperty(this, () => ToName, () => recipient.ToName, value => recipient.ToName = value, new LocalizedString(GetType(), "NameDescription", "ToName")) { MaximumLength = 59 };
            toCompanyProperty = new StandardTextProperty(this, () => ToCompany, () => recipient.ToCompany, value => recipient.ToCompany = value, new LocalizedString(GetType(), "CompanyDescription", "ToCompany")) { MaximumLength = 59 };
            faxNumberProperty = new PhoneNumberProperty(this, () => FaxNumber, () => recipient.ToFaxNumber, value => recipient.ToFaxNumber = value, new LocalizedString(GetType(), "FaxNumberDescription", "Fax Number")) { MaximumLength = 31, IsRequired = true };
            billingCode1Property = new StandardTextProperty(this, () => BillingCode1, () => OutlookItem.UserProperties["RFBI1"].Value.ToString(), value => OutlookItem.UserProperties["RFBI1"].Value = value, new LocalizedString(GetType(), "BC1Description", "Billing Code 1")) { MaximumLength = 15 };
            billingCode2Property = new StandardTextProperty(this, () => BillingCode2, () => OutlookItem.UserProperties["RFBI2"].Value.ToString(), value => OutlookItem.UserProperties["RFBI2"].Value = value, new LocalizedString(GetType(), "BC2Description", "Billing Code 2")) { MaximumLength = 15 };

            AddToNameCommand = new Command(parameter => AddRecipient(OlMailRecipientType.olTo), parameter => true);
            AddCcNameCommand = new Command(parameter => AddRecipient(OlMailRecipientType.olCC), parameter => true);
        }

        public string ToName { get { return toNameProperty.Value; } set { toNameProperty.Value = value; } }

        public string ToCompany { get { return toCompanyProperty.Value; } set { toCompanyProperty.Value = value; } }

        public string FaxNumber { get { return faxNumberProperty.Value; } set { faxNumberProperty.Value = value; } }

        public string BillingCode1 { get { return billingCode1Property.Value; } set { billingCode1Property.Value = value; } }

        public string BillingCode2 { get { return billingCode2Property.Value; } set { billingCode2Property.Value = value; } }

        public Command AddToNameCommand { get; private set; }

        public Command AddCcNameCommand { get; private set; }

        /// <summary>
        /// Adds the recipient when every field is valid, then clears the name, company and number (the number is
        /// disabled while cleared, as FaxAddressingModel.ResetAddress does, so the empty box is no error).
        /// </summary>
        void AddRecipient(OlMailRecipientType type)
        {
            if (!IsValid)
                return;
            string address = "[RFax:" + ToName + "@/FN=" + FaxNumber + (string.IsNullOrEmpty(ToCompany) ? "" : "/CO=" + ToCompany) + "]";
            Microsoft.Office.Interop.Outlook.Recipient outlookRecipient = OutlookItem.Recipients.Add(address);
            outlookRecipient.Type = (int)type;
            outlookRecipient.Resolve();
            faxNumberProperty.IsEnabled = false;
            ToName = string.Empty;
            ToCompany = string.Empty;
            FaxNumber = string.Empty;
            faxNumberProperty.IsEnabled = true;
        }
    }
}
