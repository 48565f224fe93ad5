using System;
namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// This class defines the custom event args used for custom validation log.
	/// </summary>
	public class CustomValidatorEventArgs : EventArgs
	{
		/// <summary>
		/// Null when built with the parameterless constructor, and IsValid then defaults to false.
		/// </summary>
		private string errorMessage;
		private bool isValid;
		
		/// <summary>
		/// Gets or sets the Error message for current object.
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets a Boolean value which indicates whether the current object's value is valid.
		/// </summary>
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
			
		 /// <summary/>
        public CustomValidatorEventArgs()
        {
        }
		 /// <summary>
		 /// Initializes a new instance of <see cref="CustomValidatorEventArgs"/> class.
		 /// </summary>
		 /// <param name="errMessage">The Error message.</param>
		 /// <param name="valid">A  Boolean value which indicates whether the current object's value is valid.</param>
        public CustomValidatorEventArgs(string errMessage, bool valid) 
        {
			// Stored as given; null or empty messages are not replaced.
			errorMessage = errMessage;
			isValid = valid;
        }     
	}
}
