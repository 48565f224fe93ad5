/*
 * Stores a TIFF directory entry whose values are members of the enum TEnum, kept on disk as 8-,
 * 16- or 32-bit unsigned integers. The base entry class calls BytesToValues to decode raw value
 * bytes and ValuesToBytes to encode values, passing the file's byte order each time. It uses
 * AreSame to compare two values. The constructor limits the storage type to those three widths, so
 * the conversion methods handle only those cases.
 */
namespace Fax.Imaging.Tiff
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Fax.IO;

    public class TiffEnumEntry<TEnum> : TiffDirectoryEntry<TEnum>
        where TEnum : struct
    {
        /// <summary>
        /// Throws ArgumentOutOfRangeException for any storage type other than Byte, UShort or UInt.
        /// UShort is the default when none is given.
        /// </summary>
        public TiffEnumEntry(ushort tag, ushort valueType = TiffValueType.UShort, uint? count = null, uint? valueOffset = null, long? offset = null, TEnum[] defaultValues = null)
            : base(tag, valueType, count, valueOffset, offset, defaultValues)
        {
            switch (valueType)
            {
                case TiffValueType.Byte:
                case TiffValueType.UShort:
                case TiffValueType.UInt:    // ok
                    break;

                default:
                    throw new ArgumentOutOfRangeException("valueType");
            }
        }

        /// <summary>
        /// object.Equals boxes both values and compares them by value, because == is not available
        /// on an unconstrained struct type parameter.
        /// </summary>
        protected override bool AreSame(TEnum a, TEnum b) => object.Equals(a, b);

        protected override List<TEnum> BytesToValues(byte[] bytes, Fax.IO.Endian endianess)
        {
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    // Enum.ToObject turns each stored integer into a TEnum, so a number with no
                    // named member still becomes a TEnum that holds that number.
                    return bytes.Select(i => (TEnum) Enum.ToObject(typeof(TEnum), i)).ToList();

                case TiffValueType.UShort:
                    return EndianHelper.BytesToUShorts(bytes, endianess).Select(i => (TEnum) Enum.ToObject(typeof(TEnum), i)).ToList();

                case TiffValueType.UInt:
                    return EndianHelper.BytesToUInts(bytes, endianess).Select(i => (TEnum) Enum.ToObject(typeof(TEnum), i)).ToList();

                default:
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "UnsupportedValueType1", "Value type {0} is not supported.", ValueType));
            }
        }

        protected override byte[] ValuesToBytes(IList<TEnum> values, Fax.IO.Endian endianess)
        {
            // The buffer is sized for the UShort and UInt cases, which fill it in place. The Byte
            // case replaces it with a newly built array.
            var bytes = new byte[values.Count * BytesPerValue];
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    bytes = values.Select(i => (byte) (object) i).ToArray();
                    break;

                case TiffValueType.UShort:
                    EndianHelper.ToBytes(
                        values.Select(i => (ushort) (object) i).ToArray(),
                        0, values.Count,
                        ref bytes, 0,
                        endianess);
                    break;

                case TiffValueType.UInt:
                    EndianHelper.ToBytes(
                        values.Select(i => (uint) (object) i).ToArray(),
                        0, values.Count,
                        ref bytes, 0,
                        endianess);
                    break;

                default:
                    throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "UnsupportedValueType2", "Value type {0} is not supported.", ValueType));
            }
            return bytes;
        }
    }
}
