using System;
using System.Collections.Generic;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// TIFF directory cached information
    /// </summary>
    public class TiffDirectoryInfo
    {
        public void CheckIfInteresting(TiffDirectoryEntry entry)
        {
            switch (entry.Tag)
            {
                case 0x100:
                    imageWidthEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case 0x101:
                    imageLengthEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case 0x103:
                    compressionEntry = (TiffCompressionEntry) entry;
                    break;
                case 0x106:
                    photometricInterpretationEntry = (TiffPhotometricInterpretationEntry) entry;
                    break;
                case 0x111:
                    stripOffsetsEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case 0x116:
                    rowsPerStripEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case 0x117:
                    stripByteCountsEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case 0x11a:
                    xResolutionEntry = (TiffRationalEntry) entry;
                    break;
                case 0x11b:
                    yResolutionEntry = (TiffRationalEntry) entry;
                    break;
                case 0x128:
                    resolutionUnitEntry = (TiffResolutionUnitEntry) entry;
                    break;
                case 0x102:
                    bitsPerSampleEntry = (TiffShortEntry) entry;
                    break;
                case 0x115:
                    samplesPerPixelEntry = (TiffShortEntry) entry;
                    break;
                case 0xFE:
                    imageTypeEntry = (TiffImageTypeEntry) entry;
                    break;
                case 0x129:
                    pageNumberEntry = (TiffShortEntry) entry;
                    break;
                case 0x10A:
                    fillOrderEntry = (TiffFillOrderEntry) entry;
                    break;
                case 0x112:
                    orientationEntry = (TiffOrientationEntry) entry;
                    break;
                case 0x124:
                    t4Group3Options = (TiffLongEntry) entry;
                    break;
                case 0x125:
                    t6Group4Options = (TiffLongEntry) entry;
                    break;
                default:
                    break;
            }
        }

        TiffFlexibleUIntEntry imageWidthEntry;
        TiffFlexibleUIntEntry imageLengthEntry;
        TiffCompressionEntry compressionEntry;
        TiffPhotometricInterpretationEntry photometricInterpretationEntry;
        TiffFlexibleUIntEntry stripOffsetsEntry;
        TiffFlexibleUIntEntry rowsPerStripEntry;
        TiffFlexibleUIntEntry stripByteCountsEntry;
        TiffRationalEntry xResolutionEntry;
        TiffRationalEntry yResolutionEntry;
        TiffResolutionUnitEntry resolutionUnitEntry;
        TiffShortEntry bitsPerSampleEntry;
        TiffShortEntry samplesPerPixelEntry;
        TiffImageTypeEntry imageTypeEntry;
        TiffShortEntry pageNumberEntry;
        TiffFillOrderEntry fillOrderEntry;
        TiffOrientationEntry orientationEntry;
        TiffLongEntry t4Group3Options;
        TiffLongEntry t6Group4Options;

        public int ImageWidth
        {
            get { return (int) imageWidthEntry.Value; }
            set { imageWidthEntry.Value = (uint) value; }
        }

        public int ImageLength
        {
            get { return (int) imageLengthEntry.Value; }
            set { imageLengthEntry.Value = (uint) value; }
        }

        public TiffCompression Compression
        {
            get { return compressionEntry.Value; }
            set { compressionEntry.Value = value; }
        }

        public TiffPhotometricInterpretation PhotometricInterpretation
        {
            get { return photometricInterpretationEntry.Value; }
            set { photometricInterpretationEntry.Value = value; }
        }

        public uint RowsPerStrip
        {
            get { return rowsPerStripEntry.Value; }
            set { rowsPerStripEntry.Value = value; }
        }

        public uint TotalStrips => (uint) Math.Floor((double)(ImageLength + RowsPerStrip - 1) / RowsPerStrip);

        public List<uint> StripOffsets
        {
            get { return stripOffsetsEntry.Values; }
            set { stripOffsetsEntry.Values = value; }
        }

        public List<uint> StripByteCounts
        {
            get { return stripByteCountsEntry.Values; }
            set { stripByteCountsEntry.Values = value; }
        }

        public List<ushort> BitsPerSample
        {
            get { return bitsPerSampleEntry.Values; }
            set { bitsPerSampleEntry.Values = value; }
        }

        public ushort SamplesPerPixel
        {
            get { return samplesPerPixelEntry.Value; }
            set { samplesPerPixelEntry.Value = value; }
        }

        public TiffResolutionUnit ResolutionUnit
        {
            get { return resolutionUnitEntry.Value; }
            set { resolutionUnitEntry.Value = value; }
        }

        public TiffRational XResolution
        {
            get { return xResolutionEntry.Value; }
            set { xResolutionEntry.Value = value; }
        }

        public TiffRational YResolution
        {
            get { return yResolutionEntry.Value; }
            set { yResolutionEntry.Value = value; }
        }

        public TiffNewSubfileType ImageType
        {
            get { return imageTypeEntry.Value; }
            set { imageTypeEntry.Value = value; }
        }

        public ushort PageNumber
        {
            get { return pageNumberEntry.Values[0]; }
            set { pageNumberEntry.Values[0] = value; }
        }

        public ushort PageCount
        {
            get { return pageNumberEntry.Values[1]; }
            set { pageNumberEntry.Values[1] = value; }
        }

        public TiffFillOrder FillOrder
        {
            get { return fillOrderEntry.Value; }
            set { fillOrderEntry.Value = value; }
        }

        public TiffOrientation Orientation
        {
            get { return orientationEntry.Value; }
            set { orientationEntry.Value = value; }
        }

        public uint T4Group3Options
        {
            get { return t4Group3Options.Value; }
            set { t4Group3Options.Value = value; }
        }

        public uint T6Group4Options
        {
            get { return t6Group4Options.Value; }
            set { t6Group4Options.Value = value; }
        }
    }
}
