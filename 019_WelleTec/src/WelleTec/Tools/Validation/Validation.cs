using System;

namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// Value checks used by the validation attributes.
	/// </summary>
	public static class Validation
	{
		/// <summary>A value is present when it differs from its initial value.</summary>
		public static bool IsRequiredValid<T>(T value, T initialValue)
		{
			return !Equals(value, initialValue);
		}

		public static bool IsRequiredValid(string value)
		{
			return !string.IsNullOrEmpty(value) && value.Trim().Length > 0;
		}

		/// <summary>A null string has length 0.</summary>
		public static bool IsLengthValid(string value, int minimum, int maximum)
		{
			int length = value == null ? 0 : value.Length;
			return length >= minimum && length <= maximum;
		}

		public static bool IsRangeValid<T>(T value, T minimum, T maximum) where T : IComparable<T>
		{
			return value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0;
		}

		/// <summary>A missing value is out of range.</summary>
		public static bool IsRangeValid<T>(T? value, T minimum, T maximum) where T : struct, IComparable<T>
		{
			return value.HasValue && IsRangeValid(value.Value, minimum, maximum);
		}
	}
}
