/*
 * Holds one TIFF image file directory as a dictionary of entries keyed by tag id, and reads,
 * writes and copies it through a TiffFile. Read parses the entry count, the entries and the
 * next-directory link, then PostRead adds default-valued entries for tags the file lacks. Every
 * Add also passes the entry to the TiffDirectoryInfo cache. Output is split into the fixed-size
 * directory block (Write), the value area (WriteValues) and the strip data, and Copy uses
 * GetWriteSize and GetWriteValuesSize to reserve room for the first two before writing strips
 * behind them. TiffDirectoryEntryFactory picks the entry class for a tag: a registered type first,
 * then built-in cases, then a class chosen by value type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Represents a TIFF 6.0 directory.
    /// </summary>
    public class TiffDirectory
    {
        /// <summary>
        /// Reads this directory from a TIFF file.
        /// </summary>
        public void Read(TiffFile file)
        {
            // Clearing the entries and replacing the cache lets one instance be reused for another
            // directory without keeping old entries or old cached references.
            entries.Clear();
            info = new TiffDirectoryInfo();

            // Checks that the position is on a word boundary, passing the message to use if it is
            // not.
            file.ShouldBeWordAligned($"Directory at offset {file.Position} is not word-aligned.");
            Offset = file.Position;
            // The count is 16-bit, so a directory holds at most 65535 entries.
            var entryCount = file.ReadUShort();
            for (var i = 0; i < entryCount; ++i)
            {
                var entry = TiffDirectoryEntry.Read(file);
                // A null result is skipped, so such an entry never reaches the dictionary or the
                // cache.
                if (entry != null)
                    Add(entry);
            }
            // Remembered so RewriteNextDirectoryOffset can later overwrite just this link in
            // place.
            offsetOfNextDirectoryOffset = file.Position;
            NextDirectoryOffset = file.ReadOffset();
            
            // Runs after every file entry is added, so Contains sees all tags present in the file.
            PostRead(file);
        }

        /// <summary>
        /// Goes through every TiffTag value missing from the directory and asks the file's factory
        /// for an entry with no file data. Only entries that have default values are added. For
        /// example, a file without BitsPerSample gets a TiffShortEntry holding {1}.
        /// </summary>
        protected virtual void PostRead(TiffFile tiff)
        {
            foreach (TiffTag tag in Enum.GetValues(typeof(TiffTag)))
            {
                if (Contains(tag)) continue;
                {
                    var entry = tiff.EntryFactory.Create((ushort)tag);
                    if (entry != null && entry.HasDefaultValue)
                        Add(entry);
                }
            }
        }

        /// <summary>
        /// Writes this directory into a TIFF file.
        /// </summary>
        public void Write(TiffFile file)
        {
            // Builds a fresh filtered and sorted list on each call.
            var entries = EntriesToWrite;
            // The entry count is written as a 16-bit value below.
            if (entries.Count > UInt16.MaxValue)
                throw new InvalidOperationException(new Localization.LocalizedString(GetType(), "TooManyDirectoryEntries", "TIFF does not support {0} directory entries.", entries.Count));
            if (!file.IsWordBoundary)
                throw new InvalidOperationException(
                    "Directory cannot be written to a non-word-aligned position.");

            // Records where this directory starts in the output file.
            Offset = file.Position;
            file.WriteUInt16((ushort) entries.Count);
            foreach (var entry in entries)
                entry.Write(file);
            // Kept so RewriteNextDirectoryOffset can patch this field after the rest of the output
            // is written.
            offsetOfNextDirectoryOffset = file.Position;
            file.WriteOffset(NextDirectoryOffset);
        }

        public long GetWriteSize()
        {
            // Counts a 2-byte entry count, 12 bytes per entry and a 4-byte next-directory link,
            // and must match what Write emits. For example, 10 entries give 2 + 120 + 4 = 126
            // bytes.
            return 2 + EntriesToWrite.Count * 12 + 4;
        }

        public void RewriteNextDirectoryOffset(TiffFile file)
        {
            // Saves the position and restores it afterwards, so the caller's write position is
            // left unchanged.
            var posSaved = file.Position;
            file.Seek(offsetOfNextDirectoryOffset);
            file.WriteOffset(NextDirectoryOffset);
            file.Seek(posSaved);
        }

        /// <summary>
        /// Reads values of all entries in the file.
        /// </summary>
        public void ReadValues(TiffFile tiff)
        {
            // Only entries that came from the file are loaded; default and added entries are
            // skipped.
            foreach (var entry in EntriesFromFile)
                entry.ReadValues(tiff);
        }

        /// <summary>
        /// Writes values of all entries in the file.
        /// </summary>
        public void WriteValues(TiffFile tiff)
        {
            if (!tiff.IsWordBoundary)
                throw new InvalidOperationException(
                    "Values cannot be written to a non-word-aligned position.");

            // Entries are written in the same sorted order as the directory block.
            foreach (var entry in EntriesToWrite)
            {
                entry.WriteValues(tiff);
                // Pads after each entry's values, so every value area starts word-aligned;
                // GetWriteValuesSize mirrors this padding.
                tiff.MoveToWordBoundary();
            }
        }

        public long GetWriteValuesSize()
        {
            // Adds the same padding WriteValues would emit after each entry, so the result equals
            // the bytes that method writes. For example, with two-byte words, sizes 3 and 6 give 3
            // + 1 = 4, then 10.
            var size = 0L;
            foreach (var entry in EntriesToWrite)
            {
                size += entry.GetWriteValuesSize();
                size += TiffFile.GetPadCountForWordAlignment(size);
            }
            return size;
        }

        /// <summary>
        /// Copies the directory and its referenced TIFF strips (data) to another TIFF file 
        /// at its current position.
        /// </summary>
        public void Copy(TiffFile source, TiffFile destination, long nextDirectoryOffset)
        {
            //  we have to load all values before we start to move the file position
            ReadValues(source);

            // Strip data and entry values are loaded before the next step, which moves the
            // destination position.
            if (!destination.IsWordBoundary)
                throw new InvalidOperationException(
                    "Destination position must be on a word boundary when copy is started.");

            //  calculate positions in the destination file
            var directoryPosition = destination.Position;
            // The layout is directory block, then value area, then strips. For example, a
            // directory at 1000 with 10 entries puts values at 1126, and if the values take 40
            // bytes the strips start at 1166.
            var valuesPosition = directoryPosition + GetWriteSize();
            var stripsPosition = valuesPosition + GetWriteValuesSize();

            //  copy data strips first
            destination.Seek(stripsPosition);
            // Yields one TiffStrip per strip index. Each strip's raw bytes are read from the
            // source and written into the destination.
            foreach (var strip in Strips())
            {
                var buffer = strip.ReadRaw(source);
                strip.WriteRaw(destination, buffer);
                // Each strip is padded so that the next one starts on a word boundary.
                destination.MoveToWordBoundary();
            }

            //  remember strip position
            var stripsEndPosition = destination.Position;

            //  go back, write values
            destination.Seek(valuesPosition);
            // Fills the value area reserved earlier between the directory block and the strips.
            WriteValues(destination);

            //  go back, write directory
            destination.Seek(directoryPosition);
            //  update offsets
            NextDirectoryOffset = nextDirectoryOffset;
            // Write checks alignment again and sets Offset to directoryPosition.
            Write(destination);

            //  finish
            destination.Seek(stripsEndPosition);
        }

        /// <summary>
        /// Orders entries by ascending tag id. Both tags are promoted to int, so the subtraction
        /// cannot overflow; tags 256 and 259 give -3.
        /// </summary>
        private static int Compare(TiffDirectoryEntry a, TiffDirectoryEntry b)
        {
            return a.Tag - b.Tag;
        }

        /// <summary>
        /// Keyed by tag id, so each tag has at most one entry.
        /// </summary>
        private readonly Dictionary<ushort, TiffDirectoryEntry> entries = new Dictionary<ushort, TiffDirectoryEntry>();

        /// <summary>
        /// Replaced on every Read so that it holds no references to entries from an earlier
        /// directory.
        /// </summary>
        private TiffDirectoryInfo info = new TiffDirectoryInfo();

        private long offsetOfNextDirectoryOffset;

        /// <summary>
        /// Both indexers throw InvalidOperationException for a missing tag, so check with Contains
        /// first when the tag may be absent.
        /// </summary>
        public TiffDirectoryEntry this[TiffTag tag] => this[(ushort) tag];

        /// <exception cref="InvalidOperationException"></exception>
        public TiffDirectoryEntry this[ushort tagId]
        {
            get
            {
                TiffDirectoryEntry entry;
                if (entries.TryGetValue(tagId, out entry))
                    return entry;
                throw new InvalidOperationException(string.Format("Tag of type {0} does not exist.", tagId));
            }
        }

        /// <summary>
        /// By default an entry with the same tag is replaced. With ignoreIfAlreadyExists, the
        /// existing entry is returned and neither the dictionary nor the cache changes.
        /// </summary>
        public TiffDirectoryEntry Add(TiffDirectoryEntry entry, bool ignoreIfAlreadyExists = false)
        {
            if (ignoreIfAlreadyExists && Contains(entry.Tag))
                return this[entry.Tag];
            entries[entry.Tag] = entry;
            // Every stored entry updates the cache, so cached references follow the latest entry
            // for each tag.
            info.CheckIfInteresting(entry);
            return entry;
        }

        public bool Contains(TiffTag tag)
        {
            return Contains((ushort) tag);
        }

        public bool Contains(ushort tag)
        {
            return entries.ContainsKey(tag);
        }

        public List<TiffDirectoryEntry> EntriesToWrite
        {
            get
            {
                // Only entries flagged ShouldWrite or MustWrite are included.
                var list = entries.Values.Where(entry => entry.ShouldWrite || entry.MustWrite).ToList();
                //  needed by TIFF spec for a fast-reading hint
                list.Sort(Compare);
                return list;
            }
        }

        /// <summary>
        /// Evaluated lazily against the current dictionary on each enumeration.
        /// </summary>
        public IEnumerable<TiffDirectoryEntry> EntriesFromFile => entries.Values.Where(entry => entry.IsFromFile);

        public long NextDirectoryOffset { get; set; }

        public long Offset { get; private set; }

        /// <summary>
        /// Cache for interesting TIFF directory entries that are needed very often.
        /// </summary>
        public TiffDirectoryInfo Info => info;

        /// <summary>
        /// Strip count comes from ImageLength and RowsPerStrip in the cache, so both entries must
        /// be present.
        /// </summary>
        private IEnumerable<TiffStrip> Strips()
        {
            for (var strip = 0; strip < info.TotalStrips; ++strip)
                yield return new TiffStrip(this, strip);
        }
    }

    /// <summary>
    /// Maps tag ids to directory entry classes and builds entries either from file data or with no
    /// file data.
    /// </summary>
    public class TiffDirectoryEntryFactory
    {
        private readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();

        /// <summary>
        /// Registers a new directory entry type.
        /// </summary>
        public void Register(TiffTag tag, Type type)
        {
            Register((ushort)tag, type);
        }

        /// <summary>
        /// Registers a new directory entry type.
        /// </summary>
        public void Register(ushort tagId, Type type)
        {
            // IsSubclassOf is false for TiffDirectoryEntry itself, so only derived types are
            // accepted. Registering a tag again replaces the earlier type.
            if (!type.IsSubclassOf(typeof(TiffDirectoryEntry)))
                throw new InvalidOperationException(
                    new Localization.LocalizedString(GetType(), "WrongType",
                        "Entry type must be derived from TiffDirectoryEntry."));
            types[tagId] = type;
        }

        /// <summary>
        /// Passes null for all file arguments, which is how PostRead asks for entries that exist
        /// only for their defaults.
        /// </summary>
        public TiffDirectoryEntry Create(ushort tag) => PrivateCreate(tag);

        /// <summary>
        /// Creates a new TIFF file directory entry object related to the specified tag id and file position
        /// </summary>
        /// <param name="tag">Id of TIFF file directory entry</param>
        /// <param name="valueType">Value type of the entry</param>
        /// <param name="count">Number of entry values</param>
        /// <param name="valueOffset">Location of the value inside file</param>
        /// <param name="offset">Directory entry position inside file (in bytes)</param>
        public TiffDirectoryEntry Create(ushort tag, ushort valueType, uint count, uint valueOffset, long offset) =>
            PrivateCreate(tag, valueType, count, valueOffset, offset);

        private TiffDirectoryEntry PrivateCreate(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
        {
            Type type;
            //  got specialized type?
            if (types.TryGetValue(tag, out type))
            {
                // A registered type is built through a public constructor whose first five
                // parameter types are exactly (ushort, ushort?, uint?, uint?, long?) and whose
                // remaining parameters are all optional. Those extra parameters get their declared
                // defaults. TiffAsciiEntry's constructor has this shape.
                var fileArgs = new object[] { tag, valueType, count, valueOffset, offset };
                var fileArgTypes = new[] { typeof(ushort), typeof(ushort?), typeof(uint?), typeof(uint?), typeof(long?) };
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length >= fileArgs.Length
                    && c.GetParameters().Take(fileArgs.Length).Select(p => p.ParameterType).SequenceEqual(fileArgTypes)
                    && c.GetParameters().Skip(fileArgs.Length).All(p => p.IsOptional));
                if (ctor != null)
                    return (TiffDirectoryEntry) ctor.Invoke(fileArgs.Concat(ctor.GetParameters().Skip(fileArgs.Length).Select(p => p.DefaultValue)).ToArray());
                // With no matching constructor, the parameterless one is used, so the file
                // arguments are dropped; Activator throws MissingMethodException if the type has
                // none.
                return (TiffDirectoryEntry) Activator.CreateInstance(type);
            }

            // Built-in cases; several supply default values, which lets PostRead add them when the
            // file lacks the tag.
            switch (tag)
            {
                case (ushort)TiffTag.ImageType:
                    return new TiffImageTypeEntry(tag, valueType, count, valueOffset, offset);
                case (ushort)TiffTag.BitsPerSample:
                    return new TiffShortEntry(tag, valueType, count, valueOffset, offset, 
                        new ushort [] { 1 });
                case (ushort)TiffTag.Compression:
                    return new TiffCompressionEntry(tag, valueType, count, valueOffset, offset);
                case (ushort)TiffTag.PhotometricInterpretation:
                    return new TiffPhotometricInterpretationEntry(tag, valueType, count, valueOffset,
                        offset);
                case (ushort)TiffTag.FillOrder:
                    return new TiffFillOrderEntry(tag, valueType, count, valueOffset, offset);
                case (ushort)TiffTag.StripOffsets:
                    // Long is passed as the value type, and the type read from the file is passed
                    // separately as fileValueType.
                    return new TiffFlexibleUIntEntry(tag, TiffValueType.Long, count, valueOffset, offset, fileValueType: valueType);
                case (ushort)TiffTag.Orientation:
                    return new TiffOrientationEntry(tag, valueType, count, valueOffset, offset);
                case (ushort)TiffTag.SamplesPerPixel:
                    return new TiffShortEntry(tag, valueType, count, valueOffset, offset,
                        new ushort[] { 1 });
                case (ushort)TiffTag.RowsPerStrip:
                    // The default RowsPerStrip of uint.MaxValue makes TotalStrips equal 1 for any
                    // positive image length.
                    return new TiffFlexibleUIntEntry(tag, TiffValueType.Long, count, valueOffset, offset,
                        new uint[] { uint.MaxValue }, valueType);
                case (ushort)TiffTag.StripByteCounts:
                    return new TiffFlexibleUIntEntry(tag, TiffValueType.Long, count, valueOffset, offset, fileValueType: valueType);
                case (ushort)TiffTag.PlanarConfiguration:
                    return new TiffShortEntry(tag, valueType, count, valueOffset, offset,
                        new ushort[] { 1 });
                case (ushort)TiffTag.T4Options:
                    return new TiffLongEntry(tag, valueType, count, valueOffset, offset,
                        new uint[] { 0 });
                case (ushort)TiffTag.T6Options:
                    return new TiffLongEntry(tag, valueType, count, valueOffset, offset,
                        new uint[] { 0 });

                case (ushort)TiffTag.ResolutionUnit:
                    return new TiffResolutionUnitEntry(tag, valueType, count, valueOffset, offset);
                case (ushort)TiffTag.PageNumber2:
                    // The default holds two values, matching PageNumber and PageCount in
                    // TiffDirectoryInfo.
                    return new TiffShortEntry(tag, valueType, count, valueOffset, offset,
                        new ushort[] { 0, 0 });
                case (ushort)TiffTag.Predictor:
                    return new TiffShortEntry(tag, valueType, count, valueOffset, offset,
                        new ushort[] { 1 });
                // Reached only with a value type from the file and a tag defined in TiffTag, so
                // Create(ushort) and unknown tags get null here. Any value type without a case
                // below also gives null.
                default:
                    //  try polymorphic default type
                    if (valueType.HasValue && Enum.IsDefined(typeof(TiffTag), tag))
                        switch (valueType.Value)
                        {
                            case TiffValueType.Ascii:
                                return new TiffAsciiEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.Byte:
                            case TiffValueType.Short:
                            case TiffValueType.Long:
                                return new TiffFlexibleUIntEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.Rational:
                                return new TiffRationalEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.SByte:
                            case TiffValueType.SShort:
                            case TiffValueType.SLong:
                                return new TiffFlexibleSIntEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.SRational:
                                return new TiffSRationalEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.Float:
                                return new TiffFloatEntry(tag, valueType, count, valueOffset, offset);
                            case TiffValueType.Double:
                                return new TiffDoubleEntry(tag, valueType, count, valueOffset, offset);
                        }
                    return null;
            }
        }
    }
}
