/*
 * Reads and writes TIFF entries that hold signed rationals, storing each one as two signed 32-bit
 * integers, numerator first, in the given byte order.
 */
using System;
using System.Collections.Generic;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
    public class TiffSRationalEntry : TiffDirectoryEntry<TiffSRational>
    {
        protected override bool AreSame(TiffSRational a, TiffSRational b)
        {
            // Struct equality compares the fields, so -2/4 and -1/2 count as different values.
            return a.Equals(b);
        }

        protected override List<TiffSRational> BytesToValues(byte[] bytes, Endian endianess)
        {
            var ret = new List<TiffSRational>();
            var ints = EndianHelper.BytesToInts(bytes, endianess);
            // Steps through the integers two at a time, so 16 bytes give four integers and
            // therefore two rationals.
            for (var i = 0; i < ints.Length; i += 2)
            {
                var val = new TiffSRational(ints[i], ints[i + 1]);
                ret.Add(val);
            }
            return ret;
        }

        protected override byte[] ValuesToBytes(IList<TiffSRational> values, Endian endianess)
        {
            var ints = new int[values.Count * 2];
            var i = 0;
            foreach (var val in values)
            {
                ints[i] = val.Numerator;
                ints[i + 1] = val.Denominator;
                i += 2;
            }
            // Each rational takes eight bytes, being two integers of four bytes each, so three
            // values need 24 bytes.
            var bytes = new byte[values.Count * 2 * 4];
            EndianHelper.ToBytes(ints, 0, values.Count * 2, ref bytes, 0, endianess);
            return bytes;
        }
    }
}
