using System.Data;
using System.Linq.Expressions;
using System.Windows;
using Fax.Localization;
using Fax.XamlTools;
using Outlook2010Tools;
using WelleTec.Api.Client;


namespace OutlookAddInControls.Models
{
    /// <summary>
    /// Dialog model that searches billing codes on the fax server. The search fields are kept in
    /// LocalCodes.
    /// </summary>
    public class BillingCodeLookupModel : ModelBase
    {
        readonly WelleTecServerConnection RfServer;
        readonly StandardTextProperty BillingCode1Property;
        readonly StandardTextProperty BillingCode2Property;
        readonly StandardTextProperty BillingCodeDescriptionProperty;
        private object selectedBillingCode;
        private BillingCodes Billcodes;
        private BillingCode LocalCodes;

        /// <summary>
        /// Gets the search billing codes command.
        /// </summary>
        /// <value>The search billing codes command.</value>
        public Command SearchBillingCodesCommand { get; private set; }
        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>The ok command.</value>
        public Command OkCommand { get; private set; }
        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public Command CancelCommand { get; private set; }
        /// <summary>
        /// Format string with one {0} slot, which is filled with the server's configured label for
        /// each field.
        /// </summary>
        private string billingToolTip;
        
        // Maximum Billing Codes to Retrieve
        private int MaximumBillingCodesToRetrieve = 60;

        /// <summary>
        /// The connection must be set. The labels, tooltips and search all read RfServer.Server.
        /// </summary>
        public BillingCodeLookupModel(WelleTecServerConnection rfServer)
        {
            RfServer = rfServer;

            LocalCodes = new BillingCode();

            // Each field reads and writes LocalCodes through its property wrapper. The localized
            // text is the field's display name.
            BillingCode1Property = new StandardTextProperty(this, () => BillingCode1, () => LocalCodes.BillingCode1, value => LocalCodes.BillingCode1 = value, new LocalizedString(GetType(), "BC1Description", "BillingCode1"));
            BillingCode2Property = new StandardTextProperty(this, () => BillingCode2, () => LocalCodes.BillingCode2, value => LocalCodes.BillingCode2 = value, new LocalizedString(GetType(), "BC2Description", "BillingCode2"));
            BillingCodeDescriptionProperty = new StandardTextProperty(this, () => BillingCodeDescription, () => LocalCodes.BillingCodeDescription, value => LocalCodes.BillingCodeDescription = value, new LocalizedString(GetType(), "BCDescription", "BillingCodeDescription"));

            // Starts every search field empty rather than null before the first search is sent.
            BillingCode1 = "";
            BillingCode2 = "";
            BillingCodeDescription = "";
            billingToolTip = new LocalizedString(GetType(), "BCTipDescription2", "Enter the '{0}' to search for, and then click Search.");

            // Search Billing Codes Command

            SearchBillingCodesCommand = new Command(parameter => SearchForBillingCodes(), parameter => GetBillingCodes);
            
            // OK Command
            OkCommand = new Command(parameter => OkButton(), parameter => GetBillingCodes);
            // The commands are registered so their enabled state is re-evaluated. GetBillingCodes
            // is always true, so they are never disabled.
            RegisterCommandDependency(OkCommand);

            // Cancel Command
            CancelCommand = new Command(parameter => CancelButton(), parameter => GetBillingCodes);
            RegisterCommandDependency(CancelCommand);

            Title = new LocalizedString(GetType(), "BillCodeTitle", "Billing Code Lookup");

        }

        /// <summary>
        /// Gets the Configured labels for the Billing Code labels
        /// </summary>
        /// <value>The Billing Code Lables.</value>
        public string BillingCodesLabel1
        {
            get
            {
                // Label text comes from the server configuration, so it can differ between
                // servers.
                return RfServer.Server.BillingDescription1;   
            }
        }

        public string BillingCodesLabel2
        {
            get
            {
                return RfServer.Server.BillingDescription2;
            }
        }

        /// <summary>
        /// Gets the billing codes tool tip.
        /// </summary>
        /// <value>The billing codes tool tip.</value>
        public string BillingCodesToolTip1
        {
            get
            {
                // For example, a label "Client" gives "Enter the 'Client' to search for, and then
                // click Search."
                return string.Format(billingToolTip, RfServer.Server.BillingDescription1);
            }
        }

        public string BillingCodesToolTip2
        {
            get
            {
                return string.Format(billingToolTip, RfServer.Server.BillingDescription2);
            }
        }

        /// <summary>
        /// Gets or sets the billing code.
        /// </summary>
        /// <value>The billing code.</value>
        public string BillingCode1
        {
            get
            {
                return BillingCode1Property.Value;
            }
            set
            {
                BillingCode1Property.Value = value;
            }
        }

        public string BillingCode2
        {
            get
            {
                return BillingCode2Property.Value;
            }
            set
            {
                BillingCode2Property.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the billing code description.
        /// </summary>
        /// <value>The billing code description.</value>
        public string BillingCodeDescription
        {
            get
            {
                return BillingCodeDescriptionProperty.Value;
            }
            set
            {
                BillingCodeDescriptionProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the billing codes.
        /// </summary>
        /// <value>The billing codes.</value>
        public DataTable BillingCodes
        {
            get
            {
                // Billcodes is only assigned by SearchForBillingCodes.
                return Billcodes.Table;
            }
        }

        /// <summary>
        /// Gets or sets the selected billing code.
        /// </summary>
        /// <value>The selected billing code.</value>
        public object SelectedBillingCode
        {
            get { return selectedBillingCode; }
            set
            {
                // No change notification is raised, so the view is not told when this is set from
                // code.
                selectedBillingCode = value;
            }
        }

        /// <summary>
        /// Searches for billing codes.
        /// </summary>
        void SearchForBillingCodes()
        {
            //Force a Refresh
            DoPropertyChanged(() => BillingCode1);
            // Raised before the query so that bound views see the current values of the search
            // fields.
            DoPropertyChanged(() => BillingCode2);
            DoPropertyChanged(() => BillingCodeDescription);

            // The total match count returned by the server is not used.
            int iRecordCount = 0;
            // Results are sorted by BillInfo1 ascending from offset 0. At most MaximumBillingCodes
            // rows are returned (60 unless it is changed).
            Billcodes = RfServer.Server.LoadBillingCodes(BillingCode1, BillingCode2, BillingCodeDescription, "BillInfo1 ASC", 0, MaximumBillingCodes, out iRecordCount);
            // Rebinds the grid to the table from the new result.
            DoPropertyChanged(() => BillingCodes);
        }

        /// <summary>
        /// Gets or sets the maximum billing codes to display.
        /// </summary>
        /// <value>The maximum billing codes.</value>
        public int MaximumBillingCodes
        {
            get
            {
                return MaximumBillingCodesToRetrieve;
            }
            set
            {
                MaximumBillingCodesToRetrieve = value;
                DoPropertyChanged(() => MaximumBillingCodes);
            }
        }

        /// <summary>
        /// Handle ok button
        /// </summary>
        private void OkButton()
        {
            Accept();
        }

        /// <summary>
        /// Handle cancel button
        /// </summary>
        private void CancelButton()
        {
            // Passes true to the base Cancel.
            Cancel(true);
        }

        /// <summary>
        /// Gets a value indicating whether to get billing codes.
        /// </summary>
        /// <value><c>true</c> if get billing code; otherwise, <c>false</c>.</value>
        public bool GetBillingCodes { get { return true; } }

    }
}
