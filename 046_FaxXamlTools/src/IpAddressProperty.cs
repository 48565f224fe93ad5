using System;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
    /// <summary>
    /// Text property whose validation adds an IP address format check and an optional
    /// disallowed-range check to TextProperty's checks.
    /// </summary>
    public class IpAddressProperty : TextProperty
    {
        public IpAddressProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            this.DisallowedIpAddress = "0.0.0.0";
            this.DisallowedIpSubnetMask = "255.255.255.255";
            this.ValidateDisallowedAddressRange = false;
        }

        /// <summary>
        /// Checks run in order and stop at the first error: base text rules, then address format,
        /// then the disallowed range. The last two run only while IsEnabled is true.
        /// </summary>
        protected override Exception Validate(string value)
        {
            var rslt = base.Validate(value);
            if (rslt == null && IsEnabled)
            {
                rslt = FieldHelper.ValidateIpAddress(value, Description);
            }

            if (rslt == null && IsEnabled && this.ValidateDisallowedAddressRange)
            {
                rslt = ExtendedFieldHelper.ValidateIpAddressRange(value, this.DisallowedIpAddress, this.DisallowedIpSubnetMask, Description);
            }

            return rslt;
        }

        public bool ValidateDisallowedAddressRange { get; set; }

        public string DisallowedIpAddress { get; set; }

        public string DisallowedIpSubnetMask { get; set; }
    }
}
