/*
 * Gives typed access to the important entries of one directory. CheckIfInteresting keeps a
 * reference to each entry as it is added, and every property reads or writes that entry's Values,
 * so a setter changes the entry that the directory will write. A property whose tag has not been
 * added still has a null field and fails when used.
 */
using System;
using System.Collections.Generic;

namespace Fax.Imaging.Tiff
{
   public class TiffDirectoryInfo
   {
      /// <summary>
      /// Called from TiffDirectory.Add for each entry, so a later entry with the same tag replaces
      /// the reference. Each cast throws when the entry is of another class, for example a
      /// registered type for ImageWidth that does not derive from TiffFlexibleUIntEntry.
      /// </summary>
      public void CheckIfInteresting(TiffDirectoryEntry entry)
      {
         switch (entry.Tag) {
            case (ushort)TiffTag.ImageWidth:
               this.imageWidthEntry = (TiffFlexibleUIntEntry)entry;
               break;
            case (ushort)TiffTag.ImageLength:
               this.imageLengthEntry = (TiffFlexibleUIntEntry)entry;
               break;
            case (ushort)TiffTag.Compression:
               this.compressionEntry = (TiffCompressionEntry)entry;
               break;
            case (ushort)TiffTag.PhotometricInterpretation:
               this.photometricInterpretationEntry = (TiffPhotometricInterpretationEntry)entry;
               break;
            case (ushort)TiffTag.StripOffsets:
               this.stripOffsetsEntry = (TiffFlexibleUIntEntry)entry;
               break;
            case (ushort)TiffTag.RowsPerStrip:
               this.rowsPerStripEntry = (TiffFlexibleUIntEntry)entry;
               break;
            case (ushort)TiffTag.StripByteCounts:
               this.stripByteCountsEntry = (TiffFlexibleUIntEntry)entry;
               break;
            case (ushort)TiffTag.XResolution:
               this.xResolutionEntry = (TiffRationalEntry)entry;
               break;
            case (ushort)TiffTag.YResolution:
               this.yResolutionEntry = (TiffRationalEntry)entry;
               break;
            case (ushort)TiffTag.ResolutionUnit:
               this.resolutionUnitEntry = (TiffResolutionUnitEntry)entry;
               break;
            case (ushort)TiffTag.BitsPerSample:
               this.bitsPerSampleEntry = (TiffShortEntry)entry;
               break;
            case (ushort)TiffTag.SamplesPerPixel:
               this.samplesPerPixelEntry = (TiffShortEntry)entry;
               break;
            case (ushort)TiffTag.ImageType:
               this.imageTypeEntry = (TiffImageTypeEntry)entry;
               break;
            case (ushort)TiffTag.PageNumber2:
               this.pageNumberEntry = (TiffShortEntry)entry;
               break;
            case (ushort)TiffTag.FillOrder:
               this.fillOrderEntry = (TiffFillOrderEntry)entry;
               break;
            case (ushort)TiffTag.Orientation:
               this.orientationEntry = (TiffOrientationEntry)entry;
               break;
            case (ushort)TiffTag.T4Options:
               this.t4Group3Options = (TiffLongEntry)entry;
               break;
            case (ushort)TiffTag.T6Options:
               this.t6Group4Options = (TiffLongEntry)entry;
               break;
         }
      }

      public int ImageWidth
      {
         get
         {
            return (int)this.imageWidthEntry.Value;
         }
         set
         {
            this.imageWidthEntry.Value = (uint)value;
         }
      }

      public int ImageLength
      {
         get
         {
            return (int)this.imageLengthEntry.Value;
         }
         set
         {
            this.imageLengthEntry.Value = (uint)value;
         }
      }

      public TiffCompression Compression
      {
         get
         {
            return this.compressionEntry.Value;
         }
         set
         {
            this.compressionEntry.Value = value;
         }
      }

      public TiffPhotometricInterpretation PhotometricInterpretation
      {
         get
         {
            return this.photometricInterpretationEntry.Value;
         }
         set
         {
            this.photometricInterpretationEntry.Value = value;
         }
      }

      public uint RowsPerStrip
      {
         get
         {
            return this.rowsPerStripEntry.Value;
         }
         set
         {
            this.rowsPerStripEntry.Value = value;
         }
      }

      /// <summary>
      /// Computes a ceiling division in double, so the sum cannot overflow uint. For example,
      /// ImageLength 1000 and RowsPerStrip 256 give floor(1255 / 256) = 4.
      /// </summary>
      public uint TotalStrips
      {
         get
         {
            // number of whole strips, plus one for the remainder
            double actualStrips = (double)this.ImageLength + (double)this.RowsPerStrip - 1;
            return (uint)Math.Floor(actualStrips / this.RowsPerStrip);
         }
      }

