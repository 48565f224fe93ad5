/*
 * Stores a TIFF directory entry as signed 32-bit integers, while letting the value be kept on disk
 * in 8-, 16- or 32-bit fields. The base entry class calls BytesToValues and ValuesToBytes with the
 * file's byte order, and its BytesPerValue sizes the output buffer. Every storage width is read as
 * signed, including the types named UShort and UInt.
 */
namespace Fax.Imaging.Tiff
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TiffFlexibleSIntEntry : TiffDirectoryEntry<int>
    {
        protected override bool AreSame(int a, int b) => a == b;

        protected override List<int> BytesToValues(byte[] bytes, Fax.IO.Endian endianess)
        {
            switch (this.ValueType)
            {
                case TiffValueType.Byte:
                    // Byte values are read as signed bytes, so a stored 0xFF becomes -1.
                    return bytes.Select(i => (int)(sbyte)i).ToList();

                case TiffValueType.UShort:
                    // Read as signed 16-bit values, so a stored 0xFFFF becomes -1 rather than
                    // 65535.
                    return IO.EndianHelper.BytesToShorts(bytes, endianess).Select(i => (int)i).ToList();

                case TiffValueType.UInt:
                    return IO.EndianHelper.BytesToInts(bytes, endianess).ToList();

                default:
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "SIntBytesToValuesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
        }

        protected override byte[] ValuesToBytes(IList<int> values, Fax.IO.Endian endianess)
        {
            // The buffer is sized for the 16- and 32-bit cases, which fill it in place. The Byte
            // case replaces it with a new array.
            var bytes = new byte[values.Count * BytesPerValue];
            switch (this.ValueType)
            {
                case TiffValueType.Byte:
                    bytes = values.Select(i => (byte) i).ToArray();
                    break;

                case TiffValueType.UShort:
                    // Each value is cast to short before encoding, so -1 is written as 0xFFFF and
                    // reads back as -1 through BytesToValues.
                    IO.EndianHelper.ToBytes(
                        values.Select(i => (short) i).ToArray(),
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
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "SIntValuesToBytesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
            return bytes;
        }
    }
}
