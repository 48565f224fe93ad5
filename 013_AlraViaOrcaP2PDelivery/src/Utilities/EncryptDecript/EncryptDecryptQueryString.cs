using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AlraVia.Orca.P2PDelivery.Utilities.EncryptDecript
{
    /// <summary>
    /// Encrypts and decrypts query string
    /// </summary>
    public class EncryptDecryptQueryString
    {
        private byte[] key = {};
        private byte[] iv = {0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef};//Set own initialize vector

        public static readonly string EncryptionKey = "CHANGEME";//Set your key here

        /// <summary>
        ///  Decrypt the encrypted text
        /// </summary>
        /// <param name="stringToDecrypt"> Encrypted text</param>
        /// <param name="sEncryptionKey">Encryption Key to decrypt the text</param>
        /// <returns>Decrypted text</returns>
        public string Decrypt(string stringToDecrypt, string sEncryptionKey)
        {
            //Restore the Base64 characters that were replaced to keep the
            //encrypted text safe for use in a URL
            stringToDecrypt = stringToDecrypt.Replace('-', '+').Replace('_', '=').Replace('~', '/');
            // Each call overwrites the shared key field, so one instance must not serve concurrent
            // calls that use different keys.
            key = Encoding.UTF8.GetBytes(sEncryptionKey);
            byte[] inputByteArray;
            // DES accepts only an 8-byte key, so the UTF-8 form of sEncryptionKey must be exactly
            // 8 bytes, such as 8 ASCII characters. Other lengths throw when the decryptor is
            // created.
            var des = new DESCryptoServiceProvider();
            inputByteArray = Convert.FromBase64String(stringToDecrypt);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // This strips the padding; a wrong key or altered text usually fails here with a
            // CryptographicException.
            cs.FlushFinalBlock();
            Encoding encoding = Encoding.UTF8;
            return encoding.GetString(ms.ToArray());
        }

        /// <summary>
        ///  Encrypt the input text
        /// </summary>
        /// <param name="stringToEncrypt">Input string to encrypt</param>
        /// <param name="sEncryptionKey">Encrypted Key for encrypting user input string</param>
        /// <returns>Encrypted string</returns>
        public string Encrypt(string stringToEncrypt, string sEncryptionKey)
        {
            key = Encoding.UTF8.GetBytes(sEncryptionKey);
            var des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            string str = Convert.ToBase64String(ms.ToArray());
            // This must stay the exact inverse of the mapping in Decrypt. For example, 5 input
            // bytes pad to one 8-byte block, whose 12-character Base64 ends in '=', which is sent
            // as '_'.
            str = str.Replace('+', '-').Replace('=', '_').Replace('/', '~');
            return str;
        }
    }
}
