/*
 * Reads and writes the binary layout of a TIFF file over one seekable stream, using the byte order
 * held in Header for every multi-byte value. Opening in Create mode writes a fresh header at once.
 * Read and Modify modes parse the existing header first, so every later read knows the byte order.
 * Directories walks the chain of directories that starts at the header's first offset, and the
 * header, directory and entry classes parse themselves by calling back into the read and write
 * helpers here. The stream position is shared state that Seek, the readers and the writers all
 * move, so methods that work at a known offset seek first.
 */
namespace Fax.Imaging.Tiff
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Fax.IO;
    using Fax.Localization;

    public class TiffFile : IDisposable
    {
        /// <summary>
        /// True only when this object opened the stream itself from a path. Close then closes the
        /// stream; otherwise it leaves the caller's stream open.
        /// </summary>
        private readonly bool disposeStreamWhenDone;

        private readonly TiffDirectoryEntryFactory entryFactory = new TiffDirectoryEntryFactory();
        private readonly TiffImageHandlerFactory imageHandlerFactory = new TiffImageHandlerFactory();
        /// <summary>
        /// Collects non-fatal problems, such as a looping directory chain or a structure at an odd
        /// position, so that reading can carry on past them.
        /// </summary>
        private readonly List<string> warnings = new List<string>();
        private Stream stream;
        private BinaryReader reader;
        /// <summary>
        /// Created only in Create and Modify modes, so only those modes can write.
        /// </summary>
        private BinaryWriter writer;
        
        public TiffFile(string file, TiffFileMode mode = TiffFileMode.Read, Endian? endian = null)
            : this(CreateStream(file, mode), true, mode, endian)
        {
        }

        public TiffFile(Stream stream, TiffFileMode mode = TiffFileMode.Read, Endian? endian = null)
            : this(stream, false, mode, endian)
        {
        }

        private TiffFile(Stream stream, bool disposeStreamWhenDone, TiffFileMode mode, Endian? endian = null)
        {
            this.stream = stream;
            this.disposeStreamWhenDone = disposeStreamWhenDone;

            this.reader = new BinaryReader(this.stream);
            if(mode != TiffFileMode.Read) this.writer = new BinaryWriter(this.stream);

            if (mode == TiffFileMode.Create)
            {
                if (endian == null) endian = Endian.Little;        // default
                // A new file gets its header written at once with a first directory offset of 0,
                // which ValidateOffset allows. RewriteFirstDirectoryOffset can patch that field
                // once a directory has been placed.
                this.Header = new TiffHeader { Endianess = endian.Value };
                this.Header.Write(this);
            }
            else
            {
                // Header is assigned before Read because Read calls ReadUShort, which already
                // looks up Header.Endianess. The first word reads the same in either byte order,
                // and Read sets the real order before it reads the next word.
                this.Header = new TiffHeader();
                this.Header.Read(this);
            }
        }

        /// <summary>
        /// Each reader, writer and owned stream is set to null after it is released, so a second
        /// call does nothing more.
        /// </summary>
        public void Close()
        {
            if (this.reader != null)
            {
                // Closing the reader also closes the underlying stream, so it is closed only when
                // disposeStreamWhenDone is true.
                if (this.disposeStreamWhenDone) this.reader.Close();
                this.reader = null;
            }

            if (this.writer != null)
            {
                // For a caller-owned stream the writer is only flushed, so bytes buffered in the
                // writer reach the stream without the stream being closed.
                if (this.disposeStreamWhenDone) this.writer.Close(); else this.writer.Flush();
                this.writer = null;
            }

            if (this.disposeStreamWhenDone && this.stream != null)
            {
                this.stream.Close();
                this.stream = null;
            }
        }

        void IDisposable.Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Offsets are absolute, measured from the start of the stream.
        /// </summary>
        public void Seek(long offset)
        {
            this.stream.Seek(offset, SeekOrigin.Begin);
        }

        public void SeekToEnd()
        {
            this.stream.Seek(0, SeekOrigin.End);
        }

        public long Position
        {
            get { return this.stream.Position; }
        }
        
        public TiffHeader Header { get; private set; }

        /// <summary>
        /// 0 is accepted because it means "no offset", as at the end of the directory chain. Values
        /// above uint.MaxValue cannot fit the 4-byte offset field. Values from 1 to 7 would point
        /// into the 8-byte header, which holds two 2-byte words plus the 4-byte offset.
        /// </summary>
        public void ValidateOffset(long offset)
        {
            if (offset > uint.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "OffsetTooBig", "Offset cannot exceed 4GB."));
            }
            if (offset != 0L && offset < 8L)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "OffsetIntoHeader", "Offset cannot be less than 8."));
            }
        }

        public TiffDirectoryEntryFactory EntryFactory
        {
            get { return this.entryFactory; }
        }

        public TiffImageHandlerFactory ImageHandlerFactory
        {
            get { return this.imageHandlerFactory; }
        }

        /// <summary>
        /// Reads lazily, so each directory is read only when the enumerator reaches it. For
        /// example, a chain of offsets 8, 200, 8 yields the directories at 8 and 200, then adds a
        /// warning and stops instead of looping forever.
        /// </summary>
        public IEnumerable<TiffDirectory> Directories()
        {
            var offset = this.Header.FirstDirectoryOffset;
            var visitedOffsets = new HashSet<long>();
            while (offset != 0)
            {
                if (!visitedOffsets.Add(offset))
                {
                    this.Warnings.Add("Directory chain refers back to a directory that was already read.");
                    yield break;
                }
                var directory = this.ReadDirectory(offset);
                // The next offset is held in a local before yielding, and ReadDirectory seeks
                // afresh, so the walk does not depend on where the caller leaves the stream
                // between iterations.
                offset = directory.NextDirectoryOffset;
                yield return directory;
            }
        }

        /// <summary>
        /// Seeks first, so TiffDirectory.Read starts at directoryOffset whatever the current
        /// position. Afterwards the position is wherever Read leaves it.
        /// </summary>
        public TiffDirectory ReadDirectory(long directoryOffset)
        {
            this.Seek(directoryOffset);
            var directory = new TiffDirectory();
            directory.Read(this);
            return directory;
        }

        public long ReadOffset()
        {
            var offset = this.ReadUInt();
            this.ValidateOffset(offset);
            return offset;
        }

        /// <summary>
        /// Each single-value reader goes through ReadBlock with a count of 1, so hitting the end of
        /// the file throws instead of returning partial data.
        /// </summary>
        public byte ReadByte()
        {
            var bytes = this.ReadBlock(1, 1);
            return bytes[0];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)this.ReadByte();
        }

        public ushort ReadUShort()
        {
            var bytes = this.ReadBlock(1, 2);
            return EndianHelper.BytesToUShort(bytes, 0, this.Header.Endianess);
        }

        public short ReadShort()
        {
            var bytes = this.ReadBlock(1, 2);
            return EndianHelper.BytesToShort(bytes, 0, this.Header.Endianess);
        }

        public uint ReadUInt()
        {
            var bytes = this.ReadBlock(1, 4);
            return EndianHelper.BytesToUInt(bytes, 0, this.Header.Endianess);
        }

        public int ReadInt()
        {
            var bytes = this.ReadBlock(1, 4);
            return EndianHelper.BytesToInt(bytes, 0, this.Header.Endianess);
        }

        public byte[] ReadBytes(uint count)
        {
            return this.ReadBlock(count, 1);
        }

        public sbyte[] ReadSBytes(uint count)
        {
            var bytes = this.ReadBlock(count, 1);
            return EndianHelper.BytesToSBytes(bytes, 0, count);
        }

        public ushort[] ReadUShorts(uint count)
        {
            var bytes = this.ReadBlock(count, 2);
            return EndianHelper.BytesToUShorts(bytes, 0, count, this.Header.Endianess);
        }

        public short[] ReadShorts(uint count)
        {
            var bytes = this.ReadBlock(count, 2);
            return EndianHelper.BytesToShorts(bytes, 0, count, this.Header.Endianess);
        }

        public uint[] ReadUInts(uint count)
        {
            var bytes = this.ReadBlock(count, 4);
            return EndianHelper.BytesToUInts(bytes, 0, count, this.Header.Endianess);
        }

        public int[] ReadInts(uint count)
        {
            var bytes = this.ReadBlock(count, 4);
            return EndianHelper.BytesToInts(bytes, 0, count, this.Header.Endianess);
        }

        /// <summary>
        /// count is uint and bytesPerCount is int, so their product is computed as long and cannot
        /// overflow. For example, 600,000,000 four-byte values give 2,400,000,000 bytes, which
        /// exceeds int.MaxValue and throws. When BinaryReader.ReadBytes reaches the end of the
        /// stream it returns fewer bytes than asked, and that short result is turned into an
        /// exception here.
        /// </summary>
        private byte[] ReadBlock(uint count, int bytesPerCount)
        {
            var size = (long)(count * bytesPerCount);
            if (size > int.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "ReadBlockEntryCountTooLarge", "Reads of more than 2GB worth of bytes are not currently supported.", int.MaxValue));
            }
            var bytes = this.reader.ReadBytes((int)size);
            if (bytes.Length < size)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "UnexpectedEndOfFile", "Attempted to read past end of file."));
            }
            return bytes;
        }

        /// <summary>
        /// Validates before narrowing to uint, so an offset above 4GB throws instead of being cut
        /// down to 32 bits.
        /// </summary>
        public void WriteOffset(long offset)
        {
            this.ValidateOffset(offset);

            this.WriteUInt32((uint)offset);
        }

        public void WriteUInt16(ushort value)
        {
            byte[] bytes = new byte[2];
            EndianHelper.ToBytes(value, ref bytes, 0, this.Header.Endianess);
            this.WriteBlock(bytes, 0, 1, 2);
        }

        public void WriteInt16(short value)
        {
            byte[] bytes = new byte[2];
            EndianHelper.ToBytes(value, ref bytes, 0, this.Header.Endianess);
            this.WriteBlock(bytes, 0, 1, 2);
        }

        public void WriteUInt32(uint value)
        {
            byte[] bytes = new byte[4];
            EndianHelper.ToBytes(value, ref bytes, 0, this.Header.Endianess);
            this.WriteBlock(bytes, 0, 1, 4);
        }

        public void WriteInt32(int value)
        {
            byte[] bytes = new byte[4];
            EndianHelper.ToBytes(value, ref bytes, 0, this.Header.Endianess);
            this.WriteBlock(bytes, 0, 1, 4);
        }

        public void WriteBytes(uint count, byte[] values)
        {
            this.WriteBlock(values, 0, count, 1);
        }

        /// <summary>
        /// Applies the same size check as ReadBlock, then writes size bytes from buffer starting at
        /// startingIndex. The buffer must therefore hold at least that many bytes past that index.
        /// </summary>
        private void WriteBlock(byte[] buffer, int startingIndex, uint count, int bytesPerCount)
        {
            var size = (long)(count * bytesPerCount);
            if (size > int.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "WriteBlockEntryCountTooLarge", "Writes of more than 2GB worth of bytes are not currently supported.", int.MaxValue));
            }
            this.writer.Write(buffer, startingIndex, (int)size);
        }

        /// <summary>
        /// Read opens an existing file and still lets others read it. Create makes a new file or
        /// truncates an existing one. Modify requires an existing file. Both writing modes take
        /// ReadWrite access and lock out every other opener.
        /// </summary>
        private static FileStream CreateStream(string file, TiffFileMode mode)
        {
            FileMode fileMode;
            FileAccess fileAccess;
            FileShare fileShare;
            switch (mode)
            {
                case TiffFileMode.Read:
                    fileMode = FileMode.Open;
                    fileAccess = FileAccess.Read;
                    fileShare = FileShare.Read;
                    break;

                case TiffFileMode.Create:
                    fileMode = FileMode.Create;
                    fileAccess = FileAccess.ReadWrite;
                    fileShare = FileShare.None;
                    break;

                case TiffFileMode.Modify:
                    fileMode = FileMode.Open;
                    fileAccess = FileAccess.ReadWrite;
                    fileShare = FileShare.None;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
            return new FileStream(file, fileMode, fileAccess, fileShare);
        }

        public long Length
        {
            get { return this.stream.Length; }
        }

        public IList<string> Warnings
        {
            get { return this.warnings; }
        }

        public bool IsWordBoundary
        {
            get { return GetPadCountForWordAlignment(Position) == 0; }
        }

        /// <summary>
        /// Pads with zero-valued bytes and adds at most one byte. Because it writes, it needs a
        /// writer, which exists only in Create or Modify mode.
        /// </summary>
        public void MoveToWordBoundary()
        {
            var padCount = GetPadCountForWordAlignment(Position);
            if (padCount > 0)
            {
                this.WriteBytes((uint)padCount, new byte[padCount]);
            }
        }

        /// <summary>
        /// Word alignment means an even position. For example, position 7 needs 1 pad byte and
        /// position 8 needs none.
        /// </summary>
        public static int GetPadCountForWordAlignment(long position)
        {
            return position % 2 == 0 ? 0 : 1;
        }

        public void ShouldBeWordAligned(string messageIfNotWordAligned)
        {
            if (this.Position % 2 != 0)
            {
                // Lots of TIFFs aren't word-aligned, so just warn.
                this.Warnings.Add(messageIfNotWordAligned);
            }
        }
    }
}
