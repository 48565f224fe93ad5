/*
 * Reads and writes TIFF entries that hold unsigned rationals, storing each one as two unsigned
 * 32-bit integers, numerator first, in the given byte order.
 */
using System;
using System.Collections.Generic;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
    public class TiffRationalEntry : TiffDirectoryEntry<TiffRational>
    {
        protected override bool AreSame(TiffRational a, TiffRational b)
        {
            // Struct equality compares the fields, so 2/1 and 4/2 count as different values.
            return a.Equals(b);
        }

        protected override List<TiffRational> BytesToValues(byte[] bytes, Endian endianess)
        {
            var ret = new List<TiffRational>();
            var uints = EndianHelper.BytesToUInts(bytes, endianess);
            // Steps through the integers two at a time, so 16 bytes give four integers and
            // therefore two rationals.
            for (var i = 0; i < uints.Length; i += 2)
            {
                var val = new TiffRational(uints[i], uints[i + 1]);
                ret.Add(val);
            }
            return ret;
        }

        protected override byte[] ValuesToBytes(IList<TiffRational> values, Endian endianess)
        {
            var uints = new uint[values.Count * 2];
            var i = 0;
            foreach (var val in values)
            {
                uints[i] = val.Numerator;
                uints[i + 1] = val.Denominator;
                i += 2;
            }
            // Each rational takes eight bytes, being two integers of four bytes each, so two
            // values need 16 bytes.
            var bytes = new byte[values.Count * 2 * 4];
            EndianHelper.ToBytes(uints, 0, values.Count * 2, ref bytes, 0, endianess);
            return bytes;
        }
    }
}
