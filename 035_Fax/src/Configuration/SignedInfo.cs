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
    /// <summary>
    /// Contains information relevant whose data integrity is validated by means of a digital signature.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class SignedInfo
    {
        /// <summary>
        /// The SHA1 signature of this info.
        /// </summary>
        private byte[] signature = new byte[0];

        /// <summary>
        /// Gets the data to be hashed.
        /// </summary>
        /// <returns>The hash data.</returns>
        protected abstract ArrayList OnGetHashData();

        /// <summary>
        /// Gets the digital signature for this license.
        /// </summary>
        [Browsable(false)]
        public byte[] Signature
        {
            get { return this.signature; }
            set { this.signature = value; }
        }

        /// <summary>
        /// Signs this license using the specified private key.
        /// </summary>
        /// <param name="csp">The private key.</param>
        public void Sign(RSACryptoServiceProvider csp)
        {
            // The key in csp must include the private part. The hash name must match the one set
            // in ValidateSignature, or a valid signature will not verify.
            RSAPKCS1SignatureFormatter signatureFormatter = new RSAPKCS1SignatureFormatter(csp);
            signatureFormatter.SetHashAlgorithm("SHA1");
            // The data is hashed first and only the digest is signed, so any change to
            // OnGetHashData output after signing makes ValidateSignature throw.
            byte[] hash = ComputeHash();
            this.signature = signatureFormatter.CreateSignature(hash);
        }

        /// <summary>
        /// Hashes the data in this class.
        /// </summary>
        internal void Hash()
        {
            // Stores the bare SHA1 digest in the signature field. A value made here passes only
            // ValidateHash, and one made by Sign passes only ValidateSignature.
            byte[] hash = ComputeHash();
            this.signature = hash;
        }

        /// <summary>
        /// Validates the signature on this license using the specified public key.
        /// </summary>
        /// <param name="csp">The public key.</param>
        public void ValidateSignature(RSACryptoServiceProvider csp)
        {
            RSAPKCS1SignatureDeformatter signatureDeformatter = new RSAPKCS1SignatureDeformatter(csp);
            signatureDeformatter.SetHashAlgorithm("SHA1");

            // The hash is recomputed from the current data, not taken from the stored signature.
            if (!signatureDeformatter.VerifySignature(ComputeHash(), this.signature))
            {
                throw new UnauthorizedAccessException("Digital signature is not valid.");
            }
        }

        /// <summary>
        /// Validates the SHA1 hash.
        /// </summary>
        public void ValidateHash()
        {
            // A null signature is rejected. The default empty array never equals a 20-byte digest.
            if (this.signature == null || !ComputeHash().SequenceEqual(this.signature))
            {
                throw new UnauthorizedAccessException("Signature is not valid.");
            }
        }

        /// <summary>
        /// Computes the SHA1 hash.
        /// </summary>
        /// <returns>The hash.</returns>
        private byte[] ComputeHash()
        {
            // Hash input order follows the order of items returned by OnGetHashData. Reordering
            // them changes every stored signature.
            List<byte> everything = this.GetHashData();
            byte[] all = new byte[everything.Count];

            everything.CopyTo(all);

            SHA1CryptoServiceProvider hasher = new SHA1CryptoServiceProvider();
            byte[] computedHash = hasher.ComputeHash(all);

            return computedHash;
        }

        private List<byte> GetHashData()
        {
            ArrayList hashMembers = OnGetHashData();
            return CreateHashBytes(hashMembers);
        }

        /// <summary>
        /// Creates hash bytes using the plain values or the hash information.
        /// </summary>
        /// <param name="data">The hash data to use.</param>
        /// <returns>The hash target bytes.</returns>
        private static List<byte> CreateHashBytes(IEnumerable data)
        {
            List<byte> hashBytes = new List<byte>();

            foreach (object item in data)
            {
                // A null item becomes a single zero byte, so null and the byte value 0 hash alike.
                if (item == null)
                {
                    // Just add byte 0 (nothing will follow as 0 follows nothing)
                    hashBytes.Add(0);
                }
                else if (item is int || item is Enum) // treat enums as int
                {
                    // Enums are unboxed as int, so they must have int as underlying type or this
                    // cast throws. Bytes are little-endian: 0x01020304 gives 04 03 02 01.
                    int value = (int)item;
                    hashBytes.Add((byte)(value & 0xFF));
                    hashBytes.Add((byte)((value >> 8) & 0xFF));
                    hashBytes.Add((byte)((value >> 16) & 0xFF));
                    hashBytes.Add((byte)((value >> 24) & 0xFF));
                }
                else if (item is bool)
                {
                    hashBytes.Add((byte)(((bool)item) ? 1 : 0));
                }
                else if (item is byte)
                {
                    hashBytes.Add((byte)item);
                }
                else if (item is string)
                {
                    string str = (string)item;
                    // Carriage returns are dropped so CRLF and LF text hash the same. UTF-32 gives
                    // four bytes per character, so "AB" adds 8 bytes.
                    str = str.Replace("\r", "");
                    hashBytes.AddRange(Encoding.UTF32.GetBytes(str));
                }
                else if (item is DateTime)
                {
                    DateTime dt = (DateTime)item;
                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter bw = new BinaryWriter(ms))
                    {
                        // BinaryWriter writes the ticks as a little-endian Int64.
                        bw.Write(dt.Ticks);
                        bw.Close();
                        hashBytes.AddRange(ms.GetBuffer());
                    }
                }
                else if (item is Color)
                {
                    throw new NotSupportedException("OEMInfo cannot contain colors as they cannot be serialized.");
                }
                else if (item is IEnumerable)
                {
                    // Strings are tested before this branch so they are not flattened character by
                    // character. Nested collections are flattened with no length or boundary
                    // marker.
                    List<byte> hashData = CreateHashBytes((IEnumerable)item);
                    hashBytes.AddRange(hashData);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Unsupported hash data type {0}", item.GetType()));
                }
            }
            return hashBytes;
        }
    }
}
