namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// compare operators for comparing
	/// </summary>
	public enum ValidationCompareOperator
	{
		/// <summary>
		/// Checks for Equality
		/// </summary>
		Equal,

		/// <summary>
		/// Checks for Inequality
		/// </summary>
		NotEqual,

		/// <summary>
		/// Checks for greater
		/// </summary>
		GreaterThan,

		/// <summary>
		/// Checks for greater than equal
		/// </summary>
		GreaterThanEqual,

		/// <summary>
		/// Checks for less
		/// </summary>
		LessThan,

		/// <summary>
		/// Checks for less than equal
		/// </summary>
		LessThanEqual 
	}
}
