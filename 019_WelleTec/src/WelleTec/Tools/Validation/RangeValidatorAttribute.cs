using System;

namespace WelleTec.Tools.Validation
{
    /// <summary>
    /// RangeValidatorAttribute is used to type declare a validation rule to
    /// verify that the value of a property falls within a certain range.  Note that
    /// types of the PropertyToValidate, minimum, and maximum must all be 
    /// compatible/comparable with each other. 
    /// </summary>
    /// <example>This example demonstrates how to enforce this validation rule.
    /// <code>
    /// public class Book
    /// {
    ///     [RangeValidator(-1m, 50.5m, "You can be fined up to $50.50 for keeping this book.")]
    ///     public decimal Fine { get { /* ... */ } set { /* ... */ } }
    ///
    ///     [RangeValidator(typeof(DateTime), "1/1/1978", "12/31/9999", "You must return the book between 1978 and the end of time.")]
    ///     public DateTime ReturnDate { get { /* ... */ } set { /* ... */ } }
    /// 
    ///     [RangeValidator(1, 24000, "A book must have between 1 and 24000 pages.")]
    ///     public int PageCount { get { /* ... */ } set { /* ... */ } }
    ///
    ///     [RangeValidator("A", "M", "Write in chunks if you want to write a long book.")]
    ///     public string FirstName { get { /* ... */ } set { /* ... */ } }
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RangeValidatorAttribute : ValidatorAttribute
    {
        private object min;
        private object max;

        public object Minimum
        {
            get { return min; }
        }

        public object Maximum
        {
            get { return max; }
        }

        public RangeValidatorAttribute(object minimum, object maximum, string errorMessage)
            : base(errorMessage)
        {
            min = minimum;
            max = maximum;
        }

        /// <summary>
        /// Only null and the exact types tested below are handled; any other property type, such as
        /// long or float, throws ArgumentException rather than failing validation.
        /// </summary>
        protected internal override bool EvaluateIsValid()
        {
            // A null value passes, so an unset optional property never fails the range rule;
            // leaving out either bound turns the rule off.
            if (PropertyToValidate.Value == null || min == null || max == null)
            {
                return true;
            }

            // Both bounds are turned into strings here, so a string property can be given bounds
            // of any type.
            if (PropertyToValidate.Type == typeof(string))
            {
                string actualMin = min.ToString();
                string actualMax = max.ToString();
                string actualValue = PropertyToValidate.Value.ToString();
                return Validation.IsRangeValid(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(int))
            {
                // Bounds go through Convert, so an attribute may give them as another numeric type
                // or as a string. String bounds are parsed with the current culture, which is why
                // a date bound like "1/1/1978" depends on the machine's date order.
                int actualMin = Convert.ToInt32(min);
                int actualMax = Convert.ToInt32(max);
                int actualValue = Convert.ToInt32(PropertyToValidate.Value);
                return Validation.IsRangeValid<int>(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(decimal))
            {
                decimal actualMin = Convert.ToDecimal(min);
                decimal actualMax = Convert.ToDecimal(max);
                decimal actualValue = Convert.ToDecimal(PropertyToValidate.Value);
                return Validation.IsRangeValid<decimal>(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(DateTime))
            {
                DateTime actualMin = Convert.ToDateTime(min);
                DateTime actualMax = Convert.ToDateTime(max);
                DateTime actualValue = Convert.ToDateTime(PropertyToValidate.Value);
                return Validation.IsRangeValid<DateTime>(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(double))
            {
                double actualMin = Convert.ToDouble(min);
                double actualMax = Convert.ToDouble(max);
                double actualValue = Convert.ToDouble(PropertyToValidate.Value);
                return Validation.IsRangeValid<double>(actualValue, actualMin, actualMax);
            }

            // The value is cast rather than converted. It is non-null here because of the first
            // check, and a boxed int? is a plain boxed int, so the cast unboxes it directly.
            if (PropertyToValidate.Type == typeof(int?))
            {
                int actualMin = Convert.ToInt32(min);
                int actualMax = Convert.ToInt32(max);
                int? actualValue = (int?) PropertyToValidate.Value;
                return Validation.IsRangeValid<int>(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(DateTime?))
            {
                DateTime actualMin = Convert.ToDateTime(min);
                DateTime actualMax = Convert.ToDateTime(max);
                DateTime? actualValue = (DateTime?) PropertyToValidate.Value;
                return Validation.IsRangeValid<DateTime>(actualValue, actualMin, actualMax);
            }
            
            if (PropertyToValidate.Type == typeof(decimal?))
            {
                decimal actualMin = Convert.ToDecimal(min);
                decimal actualMax = Convert.ToDecimal(max);
                decimal? actualValue = (decimal?) PropertyToValidate.Value;
                return Validation.IsRangeValid<decimal>(actualValue, actualMin, actualMax);
            }

            if (PropertyToValidate.Type == typeof(double?))
            {
                double actualMin = Convert.ToDouble(min);
                double actualMax = Convert.ToDouble(max);
                double? actualValue = (double?) PropertyToValidate.Value;
                return Validation.IsRangeValid<double>(actualValue, actualMin, actualMax);
            }
            
            // Types are matched exactly, so a property type that is not tested above ends up here.
            throw new ArgumentException(PropertyToValidate.Type.ToString() + " is not a valid data type to be used with a Range Validator.");            
        }
    }

}
