using System;

namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// Base of the validation attributes put on properties. The validation system sets
	/// PropertyToValidate and calls EvaluateIsValid; ErrorMessage is what is reported when that
	/// returns false, and UniqueKey keeps the rules on one property distinct.
	/// </summary>
	public abstract class ValidatorAttribute : Attribute
	{
		protected string errMessage;
		private ExtendedPropertyInfo propertyToValidate;

		protected ValidatorAttribute(string errorMessage)
		{
			errMessage = errorMessage;
		}

		public string ErrorMessage
		{
			get { return errMessage; }
		}

		public virtual string UniqueKey
		{
			get { return errMessage; }
		}

		public ExtendedPropertyInfo PropertyToValidate
		{
			get { return propertyToValidate; }
			set { propertyToValidate = value; }
		}

		public string PropertyName
		{
			get { return propertyToValidate != null ? propertyToValidate.Name : null; }
		}

		protected internal abstract bool EvaluateIsValid();
	}
}
