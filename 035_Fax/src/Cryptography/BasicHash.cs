using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fax.Cryptography
{
    /// <summary>
    /// Computes an HMAC-SHA1 of the input with the class key. The result is 20 bytes, or 40
    /// lowercase hex characters from the string overload.
    /// </summary>
    public class BasicHash
    {
        /// <summary>
        /// You can change this to your own key.
        /// </summary>
        private static readonly byte[] Key = new byte[64]; // placeholder: set the real 64-byte key
        /// <summary>
        /// Main method to generate the hash
        /// </summary>
        /// <param name="input">string (UTF8)</param>
        /// <returns>string, hash of the string as a string</returns>
        public static string Generate(string input)
        {
            // convert input to byte array
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(input);

            // generate has for byte array
            byte[] hash = Generate(buffer);

            // convert output to string format
            StringBuilder sb = new StringBuilder();

            // Each byte becomes two lowercase hex digits, for example 10 becomes "0a".
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Main method to generate the hash
        /// </summary>
        /// <param name="buffer">byte[] the buffer to generate the hash from</param>
        /// <returns>byte[] the hash generated</returns>
        public static byte[] Generate(byte[] buffer)
        {
            // The HMAC instance is not disposed here.
            HMACSHA1 provider = new HMACSHA1(Key);
            byte[] hash = provider.ComputeHash(buffer);
            return hash;
        }

        /// <summary>
        /// HMACSHA1 helper to generate a hash of a memory stream
        /// </summary>
        /// <param name="stream">MemoryStream the stream to generate the MAC for</param>
        /// <returns>byte[] the hash generated</returns>
        public static byte[] Generate(MemoryStream stream)
        {
            // ToArray copies only the bytes up to Length, so unused capacity of the internal
            // buffer is not hashed.
            return Generate(stream.ToArray());
        }
    }
}
