using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
    /// <summary>
    /// Provides editable string-based property support for <see cref="DateTime"/> values.
    ///     
    /// Editing model property values directly is not supported as they are immutable.
    /// Editing properties are backed by the model via get/set callbacks that must be synchronized.
    /// </summary>
    public class TimeTextProperty : ModelProperty<string>
    {
        public TimeTextProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(
                model,
                GetName(modelProperty),
                backingPropertyGet,
                backingPropertySet,
                description)
        {
            IsRequired = false;
            // "t" is the standard short-time pattern of the current culture.
            TimeFormat = "t";
        }

        public TimeTextProperty(ModelBase model, Expression<Func<string>> modelProperty, LocalizedString description)
            : base(
                model,
                GetName(modelProperty),
                description)
        {
            IsRequired = false;
            TimeFormat = "t";
        }

        public string TimeFormat { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "The format is validated at design-time.")]
        public DateTime? Time
        {
            get
            {
                DateTime time;
                if (IsValid && DateTime.TryParse(Value, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out time))
                {
                    // A valid field may still hold a value that does not parse under the current
                    // culture, such as an empty optional entry or a disabled field; null is
                    // returned for those.
                    return time;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Called to filter or modify input values before validation.
        /// </summary>
        /// <param name="value">The value to process.</param>
        /// <returns>A processed value.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Should not happen.")]
        protected override string Process(string value)
        {
            var processed = value;
            DateTime time;

            // TryParse uses the current culture, so input it cannot read passes through unchanged
            // and is left for Validate to reject.
            if (DateTime.TryParse(value, out time))
            {
                // Rewriting to the short-time pattern lets "14:5" or "2:05 pm" reach validation
                // and storage in one form; under en-US both become "2:05 PM".
                processed = time.ToString(TimeFormat, DateTimeFormatInfo.CurrentInfo);
            }

            return processed;
        }

        /// <summary>
        /// Called to validate the given value.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <returns><see langword="null"/> if validation passes; otherwise an <see cref="Exception"/> describing the failure.</returns>
        protected override Exception Validate(string value)
        {
            Exception exception = null;
            
            // A disabled field never reports an error, whatever its value.
            if (IsEnabled)
            {
                if (IsRequired)
                {
                    exception = FieldHelper.ValidateRequired(value, Description);
                }

                // Only the first failure is reported; required, format and base checks run in that
                // order and stop at the first error.
                if (exception == null)
                {
                    // The value is checked against TimeFormat itself, so any format assigned after
                    // construction must also be what Process emits, or every processed entry fails
                    // here.
                    exception = FieldHelper.ValidateDateTimeString(value, TimeFormat, Description);
                }

                if (exception == null)
                {
                    exception = base.Validate(value);
                }
            }

            return exception;
        }
    }
}
