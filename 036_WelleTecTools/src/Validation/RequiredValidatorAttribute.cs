/*
 * Property attribute that checks a required value: the property's value is converted to its own
 * type and handed, with an initial value, to Validation.IsRequiredValid. The initial value is kept
 * as a string and converted only at validation time, so a malformed initial value raises its
 * conversion error then rather than when the attribute is applied.
 */
using System;

namespace WelleTec.Tools.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Null when no initial value is given; the numeric branches then use 0, DateTime uses
        /// default(DateTime) and Guid the empty Guid, while strings take a separate check.
        /// </summary>
        private string initValue;
        public string InitialValue
        {
            get
            {
                return initValue;
            }
        }
        public RequiredValidatorAttribute(string initialValue, string errorMessage) :
            base(errorMessage)
        {
            initValue = initialValue;
        }
        /// <summary>
        /// Leaves the initial value null, so the type's default is the value treated as unset.
        /// </summary>
        public RequiredValidatorAttribute(string errorMessage) : this(null, errorMessage)
        {
        }
        /// <summary>
        /// Determines whether the value of the validated property differs from the
        /// <see cref="InitialValue" />, or, for strings without an initial value, is not empty.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// The type of the validated property is not supported.
        /// </exception>
        protected internal override bool EvaluateIsValid()
        {
            // Each supported type is matched exactly against the property's type, so a nullable
            // int or a long falls through to the ArgumentException at the end. Example: an int
            // property with initial value "-1" and current value 5 passes 5 and -1 to
            // IsRequiredValid.
            if(PropertyToValidate.Type == typeof(int))
            {
                int value = Convert.ToInt32(PropertyToValidate.Value);
                int initval = initValue == null ? 0: Convert.ToInt32(initValue);
                return Validation.IsRequiredValid<int>(
                    (int)value,
                    (int)initval);
            }
            if(PropertyToValidate.Type == typeof(byte))
            {
                byte value = Convert.ToByte(PropertyToValidate.Value);
                byte initval = initValue == null ? (byte) 0: Convert.ToByte(initValue);
                return Validation.IsRequiredValid<byte>(
                    (byte)value,
                    (byte)initval);
            }
            if(PropertyToValidate.Type == typeof(short))
            {
                short value = Convert.ToInt16(PropertyToValidate.Value);
                short initval = initValue == null ? (short) 0: Convert.ToInt16(initValue);
                return Validation.IsRequiredValid<short>(
                    (short)value,
                    (short)initval);
            }
            else if(PropertyToValidate.Type == typeof(DateTime))
            {
                DateTime value = Convert.ToDateTime(PropertyToValidate.Value);
                // new DateTime() is DateTime.MinValue, used as the unset value when no initial
                // value is given.
                DateTime initval = initValue == null ? new DateTime() : Convert.ToDateTime(initValue);
                return Validation.IsRequiredValid<DateTime> (
                    (DateTime)value,
                    (DateTime)initval);
            }
            else if(PropertyToValidate.Type == typeof(decimal))
            {
                decimal value = Convert.ToDecimal(PropertyToValidate.Value);
                decimal initval = initValue == null ? 0: Convert.ToDecimal(initValue);
                return Validation.IsRequiredValid<decimal> (
                    (decimal)value,
                    (decimal)initval);
            }
            else if(PropertyToValidate.Type == typeof(float))
            {
                float value = Convert.ToSingle(PropertyToValidate.Value);
                float initval = initValue == null ? 0: Convert.ToSingle(initValue);
                return Validation.IsRequiredValid<float> (
                    (float)value,
                    (float)initval);
            }
            else if(PropertyToValidate.Type == typeof(double))
            {
                double value = Convert.ToDouble(PropertyToValidate.Value);
                double initval = initValue == null ? 0: Convert.ToDouble(initValue);
                return Validation.IsRequiredValid<double> (
                    (double)value,
                    (double)initval);
            }
            else if(PropertyToValidate.Type == typeof(Guid))
            {
                // The value is parsed from its string form; Guid's constructor throws a
                // FormatException if that text is not a GUID.
                Guid value = new Guid(PropertyToValidate.Value.ToString());
                Guid initval = initValue == null ? new Guid() : new Guid(initValue);
                return Validation.IsRequiredValid<Guid>(
                    (Guid)value,
                    (Guid)initval);
            }
            else if(PropertyToValidate.Type == typeof(string))
            {
                // A null value stays null rather than becoming an empty string, and with no
                // initial value the single-argument IsRequiredValid overload is used instead of
                // comparing against an initial value.
                string value = PropertyToValidate.Value == null ? null : PropertyToValidate.Value.ToString();
                if(initValue == null)
                {
                    return Validation.IsRequiredValid(value);
                }
                else
                {
                    return Validation.IsRequiredValid(value, initValue);
                }
            }
            else
            {
                throw new ArgumentException("Invalid data type to use for Required validator.");
            }
        }
    }
}
