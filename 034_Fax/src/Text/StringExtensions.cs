using System;
using System.Collections;
using System.Text;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Provides a collection of methods that extend the standard <c>String</c> class.
	/// </summary>
	public static class StringExtensions
	{
		private const string SegmentSeparator = "...";

		/// <summary>
		///     Gets the portion of a string up to but excluding a specified delimiter.
		/// </summary>
		/// <param name="instance">The instance of the string.</param>
		/// <param name="delimiter">The delimiter of the substring.</param>
		/// <param name="count">The length of the source string to search for the substring.</param>
		/// <returns>The substring.</returns>
		public static string Substring(this string instance, string delimiter, int count)
		{
			// A null delimiter is not caught here and fails in IndexOf.
			if (delimiter == string.Empty)
				throw new ArgumentOutOfRangeException("delimiter", "Cannot be empty.");

			if (count < 0 || count > instance.Length)
				throw new ArgumentOutOfRangeException("count", "Cannot be less than 0 or greater then the length of the string.");

			// Only the first count characters are searched, and the result never goes past count.
			var index = instance.IndexOf(delimiter, 0, count, StringComparison.Ordinal);

			return (index < 0) ? instance.Substring(0, count) : instance.Substring(0, index);
		}



		/// <summary>
		///     Gets the portion of a string up to but excluding a specified delimiter.
		/// </summary>
		/// <param name="instance">The instance of the string.</param>
		/// <param name="delimiter">The delimiter of the substring.</param>
		/// <returns>The substring.</returns>
		public static string Substring(this string instance, string delimiter)
		{
			return Substring(instance, delimiter, instance.Length);
		}



		/// <summary>
		/// Joins the specified separator.
		/// </summary>
		/// <param name="separator">The separator.</param>
		/// <param name="collection">The collection.</param>
		/// <returns></returns>
		public static string Join(string separator, IEnumerable collection)
		{
			var builder = new StringBuilder();

			foreach(var item in collection)
			{
				// The separator is added based on the output length, so items that render as empty
				// at the start produce no separator. For example, "", "a", "b" joined with ","
				// gives "a,b".
				if (builder.Length > 0)
					// Add the separator if this is not the first item.
					builder.Append(separator);

				builder.Append(item);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Multiplies the specified string by a set number of times in relation to the current string.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="times">The times.</param>
		/// <returns>A multiplied string.</returns>
		public static string Multiply(this string instance, int times)
		{
			// A negative times throws in the StringBuilder constructor; zero gives the empty
			// string.
			var result = new StringBuilder(instance.Length * times);

			while(times-- > 0)
				result.Append(instance);

			return result.ToString();
		}

		/// <summary>
		/// Truncates the string after a certain length.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		public static string Truncate(this string instance, int length)
		{
			return instance.Length > length ? instance.Substring(0, length) : instance;
		}

		/// <summary>
		/// Truncates the end of the string after a certain length.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		public static string TrailingTruncate(this string instance, int length)
		{
			// Keeps the last length characters, for example "abcdef" with 3 gives "def".
			return instance.Length > length ? instance.Substring(instance.Length - length) : instance;
		}

		/// <summary>
		/// Determines whether [contains] [the specified value].
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="value">The value.</param>
		/// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
		/// <returns>
		///   <c>true</c> if [contains] [the specified value]; otherwise, <c>false</c>.
		/// </returns>
		public static bool Contains(this string instance, string value, bool ignoreCase)
		{
			// The comparison uses the current culture, not ordinal rules.
			return instance.IndexOf(value, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) > -1;
		}

		/// <summary>
		/// Converts the specified text into an equivalent object of the <typeparamref name="T"/> type.
		/// </summary>
		/// <typeparam name="T">The target type of the text.</typeparam>
		/// <param name="instance">The instance.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>The result of the conversion.</returns>
		public static T ConvertTo<T>(this string instance, T defaultValue = default(T))
		{
			return StringHelper.ConvertTo(instance, defaultValue);
		}

		/// <summary>
		/// Converts a string to an ellipsisipated version of itself (i.e., "Smith, John" to "Smi...").
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="maxLength">The maximum length of the close.</param>
		/// <param name="location">The location.</param>
		/// <returns></returns>
		public static string Ellipsisify(this string instance, int maxLength, StringEllipsisificationLocation location)
		{
			// A maxLength equal to 3 passes this check even though the message says it must be
			// greater, and it leaves no room for text.
			if (maxLength < SegmentSeparator.Length)
				throw new ArgumentException(
					new LocalizedString(typeof(StringExtensions),
						"Ellipsis.MaxLength.TooSmall",
						"Maximum length must be greater than {0}.", SegmentSeparator.Length)
						, "maxLength");

			// Strings that already fit are returned unchanged, so the cases below always shorten.
			if(instance.Length <= maxLength)
				return instance;

			switch(location)
			{
				case StringEllipsisificationLocation.None:
					return instance.Truncate(maxLength);

				case StringEllipsisificationLocation.Beginning:
					// The result is exactly maxLength long, for example "abcdefghij" with 7 gives
					// "...ghij".
					return SegmentSeparator + instance.Substring(instance.Length - (maxLength - SegmentSeparator.Length));

				case StringEllipsisificationLocation.Middle:
					// An odd remainder is dropped, so the result can be one character short. For
					// example, with maxLength 8, portion is 2 and the result has 7 characters.
					var portion = (maxLength - SegmentSeparator.Length)/2;
					return instance.Substring(0, portion) + SegmentSeparator + instance.Substring(instance.Length - portion);

				case StringEllipsisificationLocation.End:
					return instance.Truncate(maxLength - SegmentSeparator.Length) + SegmentSeparator;

				default:
					throw new ArgumentOutOfRangeException("location");
			}
		}

		/// <summary>
		/// Combines the current value with an "other" value using a specified separator. The separator if automatically added if not present in either.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="separator">The separator.</param>
		/// <param name="other">The other.</param>
		/// <returns>The combination.</returns>
		public static string Combine(this string instance, char separator, string other)
		{
			if (string.IsNullOrEmpty(instance))
				throw new ArgumentException("Cannot be null or empty.", "instance");
			if(string.IsNullOrEmpty(other))
				throw new ArgumentException("Cannot be null or empty.", "other");

			// Adds the separator only when neither side has it at the joint, so a separator
			// already on both sides ends up doubled.
			return (instance[instance.Length - 1] != separator && other[0] != separator) ? (instance + separator + other) : (instance + other);
		}
	}
}
