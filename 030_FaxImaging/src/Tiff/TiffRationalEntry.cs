/*
 * Reads and writes Tiff directory entries holding unsigned rationals, each stored as two 32-bit
 * unsigned words, numerator first. Decoding pairs up consecutive words from EndianHelper. Encoding
 * flattens the list back into words and then into bytes in the requested byte order. A null
 * valueType defaults to Rational before validation.
 */
using System.Collections.Generic;
using Fax.IO;

namespace Fax.Imaging.Tiff {

    public class TiffRationalEntry : TiffDirectoryEntry<TiffRational> {
        public TiffRationalEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Rational, count, valueOffset, offset) {
            ValidateValueType(TiffValueType.Rational);
        }

        #region AreSame
        protected override bool AreSame(TiffRational a, TiffRational b) {
            // Uses the struct's field-by-field Equals, so 1/2 and 2/4 count as different values.
            return a.Equals(b);
        }
        #endregion

        #region BytesToValues
        protected override List<TiffRational> BytesToValues(byte[] bytes, Endian endianess) {
            List<TiffRational> rationals = new List<TiffRational>();

            uint[] uints = EndianHelper.BytesToUInts(bytes, endianess);
            // Expects the words in pairs; 16 bytes give the words a, b, c and d and the rationals
            // a/b and c/d.
            for (int i = 0; i < uints.Length; i += 2) {
                TiffRational rational = new TiffRational(uints[i], uints[i + 1]);
                rationals.Add(rational);
            }

            return rationals;
        }
        #endregion

        #region ToBytes
        protected override byte[] ValuesToBytes(IList<TiffRational> values, Endian endianess) {
            uint[] uints = new uint[values.Count * 2];

            int i = 0;
            foreach (TiffRational rational in values) {
                uints[i] = rational.Numerator;
                uints[i + 1] = rational.Denominator;

                i += 2;
            }

            // Eight bytes per rational, four for each word; three rationals need six words and 24
            // bytes.
            byte[] bytes = new byte[values.Count * 2 * 4];

            EndianHelper.ToBytes(uints, 0, values.Count * 2, ref bytes, 0, endianess);
            return bytes;
        }
        #endregion
    }
}
