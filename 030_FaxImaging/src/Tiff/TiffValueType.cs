namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// TIFF 6.0 field types, as the 16-bit codes stored in a directory entry (TiffDirectoryEntry.ValueType).
    /// </summary>
    public static class TiffValueType
    {
        public const ushort Byte = 1;
        public const ushort Ascii = 2;
        public const ushort Short = 3;
        public const ushort Long = 4;
        public const ushort Rational = 5;
        public const ushort SByte = 6;
        public const ushort Undefined = 7;
        public const ushort SShort = 8;
        public const ushort SLong = 9;
        public const ushort SRational = 10;
        public const ushort Float = 11;
        public const ushort Double = 12;
    }

    /// <summary>
    /// TIFF 6.0 constants: field type codes, the 4 bytes of the value/offset field that hold a value
    /// in place, and tag ids as GDI+ PropertyItem ids.
    /// </summary>
    public static class TiffConstants
    {
        public const ushort TIFF_BYTE = TiffValueType.Byte;
        public const ushort TIFF_ASCII_NULL_TERM = TiffValueType.Ascii;
        public const ushort TIFF_SHORT = TiffValueType.Short;
        public const ushort TIFF_LONG = TiffValueType.Long;
        public const ushort TIFF_RATIONAL = TiffValueType.Rational;
        public const ushort TIFF_2S_COMPLEMENT = TiffValueType.SByte;
        public const ushort TIFF_UNDEFINED = TiffValueType.Undefined;
        public const ushort TIFF_2S_COMPLEMENT_SHORT = TiffValueType.SShort;
        public const ushort TIFF_2S_COMPLEMENT_LONG = TiffValueType.SLong;
        public const ushort TIFF_2S_COMPLEMENT_RATIONAL = TiffValueType.SRational;
        public const ushort TIFF_FLOAT = TiffValueType.Float;
        public const ushort TIFF_DOUBLE = TiffValueType.Double;

        public const int MAX_EMBEDDED_VALUE = 4;

        public const int TAG_COMPRESSION = (int)TiffTag.Compression;
        public const int TAG_T4OPTIONS = (int)TiffTag.T4Options;
    }
}
