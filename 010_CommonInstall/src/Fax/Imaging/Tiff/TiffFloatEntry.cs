/*
 * Stores a TIFF directory entry as 32-bit floats, converting them to and from raw bytes in the
 * file's byte order when the base entry class asks.
 */
namespace Fax.Imaging.Tiff
{
    using System.Collections.Generic;
    using System.Linq;

    public class TiffFloatEntry : TiffDirectoryEntry<float>
    {
        /// <summary>
        /// object.Equals treats two NaN values as the same, which == would not.
        /// </summary>
        protected override bool AreSame(float a, float b) => object.Equals(a, b);

        protected override List<float> BytesToValues(byte[] bytes, Fax.IO.Endian endianess)
        {
            return IO.EndianHelper.BytesToFloats(bytes, endianess).ToList();
        }

        protected override byte[] ValuesToBytes(IList<float> values, Fax.IO.Endian endianess)
        {
            var bytes = new byte[values.Count * BytesPerValue];
            IO.EndianHelper.ToBytes(
                values.ToArray(),
                0, values.Count,
                ref bytes, 0,
                endianess);
            return bytes;
        }
    }
}
