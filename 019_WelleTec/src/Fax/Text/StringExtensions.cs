using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// String Extensions
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Extension to String for readability and performance reasons.
		/// 
		/// This will return the substring of this instance up to the specified number of characters or the first instance of the delimiter,
		/// whichever is smaller. If the delimiter isn't found, as much of the string is returned as could be.
		/// 
		/// This method is much faster then the "regular" Substring method as we don't need to verify that count doesn't exceed the length of
		/// the string or that a delimiter was found. We simply return either the smallest count we can or the string up to the delimiter.
		/// </summary>
		/// <param name="instance">This instance.</param>
		/// <param name="delimiter">The delimiter value (or string) to search for in the instance.</param>
		/// <param name="count">The maximum count before stopping.</param>
		/// <returns>The substring - null if the instance doesn't contain the specified delimiter.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Delimiter cannot be empty -or- Count cannot be less than 0 or greater then the length of the string.</exception>
		public static string Substring(this string instance, string delimiter, int count)
		{
			// An empty delimiter would match at index 0 and always yield an empty string.
			if (delimiter == string.Empty)
				throw new ArgumentOutOfRangeException("delimiter", "Cannot be empty.");

			if (count < 0 || count > instance.Length)
				throw new ArgumentOutOfRangeException("count", "Cannot be less than 0 or greater then the length of the string.");

			// Only the first count characters are searched. For "ab,cd" with count 2 there is no
			// comma, so "ab" is returned.
			var index = instance.IndexOf(delimiter, 0, count, StringComparison.Ordinal);

			if (index < 0)
				return instance.Substring(0, count);

			return instance.Substring(0, index);
		}

		/// <summary>
		/// Extension to String for readability. This will return the substring of this instance up to
		/// the first instance of the specified delimiter encountered. This is a simpler call then Substring
		/// because it passes in this.Length as the 'count' parameter. If the delimiter is not found then the
		/// entire string is returned.
		/// </summary>
		/// <param name="instance">This instance.</param>
		/// <param name="delimiter">The delimiter value (or string) to search for in the instance.</param>
		/// <returns>
		/// The substring - null if this instance doesn't contain the specified delimiter.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">Delimiter cannot be empty -or- Count cannot be less than 0 or greater then the length of the string.</exception>
		public static string Substring(this string instance, string delimiter)
		{
			// Searches the whole string, so a missing delimiter returns the whole instance.
			return instance.Substring(delimiter, instance.Length);
		}

		/// <summary>
		/// Extension helper method for joining a list of strings into a single string array.
		/// </summary>
		/// <param name="separator">The string to use as a separator.</param>
		/// <param name="collection">The list of strings to concatenate.</param>
		public static string Join(string separator, IEnumerable collection)
		{
			var builder = new StringBuilder();
			foreach (var item in collection)
			{
				// A separator is added only once something has been appended. Items that render as
				// empty text at the start therefore get no separator.
				if (builder.Length > 0)
					builder.Append(separator);

				builder.Append(item);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Does not do any sort of sanity check, beware.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="times">The times.</param>
		public static string Multiply(this string instance, int times)
		{
			// A negative times throws here from the StringBuilder capacity. Zero yields an empty
			// string.
			var builder = new StringBuilder(instance.Length * times);
			while (times-- > 0)
				builder.Append(instance);
			return builder.ToString();
		}

		public static string Truncate(this string instance, int length)
		{
			return instance.Length > length ? instance.Substring(0, length) : instance;
		}

		public static string TrailingTruncate(this string instance, int length)
		{
			// Keeps the last length characters. "abcdef" with 3 gives "def".
			return instance.Length > length ? instance.Substring(instance.Length - length) : instance;
		}

		public static bool Contains(this string instance, string value, bool ignoreCase)
		{
			return instance.IndexOf(value, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) > -1;
		}

		public static T ConvertTo<T>(this string instance, T defaultValue = default(T))
		{
			return StringHelper.ConvertTo(instance, defaultValue);
		}

		/// <summary>
		/// The result is at most maxLength characters long, including the three dots.
		/// </summary>
		public static string Ellipsisify(this string instance, int maxLength, StringEllipsisificationLocation location)
		{
			if (maxLength < "...".Length)
				throw new ArgumentException(new LocalizedString(typeof(StringExtensions), "Ellipsis.MaxLength.TooSmall", "Maximum length must be greater than {0}.", "...".Length), "maxLength");

			if (instance.Length <= maxLength)
				return instance;

			switch (location)
			{
				case StringEllipsisificationLocation.None:
					return instance.Truncate(maxLength);

				case StringEllipsisificationLocation.Beginning:
					// Keeps the tail. "abcdefghij" with max 6 gives "...hij".
					return "..." + instance.Substring(instance.Length - (maxLength - "...".Length));

				case StringEllipsisificationLocation.Middle:
					var remainingLength = (maxLength - "...".Length);
					// Integer division drops any odd remainder. With max 8, each side is 2, so the
					// output has 7 characters.
					var sideLength = remainingLength / 2;
					return instance.Substring(0, sideLength) + "..." + instance.Substring(instance.Length - sideLength);

				case StringEllipsisificationLocation.End:
					return instance.Truncate((maxLength - "...".Length)) + "...";
			}

			throw new ArgumentOutOfRangeException("location");
		}

		public static string Combine(this string instance, char separator, string other)
		{
			if (string.IsNullOrEmpty(instance)) throw new ArgumentException("Cannot be null or empty.", "instance");
			if (string.IsNullOrEmpty(other)) throw new ArgumentException("Cannot be null or empty.", "other");

			// A separator is inserted only when neither side already has one. If both sides have
			// one, the result keeps both: "a/" + "/b" gives "a//b".
			if (instance[instance.Length - 1] != separator && other[0] != separator)
				return instance + separator + other;

			return instance + other;
		}
	}
}
