/*
 * Checks a phone number text property in two stages: the inherited text rules run first, and only
 * if they pass are non-empty values checked further. A value fails if its dialable form is shorter
 * than MinimumDigits; otherwise, while the property is enabled, it goes to the shared phone number
 * check.
 */
using System;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;
namespace Fax.XamlTools
{
    public class PhoneNumberProperty : TextProperty
    {
        public PhoneNumberProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            MaximumLength = 24;
        }
        /// <summary>
        /// Defaults to 0, so the minimum-digit check never fails unless a caller sets it.
        /// </summary>
        public int MinimumDigits { get; set; }
        protected override Exception Validate(string value)
        {
            var baseException = base.Validate(value);
            if (baseException == null)
            {
                // Length is measured on the dialable form, not the raw text. Null or empty values
                // skip both extra checks.
                if (!string.IsNullOrEmpty(value) && PhoneNumberValidator.CreateDialableFaxNumber(value).Length < MinimumDigits)
                    baseException = new Exception(string.Format((string)new LocalizedString(typeof(PhoneNumberProperty), "PhoneNumberMinimumDigits", "{0} must contain at least {1} digits."), Description, MinimumDigits));
                else if (!string.IsNullOrEmpty(value) && IsEnabled)
                    baseException = FieldHelper.ValidatePhoneNumber(value, Description);
            }
            return baseException;
        }
    }
}
