using System;

namespace WelleTec.Tools.Validation
{
    /// <summary>
    /// Attribute to validate a data field by invoking an application-defined,
    /// custom validation method.
    /// The custom validation method must conform to the following signature:
    /// public void MyCustomValidationMethod(object sender, CustomValidatorEventArgs e)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CustomValidatorAttribute : ValidatorAttribute
    {
        private string methodToRun;
        public string ValidationMethod { get { return methodToRun; } }
        /// <summary>
        /// Used by the data validation system to keep the list
        /// of rules on the data field unique.  For this validator
        /// we use the name of the validation method because there
        /// may be different validation methods with the same error message.
        /// </summary>
        public override string UniqueKey { get { return methodToRun; } }
        /// <summary>
        /// The method name is resolved only when the rule is evaluated, not here.
        /// </summary>
        public CustomValidatorAttribute(string errorMessage, string validationMethod)
            : base(errorMessage)
        {
            methodToRun = validationMethod;
        }
        /// <summary>
        /// The named method must be an instance method on PropertyToValidate.Target with the
        /// EventHandler&lt;CustomValidatorEventArgs&gt; signature. Otherwise CreateDelegate throws
        /// instead of reporting invalid.
        /// </summary>
        protected internal override bool EvaluateIsValid()
        {
            EventHandler<CustomValidatorEventArgs> cvelMethod =
                Delegate.CreateDelegate(typeof(EventHandler<CustomValidatorEventArgs>),
                PropertyToValidate.Target, ValidationMethod) as EventHandler<CustomValidatorEventArgs>;

            CustomValidatorEventArgs e = new CustomValidatorEventArgs();
            cvelMethod(this, e);
            // The handler's message replaces the one given to the constructor, even when the value
            // is valid.
            this.errMessage = e.ErrorMessage;
            return e.IsValid;
        }
    }
}
