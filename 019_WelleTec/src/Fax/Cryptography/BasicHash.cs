/*
 * Produces keyed SHA-1 hashes (HMAC-SHA1) of strings, byte arrays or memory stream contents, using
 * one key shared by every call, so equal input always gives equal output. The string overload
 * encodes its input as UTF-8, hashes the bytes, and returns the 20-byte result as 40 lowercase hex
 * characters.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fax.Cryptography
{
    public class BasicHash
    {
        /// <summary>
        /// The key is 64 bytes, the same as SHA-1's block size, so HMAC uses it as given without
        /// hashing it first.
        /// </summary>
        private static readonly byte[] Key = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00
            };

        public static string Generate(string input)
        {
            byte[] inputText = Encoding.UTF8.GetBytes(input);
            byte[] retval = Generate(inputText);

            StringBuilder hashed = new StringBuilder();
            foreach (byte bt in retval)
                hashed.Append(bt.ToString("x2"));

            return hashed.ToString();
        }

        public static byte[] Generate(byte[] buffer)
        {
            // A new HMAC instance is created per call, so no state carries over from one hash to
            // the next.
            HMACSHA1 alg = new HMACSHA1(Key);
            byte[] retval = alg.ComputeHash(buffer);
            return retval;
        }

        /// <summary>
        /// The stream's current Position does not affect the result; the full written contents are
        /// hashed.
        /// </summary>
        public static byte[] Generate(MemoryStream stream)
        {
            // ToArray copies only the bytes up to Length, so unused capacity of the backing array
            // is not hashed.
            return Generate(stream.ToArray());
        }
    }
}
