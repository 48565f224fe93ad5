/*
 * Carries the result of a custom validation check: a handler sets IsValid and ErrorMessage, and
 * the parameterless constructor leaves them false and null.
 */
using System;

namespace WelleTec.Tools.Validation
{
	public class CustomValidatorEventArgs : System.EventArgs
	{
		private string errorMessage;
		private bool isValid;

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
			set
			{
				errorMessage = value;
			}
		}

		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				isValid = value;
			}
		}

		public CustomValidatorEventArgs()
		{
		}

		public CustomValidatorEventArgs(string errMessage, bool valid)
		{
			errorMessage = errMessage;
			isValid = valid;
		}
	}
}
