using System.Collections.Generic;

namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// Encapsulates validation methods for an object
	/// </summary>
	public interface IValid
	{
		///<summary>
		/// Indicates if the object is valid
		/// </summary>
		bool IsValid { get; }

		///<summary>
		/// Retrieves validation messages for current instance
		/// </summary>
		IEnumerable<string> ValidationMessages { get; }
	}
}
