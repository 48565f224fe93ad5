using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace Fax.Cryptography
{
    /// <summary>
    /// All members are static. Strings go through UTF-16 (UnicodeEncoding) and Base64, so a string
    /// result must be decrypted with the string overloads, not by treating the Base64 as bytes.
    /// </summary>
    public class SimpleCrypto
    {
        /// <summary>
        /// 24 bytes, the largest key size Triple DES accepts. CreateEncryptor rejects keys that are
        /// not 16 or 24 bytes long.
        /// </summary>
        private static readonly byte[] DefaultKey = new byte[]{ 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 
                                                               0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
        /// <summary>
        /// 8 bytes, matching the 64-bit Triple DES block. Any IV passed in must have this length.
        /// </summary>
        private static readonly byte[] DefaultIv = new byte[]{ 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        private SimpleCrypto()
        {
        }

        /// <summary>
        /// Encrypt the given file with the default key/vector and store the
        /// result back over the original file.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public static void EncryptFile(string path, byte[] key = null, byte[] iv = null)
        {
            // If encryption fails, the file is left untouched, because writing only starts after
            // the transform succeeds.
            EncryptFile(path, path, key, iv);
        }

        /// <summary>
        /// Encrypt the given file using the default key/vector.
        /// </summary>
        /// <param name="sourcePath">Path to the original file.</param>
        /// <param name="destinationPath">Full destination path of the encrypted file.</param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public static void EncryptFile(string sourcePath, string destinationPath, byte[] key = null, byte[] iv = null)
        {
            // The whole file is read before the write below, which lets source and destination be
            // the same path. Memory use is the file size plus the ciphertext.
            var input = File.ReadAllBytes( sourcePath );
            // A null key and a null IV fall back to the defaults independently, so a caller's key
            // can be combined with the default IV.
            var result = Encrypt( input, key ?? DefaultKey, iv ?? DefaultIv );
            File.WriteAllBytes( destinationPath, result );
        }

        /// <summary>
        /// Decrypt a file back into itself.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public static void DecryptFile(string path, byte[] key = null, byte[] iv = null)
        {
            DecryptFile(path, path, key, iv);
        }

        /// <summary>
        /// Decrypt a file using the default key/vector.
        /// </summary>
        /// <param name="sourcePath">Path to the original file.</param>
        /// <param name="destinationPath">Full destination path of the decrypted file.</param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public static void DecryptFile(string sourcePath, string destinationPath, byte[] key = null, byte[] iv = null)
        {
            var input = File.ReadAllBytes( sourcePath );
            // A wrong key usually fails the padding check with a CryptographicException, and then
            // the destination is not written.
            var result = Decrypt( input, key ?? DefaultKey, iv ?? DefaultIv );
            File.WriteAllBytes( destinationPath, result );
        }

        /// <summary>
        /// Encrypt a string using the default key/vector.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Encrypt(string text)
        {
            return Encrypt(text, DefaultKey, DefaultIv);
        }

        /// <summary>
        /// Encrypt a string using the provided key/vector.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string Encrypt(string text, byte[] key, byte[] iv)
        {
            // UTF-16 uses two bytes per char. "Hello" becomes 10 bytes, is padded to 16 bytes of
            // ciphertext, and ends up as 24 Base64 characters.
            var unicode = new UnicodeEncoding();
            var bytes = unicode.GetBytes(text);
            var encrypted = Encrypt(bytes, key, iv);
            var base64 = Convert.ToBase64String(encrypted);
            return base64;
        }

        /// <summary>
        /// Encrypt a byte array using the default key/vector.
        /// </summary>
        /// <param name="plain"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] plain)
        {
            byte[] encrypted = Encrypt(plain, DefaultKey, DefaultIv);
            return encrypted;
        }

        /// <summary>
        /// Encrypt a byte array using the provided key/vector.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] input, byte[] key, byte[] iv)
        {
            // Uses the provider defaults, CBC with PKCS7 padding. Output is always a whole number
            // of 8-byte blocks and at least one block, so empty input yields 8 bytes.
            var encrypt = new TripleDESCryptoServiceProvider();
            var encryptor = encrypt.CreateEncryptor(key, iv);
            var encrypted = encryptor.TransformFinalBlock(input, 0, input.Length);
            return encrypted;
        }

        /// <summary>
        /// Decrypt a string using the default key/vector.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        public static string Decrypt(string encrypted)
        {
            var result = Decrypt(encrypted, DefaultKey, DefaultIv);
            return result;
        }

        /// <summary>
        /// Decrypt a string using the provided key/vector.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string Decrypt(string encrypted, byte[] key, byte[] iv)
        {
            // Invalid Base64 throws FormatException here, before any decryption is attempted.
            var encryptedBytes = Convert.FromBase64String(encrypted);
            byte[] bytes = Decrypt(encryptedBytes, key, iv);
            // Must match the encoding used in Encrypt(string, ...). Any other encoding would
            // garble the text without raising an error.
            var unicode = new UnicodeEncoding();
            string decrypted = unicode.GetString(bytes, 0, bytes.Length);
            return decrypted;
        }

        /// <summary>
        /// Decrypt a byte array using the default key/vector.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] encrypted)
        {
            byte[] bytes = Decrypt(encrypted, DefaultKey, DefaultIv);
            return bytes;
        }

        /// <summary>
        /// Decrypt a byte array using the provided key/vector.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] encrypted, byte[] key, byte[] iv)
        {
            var decrypt = new TripleDESCryptoServiceProvider();
            // Key and IV must be the ones used to encrypt. The input length must be a multiple of
            // 8, or TransformFinalBlock throws.
            var decryptor = decrypt.CreateDecryptor(key, iv);
            var output = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            return output;
        }

        // These are previous versions of the key and vector.

        private static readonly byte[] DefaultOldKey = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
                                                                    0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F, 0x20 };
        /// <summary>
        /// The old key is 32 bytes and this IV is 16 bytes, sized for Rijndael with its default
        /// 128-bit block. Both are used only by TryDecryptOld, never for encryption.
        /// </summary>
        private static readonly byte[] DefaultOldIv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10 };

        /// <summary>
        /// Decrypt a string and optionally fall back to an older decryption method if the new one fails.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <param name="fallbackToOldDecryption"></param>
        /// <returns></returns>
        public static string Decrypt(string encrypted, bool fallbackToOldDecryption)
        {
            // With fallback off, decryption errors propagate as thrown. With fallback on, only a
            // failure of both ciphers throws, and it throws a plain Exception.
            return fallbackToOldDecryption ? Decrypt(encrypted, DefaultKey, DefaultIv, DefaultOldKey, DefaultOldIv) : Decrypt(encrypted, DefaultKey, DefaultIv);
        }

        /// <summary>
        /// Decrypt a string and fall back to an older decryption method if the new one fails.
        /// NOTE:  passing null for the old key and iv will prevent fallback from ever working.
        /// </summary>
        /// <param name="encrypted"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="oldKey"></param>
        /// <param name="oldIv"></param>
        /// <returns></returns>
        public static string Decrypt(string encrypted, byte[] key, byte[] iv, byte[] oldKey, byte[] oldIv)
        {
            // Base64 errors are not caught and still throw FormatException.
            var encryptedBytes = Convert.FromBase64String( encrypted );
            // The Triple DES key is tried first. Only a null result triggers the Rijndael attempt.
            var bytes = TryDecrypt( encryptedBytes, key, iv );

            // If the new way didn't work, try the old way.
            if ( bytes == null )
                bytes = TryDecryptOld( encryptedBytes, oldKey, oldIv );

            // If neither method worked throw an exception.
            if (bytes == null)
                throw new Exception("Unable to decrypt.");

            var unicode = new UnicodeEncoding();
            string decrypted = unicode.GetString( bytes, 0, bytes.Length );
            return decrypted;
        }

        /// <summary>
        /// Try to decrypt the given byte array using the new approved method.
        /// </summary>
        /// <param name="abEncrypted"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        private static byte[] TryDecrypt(byte[] abEncrypted, byte[] key, byte[] iv)
        {
            var encrypter = new TripleDESCryptoServiceProvider();
            // CreateDecryptor sits outside the try. An invalid key or IV length therefore throws
            // to the caller instead of returning null and triggering the fallback.
            var decryptor = encrypter.CreateDecryptor( key, iv );
            try
            {
                return decryptor.TransformFinalBlock(abEncrypted, 0, abEncrypted.Length);
            }
            catch
            {
                // Any failure of the transform itself, such as bad padding or a length that is not
                // a multiple of 8, is reported as null.
                return null;
            }
        }

        /// <summary>
        /// Use the legacy decryption method. This method is obsolete and insecure, 
        /// only use it as a migration path off of older ciphers.
        /// </summary>
        /// <param name="abEncrypted"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        private static byte[] TryDecryptOld(byte[] abEncrypted, byte[] key, byte[] iv)
        {
            var encrypter = new RijndaelManaged();
            // Same shape as TryDecrypt: key or IV length errors throw, transform failures return
            // null. Rijndael needs a 16-byte IV here and a 16, 24 or 32-byte key.
            var decryptor = encrypter.CreateDecryptor( key, iv );
            try
            {
                return decryptor.TransformFinalBlock(abEncrypted, 0, abEncrypted.Length);
            }
            catch
            {
                return null;
            }
        }
    }
}
