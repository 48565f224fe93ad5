using System;
using System.Globalization;
using System.Text;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Provides a collection of logic that makes working with strings easier.
	/// Typically this class is used for operations that do not pertain to a specific class.
	/// </summary>
	public static class StringHelper
	{
		public static string ConvertBytesToHex(byte[] bytes)
		{
			var stringBytes = new StringBuilder();
			foreach (var b in bytes)
			{
				// Gives two lowercase digits per byte, for example 255 becomes "ff".
				stringBytes.Append(b.ToString("x2"));
			}
			return stringBytes.ToString();
		}

		public static byte[] ConvertHexToBytes(string hex)
		{
			if (hex == null)
				throw new ArgumentNullException("hex");

			try
			{
				// An odd length makes the last Substring throw, which is reported below as an
				// invalid hex string.
				var bytes = new byte[hex.Length / 2];
				for (var i = 0; i < hex.Length; i += 2)
				{
					byte value;
					if(!byte.TryParse(hex.Substring(i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
						throw new Exception("Unable to parse as byte.");

					bytes[i / 2] = value;
				}
				return bytes;
			}
			catch (Exception)
			{
				throw new ArgumentException(new LocalizedString(typeof(StringHelper), "InvalidHexString", "Unable to parse hex string because it is not valid."));
			}
		}

		public static byte[] ConvertStringToBytes(string value)
		{
			// Encoding.Unicode is UTF-16 little-endian with no byte order mark, which is the form
			// ConvertBytesToString expects.
			return Encoding.Unicode.GetBytes(value);
		}

		public static string ConvertBytesToString(byte[] value)
		{
			return Encoding.Unicode.GetString(value, 0, value.Length);
		}

		/// <summary>
		/// Attempts to convert a given value to a desired value, throwing an exception if unable.
		/// </summary>
		/// <param name="value">The value to convert to some other type.</param>
		/// <typeparam name="T">The type of variable to convert to.</typeparam>
		/// <param name="defaultValue">The value to use when no value is specified.</param>
		/// <returns>The converted value, or the default of the desired type if no value could be determined.</returns>
		public static T ConvertTo<T>(string value, T defaultValue = default(T))
		{
			// When value is null, the default value is round-tripped through its text form so it
			// goes through the same parsing below.
			if(value == null)
			{
				if (typeof(T).IsValueType)
					value = defaultValue.ToString();
				else
					value = (string)Convert.ChangeType(defaultValue, typeof(T), null);
			}

			var defaultResult = default(T);

			if (value != null)
			{
				try
				{
					if (typeof(T).IsEnum)
					{
						// Enum parsing is case-sensitive.
						return (T)Enum.Parse(typeof (T), value, false);
					}
					if (typeof(T) == typeof(Guid))
					{
						return (T)(object)Guid.Parse(value);
					}
					// Convert.ChangeType is given a null provider, so it uses the current culture.
					defaultResult = (T) Convert.ChangeType(value, typeof (T), null);
				}
				catch (Exception e)
				{
					// All conversion failures come out as InvalidCastException, with the original
					// error kept as the inner exception.
					throw new InvalidCastException(new LocalizedString(typeof(StringHelper), "ConversionError", "Expected a value of type '{0}' but the specified value is '{1}'.", typeof(T).Name, value), e);
				}
			}

			return defaultResult;
		}

		/// <summary>
		/// Replaces the non alpha numeric characters.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="c">The replacement character.</param>
		/// <returns></returns>
		/// <remarks>
		/// Supports Unicode letters and digits through IsLetterOrDigit.
		/// </remarks>
		public static string ReplaceNonAlphaNumericCharacters(string input, char c)
		{
			var output = new char[input.Length];
			var len = 0;
			foreach (var ch in input)
			{
				// Every character gives exactly one output character, so the result is as long as
				// the input.
				if (Char.IsLetterOrDigit(ch))
				{	
					output[len++] = ch;
				}
				else
				{
					output[len++] = c;
				}
			}
			return new String(output);
		}
	}
}
