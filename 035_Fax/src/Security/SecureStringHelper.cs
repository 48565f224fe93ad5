using System;
using System.Runtime.InteropServices;
using System.Security;
using Fax.Text;

namespace Fax.Security
{
    /// <summary>
    /// Provides helper methods for <see cref="SecureString"/>.
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Converts string to an array of bytes.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted string.</returns>
        public static byte[] ToNonSecureBytes(this SecureString value)
        {
            // The plain text passes through an ordinary string, which stays in managed memory
            // until collected.
            return StringHelper.ConvertStringToBytes(ToNonSecureString(value));
        }

        /// <summary>
        /// Converts an array of bytes back into a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted string.</returns>
        public static SecureString FromNonSecureBytes(this byte[] value)
        {
            return FromNonSecureString(StringHelper.ConvertBytesToString(value));
        }

        /// <summary>
        /// Protects a string in memory using <see cref="SecureString"/>.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The secured string.</returns>
        public static SecureString FromNonSecureString(this string value)
        {
            SecureString result = new SecureString();
            // A null value throws NullReferenceException when the foreach starts.
            foreach (char chr in value)
            {
                result.AppendChar(chr);
            }

            // Made read-only so holders cannot append or change characters. Such calls now throw
            // InvalidOperationException.
            result.MakeReadOnly();
            return result;
        }

        /// <summary>
        /// Reads a value from a secure string into memory so that it is possible to access the value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted string.</returns>
        public static string ToNonSecureString(this SecureString value)
        {
            // The BSTR is an unmanaged copy. It is zeroed and freed in finally even if the
            // conversion throws, but the returned string is not zeroed.
            IntPtr valuePtr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(valuePtr);
            }
        }
    }
}
