/*
 * Builds one fax, e-mail or SMS recipient from form fields and adds it to an Outlook mail item as
 * a To, Cc or Bcc recipient. Four field wrappers read and write a shared Recipient object. The
 * server connection's RequiredFields table decides which of the name, company and phone fields are
 * required, and required fields are shown in bold. The selected message type sets both the address
 * length limit and the form of the bracketed address string passed to Outlook. Adding a recipient
 * runs only when the model is valid; it resolves every recipient on the mail item, then clears the
 * form and reapplies the required flags.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.XamlTools;
using WelleTec.Api.Client;
using static WelleTec.Api.Client.Server;
using Outlook2010Tools;



namespace OutlookAddInControls.Models
{
    public class FaxAddressingModel : ModelBase
    {
        //message type index
        private int messageTypeIndex;

        //message type properties
        private ObservableCollection<string> messageTypeProperties;

        //the recipient properties
        readonly Recipient Recipient;

        //text box properties
        private readonly StandardTextProperty toNameProperty;
        private readonly StandardTextProperty companyNameProperty;
        private readonly PhoneNumberProperty phoneNumberProperty;
        private readonly MultiAddressProperty addressProperty;

        //Outlook mail item
        protected Microsoft.Office.Interop.Outlook.MailItem OutlookItem;

        //server connection
        public WelleTecServerConnection RFServer;

        public FaxAddressingModel(object outlookItem, WelleTecServerConnection conn)
        {

            // The cast throws InvalidCastException if the item is not a MailItem, so the model can
            // only be built for mail items.
            this.OutlookItem = (Microsoft.Office.Interop.Outlook.MailItem)outlookItem;

            //Load Required Fields
            this.Recipient = new Recipient();
            // The connection must be non-null, because SetRequiredFields below and every later
            // reset read RequiredFields from it.
            RFServer = conn;
            try
            {
                var requiredFields = RFServer.RequiredFields[RequiredFieldNames.ToName];

            }
            catch (Exception e)
            {
                var requiredFields = RFServer.RequiredFields[RequiredFieldNames.ToName];
            }

            // initialize list box index
            messageTypeIndex = (int)MessageTypes.Faxnumber;

            /*--- Message Types ---*/
            MessageTypeOptions = new ObservableCollection<string>()
            {
                new LocalizedString(this.GetType(), "FaxNumberDropdown", "Fax Number"),
                new LocalizedString(this.GetType(), "EmailAddressDropdown", "E-mail Address"),
                new LocalizedString(this.GetType(), "SMSNumberDropdown", "SMS Number")
            };

            /*---Add Name Commands ---*/
            AddToNameCommand = new Command(parameter => { AddToNametoEMail(); }, parameter => CanSendEmail);
            AddCcNameCommand = new Command(parameter => { AddCCNametoEMail(); }, parameter => CanSendEmail);
            AddBccNameCommand = new Command(parameter => { AddBCCNametoEMail(); }, parameter => CanSendEmail);

            /*---Text boxes--- */
            toNameProperty = new StandardTextProperty(this, () => ToName, () => Recipient.ToName, (value) => Recipient.ToName = value, new LocalizedString(this.GetType(), "NameDescription", "ToName"));
            companyNameProperty = new StandardTextProperty(this, () => CompanyName, () => Recipient.ToCompany, (value) => Recipient.ToCompany = value, new LocalizedString(this.GetType(), "CompanyDescription", "ToCompany"));
            phoneNumberProperty = new PhoneNumberProperty(this, () => PhoneNumber, () => Recipient.ToPhoneNumber, (value) => Recipient.ToPhoneNumber = value, new LocalizedString(this.GetType(), "PhoneNumberDescription", "Phone Number"));
            // The address wrapper also receives the message type through the MessageTypeIndex
            // setter, so it always knows whether the value is a fax number, e-mail address or SMS
            // number.
            addressProperty = new MultiAddressProperty(this, () => FaxAddress, () => Recipient.ToAddress, (value) => Recipient.ToAddress = value, new LocalizedString(this.GetType(), "FaxAddressDescription", "Fax Address"));

            // The address field is always required; the other three fields become required only
            // when SetRequiredFields finds a matching server rule.
            addressProperty.IsRequired = true;
            //Set max lengths on all fields
            toNameProperty.MaximumLength = 59;
            companyNameProperty.MaximumLength = 59;
            // 31 is the fax-number limit, the same as the default message type; CurrentMaxLength
            // replaces it whenever that property is read.
            addressProperty.MaximumLength = 31;

            //set Required Fields
            SetRequiredFields();

            /*---Dependencies ---*/
            RegisterPropertyDependency(() => ToNameRequiredWeight, () => toNameProperty.IsRequired);
            RegisterPropertyDependency(() => CompanyNameRequiredWeight, () => companyNameProperty.IsRequired);
            RegisterPropertyDependency(() => PhoneNumberRequiredWeight, () => phoneNumberProperty.IsRequired);
            // Links CurrentMaxLength to the message type; reading that property also pushes the
            // new limit into the address wrapper.
            RegisterPropertyDependency(() => CurrentMaxLength, () => MessageTypeIndex);
        }

        /// <summary>
        /// Only ever sets required flags to true and never clears them, so ResetAddress clears all
        /// three before calling this again.
        /// </summary>
        public void SetRequiredFields()
        {
            this.addressProperty.IsEnabled = true;
            //configure required fields            
            try
            {
                var requiredFields = RFServer.RequiredFields[RequiredFieldNames.ToName];

            }
            catch (Exception e)
            {
                var requiredFields = RFServer.RequiredFields[RequiredFieldNames.ToName];
            }
            // The as cast yields null when the entry is not a RequiredFieldInfo, and in that case
            // the field's required flag is left unchanged.
            var toName = RFServer.RequiredFields[RequiredFieldNames.ToName] as RequiredFieldInfo;
            if (toName != null)
            {
                if (toName.RequiredFor(RequiredFieldFlags.SendFax))
                    this.toNameProperty.IsRequired = true;
            }
            var toCompany = RFServer.RequiredFields[RequiredFieldNames.ToCompany] as RequiredFieldInfo;
            if (toCompany != null)
            {
                if (toCompany.RequiredFor(RequiredFieldFlags.SendFax))
                    this.companyNameProperty.IsRequired = true;
            }
            // The server's ToVoice rule controls the phone number field.
            var toVoice = RFServer.RequiredFields[RequiredFieldNames.ToVoice] as RequiredFieldInfo;
            if (toVoice != null)
            {
                if (toVoice.RequiredFor(RequiredFieldFlags.SendFax))
                    this.phoneNumberProperty.IsRequired = true;
            }
        }

        public void LoadDefaultSettings()
        {
            int item = 0;
            // Only the exact string "1" selects 1; any other value gives 0.
            if (OutlookRegistryInfo.ReadRegistryKey("DefaultSettings") == "1")
            {
                item = 1;
            }
            else
            {
                item = 0;
            }
            
        }

        public void SaveDefaultSettings()
        {
        }

        public void ClearDefaultSettings()
        {
        }

        /// <summary>
        /// These four properties hold no data of their own: each wrapper reads and writes the
        /// matching Recipient member through the lambdas given in the constructor.
        /// </summary>
        public string ToName
        {
            get
            {
                return toNameProperty.Value;
            }

            set { toNameProperty.Value = value; }
        }

        public string CompanyName
        {
            get
            {
                return companyNameProperty.Value;
            }
            set { companyNameProperty.Value = value; }
        }

        public string PhoneNumber
        {
            get
            {
                return phoneNumberProperty.Value;
            }
            set { phoneNumberProperty.Value = value; }
        }

        public string FaxAddress
        {
            get
            {
                return addressProperty.Value;
            }
            set { addressProperty.Value = value; }
        }

        public int MessageTypeIndex
        {
            get
            {
                return messageTypeIndex;
            }
            // The wrapper is updated before the change is raised, so anything that reacts to the
            // notification sees the new type on both.
            set
            {
                this.messageTypeIndex = value;
                this.addressProperty.MessageTypeIndex = value;
                DoPropertyChanged("MessageTypeIndex");
            }
        }

        public string MessageTypeToolTip
        {
            get
            {
                return new LocalizedString(this.GetType(), "MessageTypeToolTip", "Select the type of message and enter the address or fax number in the box below.");
            }
        }


        public ObservableCollection<string> MessageTypeOptions
        {
            get { return this.messageTypeProperties; }
            set { this.messageTypeProperties = value; }
        }

        /// <summary>
        /// Emailaddress gives 59; Faxnumber, Smsnumber or any other index gives 31. For example,
        /// switching to e-mail and reading this property sets the address limit to 59.
        /// </summary>
        public int CurrentMaxLength
        {
            get
            {
                int length;
                switch (this.messageTypeIndex)
                {

                    case (int)MessageTypes.Faxnumber:
                        length = 31;
                        break;
                    case (int)MessageTypes.Emailaddress:
                        length = 59;
                        break;
                    default:
                        length = 31;
                        break;
                }
                this.addressProperty.MaximumLength = length;
                return length;
            }
        }

        /// <summary>
        /// Required fields are labelled in bold, optional ones in normal weight; the constructor
        /// ties each of these properties to its wrapper's IsRequired.
        /// </summary>
        public FontWeight ToNameRequiredWeight
        {
            get
            {
                if (this.toNameProperty.IsRequired) return FontWeights.Bold;
                return FontWeights.Normal;
            }
        }

        public FontWeight CompanyNameRequiredWeight
        {
            get
            {
                if (this.companyNameProperty.IsRequired) return FontWeights.Bold;
                return FontWeights.Normal;
            }
        }

        public FontWeight PhoneNumberRequiredWeight
        {
            get
            {
                if (this.phoneNumberProperty.IsRequired) return FontWeights.Bold;
                return FontWeights.Normal;
            }
        }




        public Command AddToNameCommand { get; private set; }

        public Command AddCcNameCommand { get; private set; }

        public Command AddBccNameCommand { get; private set; }

        /// <summary>
        /// Always true, so the To, Cc and Bcc commands can always execute.
        /// </summary>
        public bool CanSendEmail
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the form to a fax entry with empty fields. Clearing the required flags before
        /// SetRequiredFields means only the server's current rules are applied again, and that call
        /// also re-enables the address box.
        /// </summary>
        void ResetAddress()
        {
            MessageTypeIndex = (int)MessageTypes.Faxnumber;
            DoPropertyChanged("MessageTypeIndex");
             this.addressProperty.IsEnabled = false;
            this.toNameProperty.IsRequired = false;
            this.companyNameProperty.IsRequired = false;
            this.phoneNumberProperty.IsRequired = false;
            ToName = string.Empty;
            CompanyName = string.Empty;
            FaxAddress = string.Empty;
            PhoneNumber = string.Empty;
            SetRequiredFields();
        }

        /// <summary>
        /// Builds the address string from the current fields. For example, with name "Sales", fax
        /// "5551234", phone "5550000" and no company, the result is
        /// "[RFax:Sales@/FN=5551234/VN=5550000]". The SMS form leaves out phone and company, and an
        /// index outside the three types returns an empty string.
        /// </summary>
        string BuildRecipient()
        {
            string thePerson = "";
            switch ((MessageTypes)MessageTypeIndex)
            {
                case MessageTypes.Faxnumber:
                    // The phone part is added before the company part, and each is added only when
                    // its value is not empty.
                    thePerson = "[RFax:" + this.ToName + "@/FN=" + this.FaxAddress;
                    if (!String.IsNullOrEmpty(this.PhoneNumber))
                    {
                        thePerson = thePerson + "/VN=" + this.PhoneNumber;
                    }
                    if (!String.IsNullOrEmpty(this.CompanyName))
                    {
                        thePerson = thePerson + "/CO=" + this.CompanyName;
                    }
                    thePerson = thePerson + "]";
                    break;
                case MessageTypes.Emailaddress:
                    thePerson = "[RFax:" + this.ToName + "@/SMTP=" + this.FaxAddress;
                    if (!String.IsNullOrEmpty(this.PhoneNumber))
                    {
                        thePerson = thePerson + "/VN=" + this.PhoneNumber;
                    }
                    if (!String.IsNullOrEmpty(this.CompanyName))
                    {
                        thePerson = thePerson + "/CO=" + this.CompanyName;
                    }
                    thePerson = thePerson + "]";
                    break;
                case MessageTypes.Smsnumber:
                    thePerson = "[RFax:" + this.ToName + "@/SMS=" + this.FaxAddress + "]";
                    break;
            }
            return thePerson;
        }

        /// <summary>
        /// When the model is not valid, nothing is added and the form keeps its values so the user
        /// can correct them.
        /// </summary>
        void AddRecipientToEmail(AddressTypes addressType)
        {
            if (IsValid)
            {
                string theRecipient = BuildRecipient();
                // The recipient is added as a display string and given a type only after it has
                // been added.
                Microsoft.Office.Interop.Outlook.Recipient recipient = OutlookItem.Recipients.Add(theRecipient);
                switch (addressType)
                {
                    case AddressTypes.To:
                        recipient.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo;
                        break;
                    case AddressTypes.Cc:
                        recipient.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC;
                        break;
                    case AddressTypes.Bcc:
                        recipient.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC;
                        break;
                }
                // Every recipient on the item is resolved again, including ones that were already
                // present, not only the one just added.
                foreach (Microsoft.Office.Interop.Outlook.Recipient outlookRecipient in OutlookItem.Recipients)
                {
                    outlookRecipient.Resolve();
                }
                // The reset happens only after a recipient has been added, so the form is ready
                // for the next entry.
                ResetAddress();
            }
        }

        /// <summary>
        /// The three command targets differ only in the recipient type they pass on.
        /// </summary>
        void AddToNametoEMail()
        {
            AddRecipientToEmail(AddressTypes.To);
        }


        void AddCCNametoEMail()
        {
            AddRecipientToEmail(AddressTypes.Cc);
        }

        void AddBCCNametoEMail()
        {
            AddRecipientToEmail(AddressTypes.Bcc);
        }

        static readonly Log Log = new Log("FaxAddressingModel", "Diagnostics output for fax addressing model");
    }
}
