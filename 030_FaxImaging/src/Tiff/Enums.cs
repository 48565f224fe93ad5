/*
 * Typed TIFF tag values. Each number is the code stored in the file, so members must not be
 * renumbered. The ushort and uint bases match the 16-bit and 32-bit tag field sizes. TiffFileMode
 * alone is a plain open mode and not a tag value.
 */
namespace Fax.Imaging.Tiff
{
    using System;

    public enum TiffFileMode
    {
        Read,
        Create,
        Modify
    }

    public enum TiffOrientation : ushort
    {
        Normal = 1,
        HorizontalFlip = 2,
        Rotate180 = 3,
        VerticalFlip = 4,
        Rotate90LeftPlusVerticalFlip = 5,
        Rotate90Right = 6,
        Rotate90RightPlusVerticalFlip = 7,
        Rotate90Left = 8
    }

    public enum TiffCompression : ushort
    {
        None = 1,
        Ccitt1D = 2,
        T4Encoding = 3,
        T6Encoding = 4,
        Lzw = 5,
        Jpeg = 6,
        PackBits = 32773
    }

    public enum TiffResolutionUnit : ushort
    {
        None = 1,
        Inch = 2,
        Centimeter = 3
    }

    /// <summary>
    /// These combine as flags: a reduced-resolution page of a multipage file is 0x1 | 0x2 = 0x3.
    /// </summary>
    [Flags]
    public enum TiffNewSubfileType : uint
    {
        None = 0x0,
        ReducedResolutionImage = 0x1,
        OnePageOfMany = 0x2,
        TransparencyMask = 0x4
    }

    public enum TiffFillOrder : ushort
    {
        /// <summary>
        /// TIFF defines only 1 and 2 here. Invalid = 0 gives default(TiffFillOrder) a distinct
        /// name.
        /// </summary>
        Invalid = 0,
        LowestColumnInHighestBit = 1,
        LowestColumnInLowestBit = 2
    }

    public enum TiffCleanFaxDataStatus : ushort
    {
        None = 0,
        ContainsRegeneratedLines,
        ContainsBadLines
    }

    /// <summary>
    /// TIFF PhotometricInterpretation codes; fax pages are WhiteIsZero or BlackIsZero.
    /// </summary>
    public enum TiffPhotometricInterpretation : ushort
    {
        WhiteIsZero = 0,
        BlackIsZero = 1,
        Rgb = 2,
        Palette = 3,
        TransparencyMask = 4,
        Separated = 5,
        YCbCr = 6,
        CieLab = 8
    }
}
