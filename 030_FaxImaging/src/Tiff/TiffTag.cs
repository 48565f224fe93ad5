namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// The TIFF 6.0 tags this library reads and copies; a directory entry whose tag is not listed here
    /// is skipped when read (TiffDirectoryEntryFactory), so it is not carried into copies. Left out are
    /// the tags that point at data blocks other than strips (tiles, free space, old-style JPEG tables),
    /// because TiffDirectory.Copy moves only the strips and their offsets would point nowhere.
    /// </summary>
    public enum TiffTag : ushort
    {
        ImageType = 0xFE,   // NewSubfileType
        SubfileType = 0xFF,
        ImageWidth = 0x100,
        ImageLength = 0x101,
        BitsPerSample = 0x102,
        Compression = 0x103,
        PhotometricInterpretation = 0x106,
        Threshholding = 0x107,
        CellWidth = 0x108,
        CellLength = 0x109,
        FillOrder = 0x10A,
        DocumentName = 0x10D,
        ImageDescription = 0x10E,
        Make = 0x10F,
        Model = 0x110,
        StripOffsets = 0x111,
        Orientation = 0x112,
        SamplesPerPixel = 0x115,
        RowsPerStrip = 0x116,
        StripByteCounts = 0x117,
        MinSampleValue = 0x118,
        MaxSampleValue = 0x119,
        XResolution = 0x11A,
        YResolution = 0x11B,
        PlanarConfiguration = 0x11C,
        PageName = 0x11D,
        XPosition = 0x11E,
        YPosition = 0x11F,
        GrayResponseUnit = 0x122,
        GrayResponseCurve = 0x123,
        T4Options = 0x124,
        T6Options = 0x125,
        ResolutionUnit = 0x128,
        PageNumber2 = 0x129,    // PageNumber: page number and page count
        TransferFunction = 0x12D,
        Software = 0x131,
        DateTime = 0x132,
        Artist = 0x13B,
        HostComputer = 0x13C,
        Predictor = 0x13D,
        WhitePoint = 0x13E,
        PrimaryChromaticities = 0x13F,
        ColorMap = 0x140,
        HalftoneHints = 0x141,
        BadFaxLines = 0x146,
        CleanFaxData = 0x147,
        ConsecutiveBadFaxLines = 0x148,
        InkSet = 0x14C,
        InkNames = 0x14D,
        NumberOfInks = 0x14E,
        DotRange = 0x150,
        TargetPrinter = 0x151,
        ExtraSamples = 0x152,
        SampleFormat = 0x153,
        SMinSampleValue = 0x154,
        SMaxSampleValue = 0x155,
        TransferRange = 0x156,
        YCbCrCoefficients = 0x211,
        YCbCrSubSampling = 0x212,
        YCbCrPositioning = 0x213,
        ReferenceBlackWhite = 0x214,
        Copyright = 0x8298
    }
}
