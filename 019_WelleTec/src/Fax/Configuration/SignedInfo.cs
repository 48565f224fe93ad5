/*
 * Produces and checks a digital signature or a plain hash over values that a subclass supplies
 * from OnGetHashData. ComputeHash turns those values into one byte sequence through
 * CreateHashBytes and takes its SHA-1 hash. Sign and Hash store the result in Signature, and
 * ValidateSignature and ValidateHash recompute it and throw when it no longer matches. A subclass
 * must return the same values in the same order on both sides, or validation fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Fax.Configuration
{
    [DataContract(Namespace = "")]
    public abstract class SignedInfo
    {
        /// <summary>
        /// Starts as an empty array rather than null, so ValidateHash on an object that was never
        /// hashed fails the byte comparison against the 20-byte SHA-1 hash.
        /// </summary>
        private byte[] signature = new byte[0];

        [Browsable(false)]
        public byte[] Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        /// <summary>
        /// Signs the SHA-1 hash with PKCS#1 v1.5 padding, so the provider must hold the private
        /// key; ValidateSignature needs only the public key.
        /// </summary>
        public void Sign(RSACryptoServiceProvider csp)
        {
            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(csp);
            formatter.SetHashAlgorithm("SHA1");
            byte[] hash = ComputeHash();
            signature = formatter.CreateSignature(hash);
        }

        /// <summary>
        /// Stores the bare hash as Signature with no key involved, so only ValidateHash can check
        /// the result, not ValidateSignature.
        /// </summary>
        internal void Hash()
        {
            byte[] hash = ComputeHash();
            signature = hash;
        }

        /// <summary>
        /// The hash is recomputed from the current data, so changing any hashed value after signing
        /// makes this throw UnauthorizedAccessException.
        /// </summary>
        public void ValidateSignature(RSACryptoServiceProvider csp)
        {
            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(csp);
            deformatter.SetHashAlgorithm("SHA1");

            if (!deformatter.VerifySignature(ComputeHash(), signature))
            {
                throw new UnauthorizedAccessException("Digital signature is not valid.");
            }
        }

        public void ValidateHash()
        {
            if (signature == null || !ComputeHash().SequenceEqual(signature))
            {
                throw new UnauthorizedAccessException("Signature is not valid.");
            }
        }

        private byte[] ComputeHash()
        {
            List<byte> dataToHash = GetHashData();
            var data = new byte[dataToHash.Count];
            dataToHash.CopyTo(data);

            SHA1CryptoServiceProvider hashAlgorithm = new SHA1CryptoServiceProvider();
            byte[] hash = hashAlgorithm.ComputeHash(data);
            return hash;
        }

        private List<byte> GetHashData()
        {
            ArrayList data = OnGetHashData();
            return CreateHashBytes((IEnumerable) data);
        }

        /// <summary>
        /// Turns each value into bytes in order and joins them with no separators or length
        /// prefixes, recursing into nested sequences; a type outside the handled cases throws
        /// NotSupportedException.
        /// </summary>
        private static List<byte> CreateHashBytes(IEnumerable data)
        {
            var dataToSign = new List<byte>();
            foreach (object currentDataValue in data)
            {
                // A null entry still adds one zero byte, so it shifts the bytes of everything
                // after it.
                if (currentDataValue == null)
                {
                    dataToSign.Add(0);
                }
                else if (currentDataValue is int || currentDataValue is Enum)
                {
                    // The unboxing cast succeeds for int and for enums whose underlying type is
                    // int, and other enums throw InvalidCastException; bytes go least significant
                    // first, so 258 becomes 02 01 00 00.
                    int value = (int)currentDataValue;
                    dataToSign.Add((byte)(value & 0xFF));
                    dataToSign.Add((byte)((value >> 8) & 0xFF));
                    dataToSign.Add((byte)((value >> 16) & 0xFF));
                    dataToSign.Add((byte)((value >> 24) & 0xFF));
                }
                else if (currentDataValue is bool)
                {
                    dataToSign.Add((byte)(((bool)currentDataValue) ? 1 : 0));
                }
                else if (currentDataValue is byte)
                {
                    dataToSign.Add((byte)currentDataValue);
                }
                else if (currentDataValue is string)
                {
                    string textValue = (string)currentDataValue;
                    textValue = textValue.Replace("\r", ""); // Normalize strings to keep hashes consistent between platforms
                    // UTF-32 gives four bytes per character with no byte order mark, so "ab" adds
                    // eight bytes.
                    dataToSign.AddRange(UTF32Encoding.UTF32.GetBytes(textValue));
                }
                else if (currentDataValue is DateTime)
                {
                    var dateValue = (DateTime)currentDataValue;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (BinaryWriter writer = new BinaryWriter(ms))
                        {
                            writer.Write(dateValue.Ticks);
                            writer.Close();
                            // Adds the stream's underlying buffer, which holds the tick count
                            // written above.
                            dataToSign.AddRange(ms.GetBuffer());
                        }
                    }
                }
                else if (currentDataValue is Color)
                {
                    throw new NotSupportedException("OEMInfo cannot contain colors as they cannot be serialized.");
                }
                else if (currentDataValue is IEnumerable)
                {
                    // Strings are tested before this branch, so they are hashed as text rather
                    // than enumerated as characters; a byte array arrives here and adds one byte
                    // per element.
                    List<byte> bytes = CreateHashBytes((IEnumerable) currentDataValue);
                    dataToSign.AddRange(bytes);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Unsupported hash data type {0}", currentDataValue.GetType()));
                }
            }

            return dataToSign;
        }

        /// <summary>
        /// Returns the values to hash in a fixed order, and each element must be one of the types
        /// that CreateHashBytes handles.
        /// </summary>
        protected abstract ArrayList OnGetHashData();
    }
}