      /// <summary>
      /// Returns the entry's own list, so changing the result changes the entry directly.
      /// </summary>
      public List<uint> StripOffsets
      {
         get
         {
            return this.stripOffsetsEntry.Values;
         }
         set
         {
            this.stripOffsetsEntry.Values = value;
         }
      }

      public List<uint> StripByteCounts
      {
         get
         {
            return this.stripByteCountsEntry.Values;
         }
         set
         {
            this.stripByteCountsEntry.Values = value;
         }
      }

      /// <summary>
      /// The setter swaps the whole list, which may hold one value per sample.
      /// </summary>
      public List<ushort> BitsPerSample
      {
         get
         {
            return this.bitsPerSampleEntry.Values;
         }
         set
         {
            this.bitsPerSampleEntry.Values = value;
         }
      }

      /// <summary>
      /// Setting this replaces the entry's list with one value.
      /// </summary>
      public ushort SamplesPerPixel
      {
         get
         {
            return this.samplesPerPixelEntry.Value;
         }
         set
         {
            this.samplesPerPixelEntry.Value = value;
         }
      }

      public TiffResolutionUnit ResolutionUnit
      {
         get
         {
            return this.resolutionUnitEntry.Value;
         }
         set
         {
            this.resolutionUnitEntry.Value = value;
         }
      }

      public TiffRational XResolution
      {
         get
         {
            return this.xResolutionEntry.Value;
         }
         set
         {
            this.xResolutionEntry.Value = value;
         }
      }

      public TiffRational YResolution
      {
         get
         {
            return this.yResolutionEntry.Value;
         }
         set
         {
            this.yResolutionEntry.Value = value;
         }
      }

      public TiffNewSubfileType ImageType
      {
         get
         {
            return this.imageTypeEntry.Value;
         }
         set
         {
            this.imageTypeEntry.Value = value;
         }
      }

      /// <summary>
      /// PageNumber is index 0 and PageCount is index 1 of the PageNumber2 entry. The setters
      /// change the element in place, so the list must already hold two values, as the factory
      /// default {0, 0} does.
      /// </summary>
      public ushort PageNumber
      {
         get
         {
            return this.pageNumberEntry.Values[0];
         }
         set
         {
            this.pageNumberEntry.Values[0] = value;
         }
      }

      public ushort PageCount
      {
         get
         {
            return this.pageNumberEntry.Values[1];
         }
         set
         {
            this.pageNumberEntry.Values[1] = value;
         }
      }

      public TiffFillOrder FillOrder
      {
         get
         {
            return this.fillOrderEntry.Value;
         }
         set
         {
            this.fillOrderEntry.Value = value;
         }
      }

      public TiffOrientation Orientation
      {
         get
         {
            return this.orientationEntry.Value;
         }
         set
         {
            this.orientationEntry.Value = value;
         }
      }

      /// <summary>
      /// With the factory's entries, the T4 and T6 options default to 0 when the file lacks them.
      /// </summary>
      public uint T4Group3Options
      {
         get
         {
            return this.t4Group3Options.Value;
         }
         set
         {
            this.t4Group3Options.Value = value;
         }
      }

      public uint T6Group4Options
      {
         get
         {
            return this.t6Group4Options.Value;
         }
         set
         {
            this.t6Group4Options.Value = value;
         }
      }

      #region Interesting Directory Entries

      /// <summary>
      /// Each field stays null until an entry with the matching tag is added.
      /// </summary>
      private TiffFlexibleUIntEntry imageWidthEntry;
      private TiffFlexibleUIntEntry imageLengthEntry;

      private TiffCompressionEntry compressionEntry;

      private TiffPhotometricInterpretationEntry photometricInterpretationEntry;

      private TiffFlexibleUIntEntry stripOffsetsEntry;
      private TiffFlexibleUIntEntry rowsPerStripEntry;
      private TiffFlexibleUIntEntry stripByteCountsEntry;

      private TiffRationalEntry xResolutionEntry;
      private TiffRationalEntry yResolutionEntry;
      private TiffResolutionUnitEntry resolutionUnitEntry;

      private TiffShortEntry bitsPerSampleEntry;
      private TiffShortEntry samplesPerPixelEntry;

      private TiffImageTypeEntry imageTypeEntry;

      private TiffShortEntry pageNumberEntry;

      private TiffFillOrderEntry fillOrderEntry;

      private TiffOrientationEntry orientationEntry;

      private TiffLongEntry t4Group3Options;
      private TiffLongEntry t6Group4Options;

      #endregion
   }
}
