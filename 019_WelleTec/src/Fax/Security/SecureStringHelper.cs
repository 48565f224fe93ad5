/*
 * Converts between SecureString and plain strings, with the byte overloads passing through
 * StringHelper's string and byte conversions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Fax.Text;

namespace Fax.Security
{
    public static class SecureStringHelper
    {
        public static byte[] ToNonSecureBytes(SecureString value)
        {
            return StringHelper.ConvertStringToBytes(ToNonSecureString(value));
        }

        public static SecureString FromNonSecureBytes(byte[] value)
        {
            return FromNonSecureString(StringHelper.ConvertBytesToString(value));
        }

        public static SecureString FromNonSecureString(String value)
        {
            SecureString result = new SecureString();
            foreach (char character in value)
            {
                result.AppendChar(character);
            }
            // The returned SecureString is read-only, so callers cannot append to it.
            result.MakeReadOnly();
            return result;
        }

        public static String ToNonSecureString(SecureString value)
        {
            // The unmanaged BSTR copy is zeroed and freed in the finally block even if building
            // the managed string fails; the returned string itself stays in managed memory.
            IntPtr ptr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
        }
    }
}
