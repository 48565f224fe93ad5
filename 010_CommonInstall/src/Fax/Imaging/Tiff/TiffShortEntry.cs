/*
 * Reads and writes TIFF directory entries of unsigned 16-bit values by converting between value
 * lists and raw bytes in the given byte order.
 */
using System;
using System.Collections.Generic;
using Fax.IO;
using System.Linq;

namespace Fax.Imaging.Tiff
{
    public class TiffShortEntry : TiffDirectoryEntry<ushort>
    {
        protected override bool AreSame(ushort a, ushort b)
        {
            return a == b;
        }

        protected override List<ushort> BytesToValues(byte[] bytes, Endian endianess)
        {
            return EndianHelper.BytesToUShorts(bytes, endianess).ToList();
        }

        protected override byte[] ValuesToBytes(IList<ushort> values, Endian endianess)
        {
            // The buffer is exactly Count times BytesPerValue bytes long, and ToBytes fills it
            // starting at offset 0.
            var buf = new byte[values.Count * BytesPerValue];
            EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref buf, 0, endianess);
            return buf;
        }
    }
}
