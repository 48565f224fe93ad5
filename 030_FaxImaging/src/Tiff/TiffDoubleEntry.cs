/*
 * Stores TIFF entry values of the Double type as a list of doubles, converting between raw bytes
 * and values with EndianHelper in the file's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// TIFF directory entry for double (64-bit) values.
    /// </summary>
    public partial class TiffDoubleEntry : TiffDirectoryEntry<Double>
    {
        public TiffDoubleEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Double, count, valueOffset, offset)
        {
            // The value type falls back to Double when none is given, and ValidateValueType checks
            // it against Double.
            ValidateValueType(TiffValueType.Double);
        }

        protected override bool AreSame(double a, double b)
        {
            // Exact comparison, used by IsDefaultValue; NaN never equals itself here.
            return a == b;
        }

        protected override List<double> BytesToValues(byte[] bytes, Endian endianess)
        {
            return EndianHelper.BytesToDoubles(bytes, endianess).ToList();
        }

        protected override byte[] ValuesToBytes(IList<double> values, Endian endianess)
        {
            // The buffer holds values.Count times BytesPerValue bytes, which EndianHelper fills
            // starting at offset 0.
            var buffer = new byte[values.Count * BytesPerValue];
            EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref buffer, 0, endianess);
            return buffer;
        }
    }
}
