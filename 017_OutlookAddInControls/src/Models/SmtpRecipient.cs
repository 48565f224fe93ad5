using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.XamlTools;
using WelleTec.Api.Client;
using static WelleTec.Api.Client.Server;

namespace OutlookAddInControls.Models
{
    /// <summary>
    /// Simple record of a recipient's name, company and fax number. Unlike Recipient, it has no
    /// phone number field, and the address field is named ToFaxNumber.
    /// </summary>
    public class SmtpRecipient
    {
        /// <summary>
        /// Gets or sets the recipient's name.
        /// </summary>
        public string ToName { get; set; }

        /// <summary>
        /// Gets or sets the recipient's company name.
        /// </summary>
        public string ToCompany { get; set; }

        /// <summary>
        /// Gets or sets the recipient's fax number or email.
        /// </summary>
        public string ToFaxNumber { get; set; }

    }
}
