/*
 * Encrypts and decrypts byte arrays, strings and files with TripleDES, using built-in default keys
 * and IVs when the caller supplies none. Every overload funnels into the byte-array Encrypt or
 * Decrypt. String overloads convert text to UTF-16 bytes and the cipher output to Base64, and back
 * again. File overloads read the whole file, transform it and write the result, in place when only
 * one path is given. A separate decryption path tries TripleDES first and falls back to Rijndael
 * with a second key pair, throwing only when both attempts fail.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fax.Cryptography
{
    public class SimpleCrypto
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since all its members
        /// are static.
        /// </summary>
        private SimpleCrypto()
        {
        }

        /// <summary>
        /// This is the TripleDES key used whenever a caller passes none; it is 24 bytes, a length
        /// TripleDESCryptoServiceProvider accepts.
        /// </summary>
        private static readonly byte[] DefaultKey = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,
                                                                0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13,
                                                                0x14, 0x15, 0x16, 0x17, 0x18 };

        /// <summary>
        /// The default IV is 8 bytes, the TripleDES block size.
        /// </summary>
        private static readonly byte[] DefaultIv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08};

        public static void EncryptFile(string path, byte[] key = null, byte[] iv = null)
        {
            // Source and destination are the same here; this works because the whole file is read
            // into memory before the ciphertext is written over it.
            EncryptFile(path, path, key, iv);
        }

        public static void EncryptFile(string sourcePath, string destinationPath, byte[] key = null, byte[] iv = null)
        {
            // A null key and a null iv fall back to the defaults independently, so passing only a
            // key still uses the default IV.
            var bytes = File.ReadAllBytes(sourcePath);
            var encrypted = Encrypt(bytes, key ?? DefaultKey, iv ?? DefaultIv);
            File.WriteAllBytes(destinationPath, encrypted);
        }

        public static void DecryptFile(string path, byte[] key = null, byte[] iv = null)
        {
            DecryptFile(path, path, key, iv);
        }

        public static void DecryptFile(string sourcePath, string destinationPath, byte[] key = null, byte[] iv = null)
        {
            var bytes = File.ReadAllBytes(sourcePath);
            var decrypted = Decrypt(bytes, key ?? DefaultKey, iv ?? DefaultIv);
            File.WriteAllBytes(destinationPath, decrypted);
        }

        public static string Encrypt(string text)
        {
            return Encrypt(text, DefaultKey, DefaultIv);
        }

        public static string Encrypt(string text, byte[] key, byte[] iv)
        {
            // UnicodeEncoding.GetBytes writes UTF-16 little-endian with no byte-order mark, so "A"
            // becomes two bytes; the string Decrypt overloads must decode with the same encoding.
            UnicodeEncoding ByteConverter = new UnicodeEncoding();
            byte[] dataToEncrypt = ByteConverter.GetBytes(text);
            byte[] outBuffer = Encrypt(dataToEncrypt, key, iv);
            // Base64 makes the binary ciphertext printable, and Decrypt(string, ...) reverses it
            // with FromBase64String before deciphering.
            string outstring = Convert.ToBase64String(outBuffer);
            return outstring;
        }

        public static byte[] Encrypt(byte[] plain)
        {
            var value = Encrypt(plain, DefaultKey, DefaultIv);
            return value;
        }

        public static byte[] Encrypt(byte[] input, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            var ss = tdes.CreateEncryptor(key, iv);
            // TransformFinalBlock pads to whole 8-byte blocks using the provider's default PKCS7
            // padding. For example, 10 input bytes yield 16 output bytes, and an empty input
            // yields one full 8-byte block.
            var value = ss.TransformFinalBlock(input, 0, input.Length);
            return value;
        }

        public static string Decrypt(string encrypted)
        {
            var text = Decrypt(encrypted, DefaultKey, DefaultIv);
            return text;
        }

        public static string Decrypt(string encrypted, byte[] key, byte[] iv)
        {
            byte[] inBuf = Convert.FromBase64String(encrypted);
            byte[] outBuf = Decrypt(inBuf, key, iv);
            UnicodeEncoding ByteConverter = new UnicodeEncoding();
            string outstring = ByteConverter.GetString(outBuf, 0, outBuf.Length);
            return outstring;
        }

        public static byte[] Decrypt(byte[] encrypted)
        {
            var value = Decrypt(encrypted, DefaultKey, DefaultIv);
            return value;
        }

        public static byte[] Decrypt(byte[] encrypted, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            var ss = tdes.CreateDecryptor(key, iv);
            // This throws CryptographicException when the data's length or padding doesn't fit the
            // given key and IV; unlike TryDecrypt, nothing is caught here.
            var value = ss.TransformFinalBlock(encrypted, 0, encrypted.Length);
            return value;
        }

        /// <summary>
        /// This key and the IV below are used only by the Rijndael fallback in TryDecryptOld: a
        /// 32-byte key and a 16-byte IV, matching RijndaelManaged's default 128-bit block.
        /// </summary>
        private static readonly byte[] DefaultOldKey = new byte[] {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,
                                                                  0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13,
                                                                  0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D,
                                                                  0x1E, 0x1F, 0x20
        };

        private static readonly byte[] DefaultOldIv = new byte[] {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,
                                                                 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10
        };

        public static string Decrypt(string encrypted, bool fallbackToOldDecryption)
        {
            // With fallback off, this is the plain TripleDES Decrypt, which throws on failure.
            // With it on, a TripleDES failure is swallowed and the data is retried with Rijndael.
            var text = fallbackToOldDecryption
                           ? Decrypt(encrypted, DefaultKey, DefaultIv, DefaultOldKey, DefaultOldIv)
                           : Decrypt(encrypted, DefaultKey, DefaultIv);
            return text;
        }

        public static string Decrypt(string encrypted, byte[] key, byte[] iv, byte[] oldKey, byte[] oldIv)
        {
            byte[] inBuf = Convert.FromBase64String(encrypted);

            // TryDecrypt returns null instead of throwing, which is what lets the Rijndael attempt
            // below run.
            var outBuf = TryDecrypt(inBuf, key, iv);

            if (outBuf == null)
            {
                outBuf = TryDecryptOld(inBuf, oldKey, oldIv);
            }

            if (outBuf == null)
            {
                // This is reached only when both TripleDES and Rijndael failed to transform the
                // data.
                throw new Exception("Unable to decrypt.");
            }

            UnicodeEncoding utf = new UnicodeEncoding();
            string outstring = utf.GetString(outBuf, 0, outBuf.Length);
            return outstring;
        }

        /// <summary>
        /// The decryptor is created outside the try, so a key or IV of an unusable size still
        /// throws. Only failures during the transform itself become null.
        /// </summary>
        private static byte[] TryDecrypt(byte[] abEncrypted, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            ICryptoTransform ss = tdes.CreateDecryptor(key, iv);

            byte[] ab;
            try
            {
                ab = ss.TransformFinalBlock(abEncrypted, 0, abEncrypted.Length);
            }
            catch
            {
                ab = null;
            }
            return ab;
        }

        /// <summary>
        /// This mirrors TryDecrypt with RijndaelManaged defaults; for example, a ciphertext whose
        /// length is not a multiple of 16 fails here and yields null.
        /// </summary>
        private static byte[] TryDecryptOld(byte[] abEncrypted, byte[] key, byte[] iv)
        {
            RijndaelManaged encryption = new RijndaelManaged();
            ICryptoTransform ss = encryption.CreateDecryptor(key, iv);

            byte[] ab;
            try
            {
                ab = ss.TransformFinalBlock(abEncrypted, 0, abEncrypted.Length);
            }
            catch
            {
                ab = null;
            }

            return ab;
        }
    }
}
