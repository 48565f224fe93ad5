/*
 * Property validator that passes a string property's value and the stored bounds to
 * Validation.IsLengthValid.
 */
using System;

namespace WelleTec.Tools.Validation
{
    [AttributeUsage(AttributeTargets.Property )]
    public sealed class LengthValidatorAttribute :  ValidatorAttribute
    {
        private readonly int min;
        private readonly int max;

        public LengthValidatorAttribute(
            int minimum, int maximum, string errorMessage) : base(errorMessage)
        {
            min = minimum;
            max = maximum;
        }

        /// <summary>
        /// Sets the minimum to 0, so only the maximum limits the length.
        /// </summary>
        public LengthValidatorAttribute(
            int maximum, string errormessage) : this(0, maximum, errormessage)
        {
        }


        public int Minimum
        {
            get { return min; }
        }

        public int Maximum
        {
            get { return max; }
        }

        protected internal override bool EvaluateIsValid()
        {
            // Any non-string property type throws instead of returning false.
            if (PropertyToValidate.Type != typeof(string))
                throw new ArgumentException(
                    "Property must be a string to use Length Validator", PropertyName);

            // A null value is passed on as null; IsLengthValid decides how to treat it.
            string val = PropertyToValidate.Value as string;

            return Validation.IsLengthValid(val, min, max);
        }
    }
}
