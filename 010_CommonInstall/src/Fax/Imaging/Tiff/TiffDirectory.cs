/*
 * Reads, writes and copies one TIFF directory: an entry count, the entry records sorted by tag,
 * and the offset of the next directory. Entries are kept in a dictionary keyed by tag, and each
 * Add also passes the entry to a TiffDirectoryInfo for typed access. Reading happens in two steps:
 * Read parses the records, then ReadValues loads the values of entries that came from the file.
 * Writing also happens in two steps, Write and WriteValues, and Copy arranges both around the
 * strip data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
   public class TiffDirectory
   {
      /// <summary>
      /// The file must be positioned at the start of the directory. Earlier entries and cached info
      /// are discarded first, so one instance can be reused for several directories.
      /// </summary>
      public void Read(TiffFile file)
      {
         this.entries.Clear();

         this.info = new TiffDirectoryInfo();

         file.ShouldBeWordAligned(string.Format("Directory at offset {0} is not word-aligned.", file.Position));

         this.Offset = file.Position;

         ushort entryCount = file.ReadUShort();

         for (int i = 0; i < entryCount; i++) {
            TiffDirectoryEntry entry = TiffDirectoryEntry.Read(file);
            // Records for which Read gives back null are dropped and take no slot in the
            // dictionary.
            if (entry != null) {
               this.Add(entry);
            }
         }

         // This position is kept so that RewriteNextDirectoryOffset can patch the link later
         // without rewriting the whole directory.
         this.offsetOfNextDirectoryOffset = file.Position;

         this.NextDirectoryOffset = file.ReadOffset();

         PostRead(file);
      }

      /// <summary>
      /// Every known tag that is missing gets the factory's entry for it, but only when that entry
      /// carries defaults; for example, SamplesPerPixel is built with a default array of one value.
      /// </summary>
      protected virtual void PostRead(TiffFile tiff)
      {
         foreach (TiffTag tag in Enum.GetValues(typeof(TiffTag))) {
            if (!this.Contains(tag)) {
               TiffDirectoryEntry entry = tiff.EntryFactory.Create((ushort)tag);
               if (entry != null && entry.HasDefaultValue) {
                  this.Add(entry);
               }
            }
         }
      }

      /// <summary>
      /// Only the 12-byte records and the next offset are written here. NextDirectoryOffset must be
      /// set beforehand, and values that live outside the records need a separate WriteValues call.
      /// </summary>
      public void Write(TiffFile file)
      {
         var entriesToWrite = this.EntriesToWrite;

         // The count field holds 16 bits, so more than 65535 entries cannot be represented.
         if (entriesToWrite.Count > ushort.MaxValue) {
            throw new InvalidOperationException((string)new LocalizedString(GetType(), "TooManyDirectoryEntries", "TIFF does not support {0} directory entries.", new object[] { entriesToWrite.Count }));
         }

         if (!file.IsWordBoundary) {
            throw new InvalidOperationException("Directory cannot be written to a non-word-aligned position.");
         }

         this.Offset = file.Position;

         file.WriteUInt16((ushort)entriesToWrite.Count);

         foreach (var entry in entriesToWrite) {
            entry.Write(file);
         }

         this.offsetOfNextDirectoryOffset = file.Position;

         file.WriteOffset(this.NextDirectoryOffset);
      }

      public long GetWriteSize()
      {
         // entry count + 12 bytes per entry + next directory offset
         return 2 + this.EntriesToWrite.Count * 12 + sizeof(uint);
      }

      /// <summary>
      /// Valid only after Read or Write has stored the field's position. The original position is
      /// restored so a caller in the middle of writing can go on where it left off.
      /// </summary>
      public void RewriteNextDirectoryOffset(TiffFile file)
      {
         long originalPosition = file.Position;

         file.Seek(this.offsetOfNextDirectoryOffset);
         file.WriteOffset(this.NextDirectoryOffset);

         file.Seek(originalPosition);
      }

      /// <summary>
      /// Only entries marked as coming from the file are loaded; defaults added by PostRead already
      /// have values.
      /// </summary>
      public void ReadValues(TiffFile tiff)
      {
         foreach (var entry in this.EntriesFromFile) {
            entry.ReadValues(tiff);
         }
      }

      public void WriteValues(TiffFile tiff)
      {
         if (!tiff.IsWordBoundary) {
            throw new InvalidOperationException("Values cannot be written to a non-word-aligned position.");
         }

         foreach (TiffDirectoryEntry entry in this.EntriesToWrite) {
            entry.WriteValues(tiff);
            // Each entry's values are padded to a word boundary, and GetWriteValuesSize must
            // follow the same padding to stay in step.
            tiff.MoveToWordBoundary();
         }
      }

      public long GetWriteValuesSize()
      {
         long total = 0;

         foreach (var entry in this.EntriesToWrite) {
            total += entry.GetWriteValuesSize();
            // Padding is computed on the running total rather than on the absolute position. This
            // matches WriteValues because that method requires a word-aligned start; for example,
            // sizes 5 and 4 give 5 + 1 pad = 6, then 6 + 4 = 10.
            total += TiffFile.GetPadCountForWordAlignment(total);
         }

         return total;
      }

      /// <summary>
      /// The destination is laid out as directory, then values, then strips, with the positions
      /// worked out from the sizes in advance. The strips are written first, then the values, then
      /// the directory, and the call ends after the last strip so the next directory can follow
      /// there.
      /// </summary>
      public void Copy(TiffFile source, TiffFile destination, long nextDirectoryOffset)
      {
         // Values must be loaded first because both the size of the values and the strip locations
         // depend on them.
         this.ReadValues(source);

         if (!destination.IsWordBoundary) {
            throw new InvalidOperationException("Destination position must be on a word boundary when copy is started.");
         }

         long directoryOffset = destination.Position;

         long valueOffset = directoryOffset + this.GetWriteSize();

         long stripOffset = valueOffset + this.GetWriteValuesSize();

         destination.Seek(stripOffset);

         foreach (var strip in this.Strips()) {
            byte[] stripData = strip.ReadRaw(source);
            strip.WriteRaw(destination, stripData);
            destination.MoveToWordBoundary();
         }

         // This position, after the padded last strip, is where the caller can place the next
         // directory, and it is also restored at the end.
         long nextDirectoryOffsetPosition = destination.Position;

         destination.Seek(valueOffset);
         this.WriteValues(destination);

         destination.Seek(directoryOffset);
         this.NextDirectoryOffset = nextDirectoryOffset;
         this.Write(destination);

         destination.Seek(nextDirectoryOffsetPosition);
      }

      private static int Compare(TiffDirectoryEntry a, TiffDirectoryEntry b)
      {
         // The ushort tags are promoted to int, so the difference cannot overflow, and the sort is
         // ascending by tag.
         return a.Tag - b.Tag;
      }

      public TiffDirectoryEntry this[TiffTag tag]
      {
         get
         {
            return this[(ushort)tag];
         }
      }

      /// <summary>
      /// Throws when the tag is absent, so callers that are unsure should check Contains first.
      /// </summary>
      public TiffDirectoryEntry this[ushort tagId]
      {
         get
         {
            TiffDirectoryEntry entry;
            if (!this.entries.TryGetValue(tagId, out entry)) {
               throw new InvalidOperationException(string.Format("Tag of type {0} does not exist.", tagId));
            }
            return entry;
         }
      }

      /// <summary>
      /// A second entry with the same tag replaces the first unless ignoreIfAlreadyExists is set.
      /// In that case the existing entry is returned and the info is not updated.
      /// </summary>
      public TiffDirectoryEntry Add(TiffDirectoryEntry entry, bool ignoreIfAlreadyExists = false)
      {
         if (ignoreIfAlreadyExists && this.Contains(entry.Tag)) {
            return this[entry.Tag];
         }

         this.entries[entry.Tag] = entry;
         this.info.CheckIfInteresting(entry);
         return entry;
      }

      public bool Contains(TiffTag tag)
      {
         return this.Contains((ushort)tag);
      }

      public bool Contains(ushort tag)
      {
         return this.entries.ContainsKey(tag);
      }

      /// <summary>
      /// Builds a new sorted list on every access, so callers that use it more than once should
      /// keep the result.
      /// </summary>
      public List<TiffDirectoryEntry> EntriesToWrite
      {
         get
         {
            var result = this.entries.Values.Where((entry) => entry.ShouldWrite || entry.MustWrite).ToList();
            result.Sort(Compare);
            return result;
         }
      }

      public IEnumerable<TiffDirectoryEntry> EntriesFromFile
      {
         get
         {
            return this.entries.Values.Where((entry) => entry.IsFromFile);
         }
      }

      public long NextDirectoryOffset { get; set; }

      public long Offset { get; private set; }

      public TiffDirectoryInfo Info { get { return this.info; } }

      /// <summary>
      /// Because this is an iterator, the offset and count check runs on the first MoveNext rather
      /// than when Strips is called. Copy starts enumerating it before any values or the directory
      /// are written.
      /// </summary>
      private IEnumerable<TiffStrip> Strips()
      {
         uint totalStrips = this.info.TotalStrips;

         if (totalStrips > 0) {
            var stripOffsets = this.info.StripOffsets;
            var stripByteCounts = this.info.StripByteCounts;

            if (stripOffsets == null || stripByteCounts == null || stripOffsets.Count < totalStrips || stripByteCounts.Count < totalStrips) {
               throw new InvalidOperationException(string.Format("Directory at offset {0} declares {1} strips but does not provide offsets and byte counts for all of them.", this.Offset, totalStrips));
            }
         }

         for (int stripIndex = 0; stripIndex < totalStrips; stripIndex++) {
            yield return new TiffStrip(this, stripIndex);
         }
      }

      /// <summary>
      /// This field is zero until Read or Write sets it.
      /// </summary>
      private long offsetOfNextDirectoryOffset;

      private readonly Dictionary<ushort, TiffDirectoryEntry> entries = new Dictionary<ushort, TiffDirectoryEntry>();
      private TiffDirectoryInfo info = new TiffDirectoryInfo();
   }
}
