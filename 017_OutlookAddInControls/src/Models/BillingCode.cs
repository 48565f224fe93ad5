namespace OutlookAddInControls.Models
{
    /// <summary>
    /// Plain holder for the two code values and their description. It is used as the backing store
    /// for the lookup fields.
    /// </summary>
    public class BillingCode
    {
        /// <summary>
        /// Gets or sets the Billing Code for the first billing code
        /// </summary>
        /// <value>The Billing Code.</value>
        public string BillingCode1 { get; set; }
        /// <summary>
        /// Gets or sets the Billing Code for the second Billing Code
        /// </summary>
        /// <value>The Billing Code.</value>
        public string BillingCode2 { get; set; }
        /// <summary>
        /// Gets or sets the Billing Code Description.
        /// </summary>
        /// <value>The Billing Code Description.</value>
        public string BillingCodeDescription { get; set; }
    }
}
