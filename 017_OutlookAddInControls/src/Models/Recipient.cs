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
    /// Plain record that backs the addressing text boxes; each property wrapper reads and writes
    /// one of these fields, so the panel's values live here between edits.
    /// </summary>
    public class Recipient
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
        public string ToAddress { get; set; }

        /// <summary>
        /// Gets or sets the recipient's phone number.
        /// </summary>
        public string ToPhoneNumber { get; set; }
    }
}
