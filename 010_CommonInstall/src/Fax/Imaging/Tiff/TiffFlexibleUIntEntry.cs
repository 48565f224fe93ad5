/*
 * Stores a TIFF directory entry as unsigned 32-bit integers, whatever width (8, 16 or 32 bits) the
 * value takes on disk. The base entry class calls BytesToValues when decoding and ValuesToBytes
 * when encoding, passing the file's byte order. Narrower fields are widened on read and cast down
 * on write.
 */
namespace Fax.Imaging.Tiff
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TiffFlexibleUIntEntry : TiffDirectoryEntry<uint>
    {
        protected override bool AreSame(uint a, uint b) => a == b;

        protected override List<uint> BytesToValues(byte[] bytes, Fax.IO.Endian endianess)
        {
            switch (this.ValueType)
            {
                case TiffValueType.Byte:
                    // Each byte is zero-extended, so 0xFF becomes 255.
                    return bytes.Select(i => (uint)i).ToList();

                case TiffValueType.UShort:
                    return IO.EndianHelper.BytesToUShorts(bytes, endianess).Select(i => (uint)i).ToList();

                case TiffValueType.UInt:
                    return IO.EndianHelper.BytesToUInts(bytes, endianess).ToList();

                default:
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "UIntBytesToValuesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
        }

        protected override byte[] ValuesToBytes(IList<uint> values, Fax.IO.Endian endianess)
        {
            // The buffer is sized for the 16- and 32-bit cases, which fill it in place. The Byte
            // case replaces it with a new array.
            var bytes = new byte[values.Count * BytesPerValue];
            switch (this.ValueType)
            {
                case TiffValueType.Byte:
                    // Values must fit the storage width to round-trip. For example, 255 survives
                    // as a byte but values above 255 do not.
                    bytes = values.Select(i => (byte) i).ToArray();
                    break;

                case TiffValueType.UShort:
                    IO.EndianHelper.ToBytes(
                        values.Select(i => (ushort) i).ToArray(),
                        0, values.Count,
                        ref bytes, 0,
                        endianess);
                    break;

                case TiffValueType.UInt:
                    IO.EndianHelper.ToBytes(
                        values.ToArray(),
                        0, values.Count,
                        ref bytes, 0,
                        endianess);
                    break;

                default:
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "UIntValuesToBytesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
            return bytes;
        }
    }
}
