/*
 * Keeps typed references to the directory entries read most often and exposes their values as
 * properties. TiffDirectory.Add passes every added entry to CheckIfInteresting, which stores it in
 * the field chosen by its tag, so a later entry with the same tag replaces the reference.
 * Properties read and write through the referenced entry, so changes appear in the directory's own
 * entry. A property whose entry was never added throws NullReferenceException.
 */
using System;
using System.Collections.Generic;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// TIFF directory cached information
    /// </summary>
    public class TiffDirectoryInfo
    {
        /// <summary>
        /// The casts throw InvalidCastException if the entry for a tag is not the expected class,
        /// for example a factory-registered type for Compression that does not derive from
        /// TiffCompressionEntry. Tags not listed are ignored.
        /// </summary>
        public void CheckIfInteresting(TiffDirectoryEntry entry)
        {
            switch (entry.Tag)
            {
                // ImageWidth and ImageLength have no factory case, so they come through the
                // value-type fallback; Short or Long data gives a TiffFlexibleUIntEntry, but a
                // Rational value type would fail this cast.
                case (ushort)TiffTag.ImageWidth:
                    imageWidthEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case (ushort)TiffTag.ImageLength:
                    imageLengthEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case (ushort)TiffTag.Compression:
                    compressionEntry = (TiffCompressionEntry) entry;
                    break;
                case (ushort)TiffTag.PhotometricInterpretation:
                    photometricInterpretationEntry = (TiffPhotometricInterpretationEntry) entry;
                    break;
                case (ushort)TiffTag.StripOffsets:
                    stripOffsetsEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case (ushort)TiffTag.RowsPerStrip:
                    rowsPerStripEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case (ushort)TiffTag.StripByteCounts:
                    stripByteCountsEntry = (TiffFlexibleUIntEntry) entry;
                    break;
                case (ushort)TiffTag.XResolution:
                    xResolutionEntry = (TiffRationalEntry) entry;
                    break;
                case (ushort)TiffTag.YResolution:
                    yResolutionEntry = (TiffRationalEntry) entry;
                    break;
                case (ushort)TiffTag.ResolutionUnit:
                    resolutionUnitEntry = (TiffResolutionUnitEntry) entry;
                    break;
                case (ushort)TiffTag.BitsPerSample:
                    bitsPerSampleEntry = (TiffShortEntry) entry;
                    break;
                case (ushort)TiffTag.SamplesPerPixel:
                    samplesPerPixelEntry = (TiffShortEntry) entry;
                    break;
                case (ushort)TiffTag.ImageType:
                    imageTypeEntry = (TiffImageTypeEntry) entry;
                    break;
                // PageNumber and PageCount both read and write this one two-valued entry.
                case (ushort)TiffTag.PageNumber2:
                    pageNumberEntry = (TiffShortEntry) entry;
                    break;
                case (ushort)TiffTag.FillOrder:
                    fillOrderEntry = (TiffFillOrderEntry) entry;
                    break;
                case (ushort)TiffTag.Orientation:
                    orientationEntry = (TiffOrientationEntry) entry;
                    break;
                case (ushort)TiffTag.T4Options:
                    t4Group3Options = (TiffLongEntry) entry;
                    break;
                case (ushort)TiffTag.T6Options:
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
            // The uint is cast to int, so in an unchecked context widths above int.MaxValue come
            // out negative.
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

        /// <summary>
        /// This is ceiling division. ImageLength 1000 with RowsPerStrip 300 gives 1299 / 300 =
        /// 4.33, floored to 4. int plus uint is computed as long, so a RowsPerStrip of
        /// uint.MaxValue does not wrap.
        /// </summary>
        public uint TotalStrips => (uint) Math.Floor((double)(ImageLength + RowsPerStrip - 1) / RowsPerStrip);

        public List<uint> StripOffsets
        {
            // The entry's own list is returned, so changing it changes the entry directly.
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
            // Index 0 of the entry's values; the setter changes the list in place and throws if
            // the list is too short.
            get { return pageNumberEntry.Values[0]; }
            set { pageNumberEntry.Values[0] = value; }
        }

        public ushort PageCount
        {
            // Index 1 of the same values list used by PageNumber.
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
