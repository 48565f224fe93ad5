using System;
using System.Globalization;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
    /// <summary>
    /// Exposes an int backing value as editable text. Input is whitespace-trimmed, validated by the
    /// base class and then by range, parsed with Int32.Parse, and written back using
    /// invariant-culture formatting.
    /// </summary>
    public class IntTextProperty : ModelProperty<string, int>
    {
        public IntTextProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<int> backingPropertyGet, Action<int> backingPropertySet, LocalizedString description)
            : base(model, GetName(modelProperty), backingPropertyGet, backingPropertySet, description)
        {
            this.Minimum = Int32.MinValue;
            this.Maximum = Int32.MaxValue;
        }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        /// <summary>
        /// FieldHelper.TrimWhitespace handles the whitespace, so for example " 42 " is expected to
        /// reach validation and parsing as "42".
        /// </summary>
        protected override string Process(string value)
        {
            return FieldHelper.TrimWhitespace(value);
        }

        /// <summary>
        /// The base check runs first and its error wins. Null or empty text skips the range check
        /// entirely, so whether empty text is accepted depends only on the base class.
        /// </summary>
        protected override Exception Validate(string value)
        {
            var rslt = base.Validate(value);
            if (rslt == null)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    rslt = FieldHelper.ValidateInteger(value, this.Minimum, this.Maximum, Description);
                }
            }
            return rslt;
        }

        protected override int ConvertToBackingType(string value)
        {
            // Int32.Parse uses the current culture, while ConvertFromBackingType formats with the
            // invariant culture.
            return Int32.Parse(value);
        }

        protected override string ConvertFromBackingType(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
