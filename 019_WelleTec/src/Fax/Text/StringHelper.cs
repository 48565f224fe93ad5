using System;
using System.Text;
using Fax.Localization;

namespace Fax.Text
{
    /// <summary>
    /// Utilities for manipulating and verifying strings.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Converts bytes to a hex-formatted string (lower-case hex).
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The formatted hex string.</returns>
        public static string ConvertBytesToHex(byte[] bytes)
        {
            var builder = new StringBuilder();
            foreach (var b in bytes)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }

        /// <summary>
        /// Converts a hex-formatted string to the array of bytes it represents.
        /// </summary>
        /// <param name="hex">The hex string.</param>
        /// <returns>The array of bytes.</returns>
        /// <exception cref="ArgumentNullException">value is null.</exception>
        public static byte[] ConvertHexToBytes(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException("hex");

            try
            {
                // An odd length leaves a last single character. Substring then throws, and that is
                // reported as an invalid hex string.
                var bytes = new byte[hex.Length / 2];
                for (var index = 0; index < hex.Length; index += 2)
                {
                    byte b;
                    // AllowHexSpecifier accepts digits and either letter case, but no "0x" prefix.
                    if (!byte.TryParse(hex.Substring(index, 2), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out b))
                        throw new Exception("Unable to parse as byte.");

                    bytes[index / 2] = b;
                }

                return bytes;
            }
            catch (Exception)
            {
                // Every parse failure, including an out-of-range Substring, is turned into this
                // one ArgumentException.
                throw new ArgumentException(new LocalizedString(typeof(StringHelper), "InvalidHexString", "Unable to parse hex string because it is not valid."));
            }
        }

        public static byte[] ConvertStringToBytes(string value)
        {
            // UTF-16 little-endian, two bytes per char. ConvertBytesToString is its inverse.
            return Encoding.Unicode.GetBytes(value);
        }

        public static string ConvertBytesToString(byte[] value)
        {
            return Encoding.Unicode.GetString(value, 0, value.Length);
        }

        /// <summary>
        /// Converts a string to the given type using Convert.ChangeType *or* Enum.Parse. If the string is null
        /// it will be treated as the string version of default(T) for Convert.ChangeType. Otherwise if the string
        /// is null and the type is being converted to an Enum type (or nullable Enum type), then a default('T')
        /// will be used (which may result in an exception). Conversion failures are always captured in an
        /// InvalidCastException.
        /// </summary>
        /// <typeparam name="T">The type to convert to.</typeparam>
        /// <param name="value">The string value to convert.</param>
        /// <param name="defaultValue">The default value to use if the string is null.</param>
        public static T ConvertTo<T>(string value, T defaultValue = default(T))
        {
            // A null value is replaced by the text form of defaultValue, so it goes through the
            // same parsing path below.
            if (value == null)
            {
                if (typeof(T).IsValueType)
                    value = defaultValue.ToString();
                else
                    value = (string)Convert.ChangeType(defaultValue, typeof(T));
            }


            T result = default(T);
            if (value != null)
            {
                try
                {
                    // Enum and Guid are special-cased because Convert.ChangeType cannot produce
                    // them from a string.
                    if (typeof(T).IsEnum)
                        return (T)Enum.Parse(typeof(T), value);

                    if (typeof(T) == typeof(Guid))
                        return (T)(object)Guid.Parse(value);

                    result = (T)Convert.ChangeType(value, typeof(T));
                }
                catch (Exception ex)
                {
                    // Every conversion failure is wrapped, with the original kept as
                    // InnerException.
                    throw new InvalidCastException(new LocalizedString(typeof(StringHelper), "ConversionError", "Expected a value of type '{0}' but the specified value is '{1}'.", typeof(T).Name, value), ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Goes through each character in the string, if its a valid alpha-numervic character
        /// put it in.  If its non-alphanumeric put in the replacement character instead.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="c">The replacement character.</param>
        public static string ReplaceNonAlphaNumericCharacters(string input, char c)
        {
            // The output has the same length as the input: characters are replaced one for one,
            // never removed.
            char[] arr = new char[input.Length];
            int i = 0;
            foreach (char a in input)
            {
                if (char.IsLetterOrDigit(a))
                {
                    arr[i++] = a;
                }
                else
                {
                    arr[i++] = c;
                }
            }
            return new string(arr);
        }
    }
}
