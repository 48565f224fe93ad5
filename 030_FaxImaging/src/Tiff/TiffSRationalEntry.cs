/*
 * Reads and writes Tiff directory entries holding signed rationals, each stored as two 32-bit
 * signed words, numerator first. Decoding pairs up consecutive ints from EndianHelper. Encoding
 * flattens the list back into ints and then into bytes in the requested byte order. A null
 * valueType defaults to SRational and is then validated against it.
 */
using System.Collections.Generic;
using Fax.IO;

namespace Fax.Imaging.Tiff {
    
    
    /// <summary>
    /// Implements a Tiff directory entry whose type is <see cref="TiffSRational"/>
    /// (i.e. its tag value is <see cref="TiffTag.EntryType.SignedRational"/>).
    /// </summary>
    public class TiffSRationalEntry : TiffDirectoryEntry<TiffSRational> {
        public TiffSRationalEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.SRational, count, valueOffset, offset) {
            ValidateValueType(TiffValueType.SRational);
        }

        #region AreSame
        protected override bool AreSame(TiffSRational a, TiffSRational b) {
            // Uses field-by-field equality, so -1/2 and 1/-2 differ even though both give -0.5.
            return a.Equals(b);
        }
        #endregion

        #region BytesToValues
        protected override List<TiffSRational> BytesToValues(byte[] bytes, Endian endianess) {
            List<TiffSRational> rationals = new List<TiffSRational>();

            int[] ints = EndianHelper.BytesToInts(bytes, endianess);
            // Expects the ints in pairs; the words -1, 2, 3 and 4 decode to the rationals -1/2 and
            // 3/4.
            for (int i = 0; i < ints.Length; i += 2) {
                TiffSRational rational = new TiffSRational(ints[i], ints[i + 1]);
                rationals.Add(rational);
            }

            return rationals;
        }

        #endregion

        #region ValuesToBytes
        protected override byte[] ValuesToBytes(IList<TiffSRational> values, Endian endianess) {
            int[] ints = new int[values.Count * 2];

            int i = 0;
            foreach (TiffSRational rational in values) {
                ints[i] = rational.Numerator;
                ints[i + 1] = rational.Denominator;

                i += 2;
            }

            // Eight bytes per rational, four for each signed word; two rationals need 16 bytes.
            byte[] bytes = new byte[values.Count * 2 * 4];

            EndianHelper.ToBytes(ints, 0L, values.Count * 2, ref bytes, 0L, endianess);
            return bytes;
        }
        #endregion
    }
}
