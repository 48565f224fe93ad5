/*
 * Holds data for validation. ExtendedPropertyInfo pairs a reflected property with the object it is
 * read from, and CustomValidatorEventArgs carries a validity flag and an error message that a
 * handler can set.
 */
using System;
using System.Reflection;

namespace WelleTec.Tools.Validation
{
	#region ExtendedPropertyInfo
	public class ExtendedPropertyInfo
	{
		private PropertyInfo propInfo;
		private Object target;

		public ExtendedPropertyInfo(PropertyInfo propertyInfo, Object targetInstance)
		{
			this.propInfo = propertyInfo;
			this.target = targetInstance;
		}

		public string Name
		{
			get { return this.propInfo.Name; }
		}
		public object Value
		{
			// Read through reflection on every access, so it shows the target's current value; a
			// getter that throws surfaces as a TargetInvocationException.
			get { return propInfo.GetValue(target, null); }
		}
		public Type Type
		{
			get { return propInfo.PropertyType; }
		}
		public object Target
		{
			get { return target; }
		}
	}
	#endregion

	#region CustomValidatorEventArgs
	public class CustomValidatorEventArgs : EventArgs
	{
		private string errorMessage;
		private bool isValid;

		public string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; }
		}

		public bool IsValid
		{
			get { return isValid; }
			set { isValid = value; }
		}

		/// <summary>
		/// Leaves IsValid false and ErrorMessage null until they are set.
		/// </summary>
		public CustomValidatorEventArgs()
			: base()
		{
		}
		public CustomValidatorEventArgs(string errMessage, bool valid)
			: this()
		{
			this.errorMessage = errMessage;
			this.isValid = valid;
		}
	}
	#endregion
}
