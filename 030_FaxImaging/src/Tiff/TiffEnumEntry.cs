/*
 * Reads and writes TIFF files through a stream, and converts directory entry values between raw
 * bytes and typed values. TiffFile wraps the stream in a BinaryReader, plus a BinaryWriter in any
 * mode other than Read. Its constructor reads the header, or writes one in Create mode, before any
 * other access, because every multi-byte read and write uses Header.Endianess. The entry classes
 * decode and encode their values by switching on ValueType: unsigned enum values, signed or
 * unsigned integers of flexible width, and floats. TiffFile also walks the chain of directories
 * and gathers non-fatal problems in a shared warnings list.
 */
using Fax.IO;
using Fax.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Holds entry values as the enum TEnum, stored as one of the unsigned integer types Byte,
    /// Short or Long.
    /// </summary>
    public class TiffEnumEntry<TEnum> : TiffDirectoryEntry<TEnum> where TEnum : struct
    {
        public TiffEnumEntry(ushort tag, ushort valueType = TiffValueType.Short, uint? count = null, uint? valueOffset = null, long? offset = null, TEnum[] defaultValues = null)
            : base(tag, valueType, count, valueOffset, offset, defaultValues)
        {
            // Runs after the base constructor and rejects any value type other than the three
            // unsigned integer widths.
            switch (valueType)
            {
                case TiffValueType.Byte:
                case TiffValueType.Short:
                case TiffValueType.Long:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("valueType");
            }
        }

        protected override bool AreSame(TEnum a, TEnum b)
        {
            // Enum Equals matches only when both the enum type and the underlying value are equal.
            return a.Equals(b);
        }

        /// <summary>
        /// Each raw unsigned number goes through Enum.ToObject, so a number that TEnum does not
        /// define still becomes an undefined enum value instead of failing. For example, the Short
        /// bytes 03 00 in little endian give 3, then (TEnum)3.
        /// </summary>
        protected override List<TEnum> BytesToValues(byte[] bytes, Endian endianess)
        {
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    return bytes.Select(i => (TEnum)Enum.ToObject(typeof(TEnum), i)).ToList();
                case TiffValueType.Short:
                    return EndianHelper.BytesToUShorts(bytes, endianess).Select(i => (TEnum)Enum.ToObject(typeof(TEnum), i)).ToList();
                case TiffValueType.Long:
                    return EndianHelper.BytesToUInts(bytes, endianess).Select(i => (TEnum)Enum.ToObject(typeof(TEnum), i)).ToList();
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "UnsupportedValueType1", "Value type {0} is not supported.", ValueType));
            }
        }

        /// <summary>
        /// The buffer holds values.Count * BytesPerValue bytes, so two Short values take 4 bytes.
        /// The Byte case replaces that buffer with the array it builds. Each unboxing cast needs
        /// TEnum's underlying type to be exactly byte, ushort or uint to match the value type.
        /// </summary>
        protected override byte[] ValuesToBytes(IList<TEnum> values, Endian endianess)
        {
            byte[] bytes = new byte[values.Count * BytesPerValue];
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    bytes = values.Select(i => (byte)(Object)i).ToArray();
                    break;
                case TiffValueType.Short:
                    EndianHelper.ToBytes(values.Select(i => (ushort)(Object)i).ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                case TiffValueType.Long:
                    EndianHelper.ToBytes(values.Select(i => (uint)(Object)i).ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "UnsupportedValueType2", "Value type {0} is not supported.", ValueType));
            }
            return bytes;
        }
    }

    /// <summary>
    /// Owns the reader and writer over one stream and exposes endian-aware primitive reads and
    /// writes, seeking, alignment helpers and directory traversal.
    /// </summary>
    public class TiffFile : IDisposable
    {
        /// <summary>
        /// True only when the file-path constructor opened the stream itself. Close then closes the
        /// stream instead of only flushing it.
        /// </summary>
        readonly bool disposeStreamWhenDone;
        Stream stream;
        BinaryReader reader;
        BinaryWriter writer;

        /// <summary>
        /// Opens a FileStream with the access and sharing that CreateStream picks for the mode, and
        /// closes it on Close.
        /// </summary>
        public TiffFile(string file, TiffFileMode mode = TiffFileMode.Read, Endian? endian = null)
            : this(CreateStream(file, mode), true, mode, endian)
        {

        }

        /// <summary>
        /// Uses a stream supplied by the caller. Close leaves that stream open.
        /// </summary>
        public TiffFile(Stream stream, TiffFileMode mode = TiffFileMode.Read, Endian? endian = null)
            : this(stream, false, mode, endian)
        {

        }

        readonly TiffDirectoryEntryFactory entryFactory = new TiffDirectoryEntryFactory();

        readonly TiffImageHandlerFactory imageHandlerFactory = new TiffImageHandlerFactory();

        /// <summary>
        /// Collects non-fatal problems, such as a header that points to no directory or data that
        /// is not word aligned.
        /// </summary>
        readonly List<string> warnings = new List<string>();

        /// <summary>
        /// The header is read or written at the stream's current position. In Read and Modify modes
        /// the endian argument is ignored, because the byte order comes from the file.
        /// </summary>
        TiffFile(Stream stream, bool disposeStreamWhenDone, TiffFileMode mode, Endian? endian = null)
        {
            this.stream = stream;
            this.disposeStreamWhenDone = disposeStreamWhenDone;
            this.reader = new BinaryReader(this.stream);
            // Every write method needs a mode other than Read, because only then does a writer
            // exist.
            if (mode != TiffFileMode.Read)
            {
                this.writer = new BinaryWriter(this.stream);
            }

            // In Create mode the byte order defaults to Little, and the header is written with
            // FirstDirectoryOffset still 0. It is patched later with RewriteFirstDirectoryOffset.
            if (mode == TiffFileMode.Create)
            {
                if (!endian.HasValue)
                {
                    endian = Endian.Little;
                }

                this.Header = new TiffHeader { Endianess = endian.Value };
                this.Header.Write(this);
            }
            else
            {
                this.Header = new TiffHeader();
                this.Header.Read(this);
            }
        }

        /// <summary>
        /// The fields are set to null as each one is released, so calling Close again skips the
        /// work that is already done.
        /// </summary>
        public void Close()
        {
            if (this.reader != null)
            {
                // Closing the reader or writer also closes the stream, so a caller's stream is
                // only flushed.
                if (this.disposeStreamWhenDone) this.reader.Close();
                this.reader = null;
            }

            if (this.writer != null)
            {
                // Flush pushes the written bytes through to the caller's stream without closing
                // it.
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
            get
            {
                return this.stream.Position;
            }
        }

        public TiffHeader Header { get; private set; }

        /// <summary>
        /// Offsets are stored as 32-bit unsigned numbers. 0 is allowed because it means "none", as
        /// at the end of the directory chain. Values from 1 to 7 would point inside the 8-byte
        /// header. For example, 4 throws, 8 passes, and 0x100000000 throws.
        /// </summary>
        public void ValidateOffset(long offset)
        {
            if (offset > uint.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "OffsetTooBig", "Offset cannot exceed 4GB."));
            }
            if (offset != 0 && offset < 8)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "OffsetIntoHeader", "Offset cannot be less than 8."));
            }
        }

        public TiffDirectoryEntryFactory EntryFactory
        {
            get
            {
                return this.entryFactory;
            }
        }

        public TiffImageHandlerFactory ImageHandlerFactory
        {
            get
            {
                return this.imageHandlerFactory;
            }
        }

        /// <summary>
        /// Yields directories lazily. The next offset is captured before each yield, so a caller
        /// that moves the position between iterations does not break the walk. In a chain A to B to
        /// A, both A and B are yielded before the revisit of A throws.
        /// </summary>
        public IEnumerable<TiffDirectory> Directories()
        {
            HashSet<long> visitedOffsets = new HashSet<long>();
            for (long offset = this.Header.FirstDirectoryOffset; offset != 0; )
            {
                if (!visitedOffsets.Add(offset))
                {
                    throw new InvalidOperationException(new LocalizedString(GetType(), "DirectoryChainLoop", "Directory chain refers back to a directory that was already read."));
                }

                TiffDirectory directory = this.ReadDirectory(offset);
                offset = directory.NextDirectoryOffset;
                yield return directory;
            }
        }

        /// <summary>
        /// Seeks first, then lets TiffDirectory.Read consume from that position. The position is
        /// left wherever that read stops.
        /// </summary>
        public TiffDirectory ReadDirectory(long directoryOffset)
        {
            this.Seek(directoryOffset);

            TiffDirectory directory = new TiffDirectory();
            directory.Read(this);

            return directory;
        }

        public long ReadOffset()
        {
            // Reads four bytes in the header's byte order, then rejects values that ValidateOffset
            // does not allow.
            long offset = ReadUInt();
            ValidateOffset(offset);
            return offset;
        }

        public byte ReadByte()
        {
            byte[] result = ReadBlock(1, sizeof(byte));
            return result[0];
        }

        public sbyte ReadSByte()
        {
            // The byte is reinterpreted, not range-checked, so 0xFF becomes -1.
            return (sbyte)ReadByte();
        }

        public ushort ReadUShort()
        {
            byte[] bytes = ReadBlock(1, sizeof(ushort));
            // The byte order comes from the header. The bytes 01 02 give 0x0201 in little endian
            // and 0x0102 in big endian.
            return EndianHelper.BytesToUShort(bytes, 0, Header.Endianess);
        }

        public short ReadShort()
        {
            byte[] bytes = ReadBlock(1, sizeof(short));
            return EndianHelper.BytesToShort(bytes, 0, Header.Endianess);
        }

        public uint ReadUInt()
        {
            byte[] bytes = ReadBlock(1, sizeof(uint));
            return EndianHelper.BytesToUInt(bytes, 0, Header.Endianess);
        }

        public int ReadInt()
        {
            byte[] bytes = ReadBlock(1, sizeof(int));
            return EndianHelper.BytesToInt(bytes, 0, Header.Endianess);
        }

        public byte[] ReadBytes(uint count)
        {
            return ReadBlock(count, sizeof(byte));
        }

        public sbyte[] ReadSBytes(uint count)
        {
            var bytes = ReadBlock(count, sizeof(sbyte));
            return EndianHelper.BytesToSBytes(bytes, 0, count);
        }

        public ushort[] ReadUShorts(uint count)
        {
            byte[] bytes = ReadBlock(count, sizeof(ushort));
            return EndianHelper.BytesToUShorts(bytes, 0, count, this.Header.Endianess);
        }

        public short[] ReadShorts(uint count)
        {
            byte[] bytes = ReadBlock(count, sizeof(short));
            return EndianHelper.BytesToShorts(bytes, 0, count, this.Header.Endianess);
        }

        public uint[] ReadUInts(uint count)
        {
            byte[] bytes = ReadBlock(count, sizeof(uint));
            return EndianHelper.BytesToUInts(bytes, 0, count, this.Header.Endianess);
        }

        public int[] ReadInts(uint count)
        {
            byte[] bytes = ReadBlock(count, sizeof(int));
            return EndianHelper.BytesToInts(bytes, 0, count, this.Header.Endianess);
        }

        /// <summary>
        /// Every read goes through here, so a truncated file always surfaces as an exception rather
        /// than as a short array.
        /// </summary>
        byte[] ReadBlock(uint count, int bytesPerCount)
        {
            // The product is computed in long, so a large uint count times the width cannot wrap.
            // 600,000,000 shorts make 1.2e9 bytes and pass, while 2e9 longs make 8e9 bytes and
            // throw.
            long byteCount = (long)count * bytesPerCount;
            if (byteCount > int.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "ReadBlockEntryCountTooLarge", "Reads of more than 2GB worth of bytes are not currently supported.", int.MaxValue));
            }

            byte[] bytes = this.reader.ReadBytes((int)byteCount);
            // BinaryReader.ReadBytes returns fewer bytes at the end of the stream instead of
            // throwing, so the length check turns truncation into an error. A count of 0 returns
            // an empty array.
            if (bytes.Length < byteCount)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "UnexpectedEndOfFile", "Attempted to read past end of file."));
            }

            return bytes;
        }

        public void WriteOffset(long offset)
        {
            // The same limits apply as for reading, so no offset that ReadOffset would reject can
            // be written.
            ValidateOffset(offset);
            WriteUInt32((uint)offset);
        }

        public void WriteUInt16(ushort value)
        {
            // Builds a buffer of exactly one value in the header's byte order, then sends it
            // through WriteBlock. The other fixed-width writers follow the same steps.
            byte[] bytes = new byte[sizeof(ushort)];
            EndianHelper.ToBytes(value, ref bytes, 0, Header.Endianess);
            WriteBlock(bytes, 0, 1, sizeof(ushort));
        }

        public void WriteInt16(short value)
        {
            byte[] bytes = new byte[sizeof(short)];
            EndianHelper.ToBytes(value, ref bytes, 0, Header.Endianess);
            WriteBlock(bytes, 0, 1, sizeof(short));
        }

        public void WriteUInt32(uint value)
        {
            byte[] bytes = new byte[sizeof(uint)];
            EndianHelper.ToBytes(value, ref bytes, 0, Header.Endianess);
            WriteBlock(bytes, 0, 1, sizeof(uint));
        }

        public void WriteInt32(int value)
        {
            byte[] bytes = new byte[sizeof(int)];
            EndianHelper.ToBytes(value, ref bytes, 0, Header.Endianess);
            WriteBlock(bytes, 0, 1, sizeof(int));
        }

        /// <summary>
        /// Writes the first count bytes of values, so values must hold at least count bytes.
        /// </summary>
        public void WriteBytes(uint count, byte[] values)
        {
            WriteBlock(values, 0, count, 1);
        }

        void WriteBlock(byte[] buffer, int startingIndex, uint count, int bytesPerCount)
        {
            // Has the same 2GB limit as ReadBlock, computed in long for the same reason.
            long byteCount = (long)count * bytesPerCount;
            if (byteCount > int.MaxValue)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "WriteBlockEntryCountTooLarge", "Writes of more than 2GB worth of bytes are not currently supported.", int.MaxValue));
            }

            this.writer.Write(buffer, startingIndex, (int)byteCount);
        }

        /// <summary>
        /// Read opens an existing file and lets other readers share it. Create makes or truncates
        /// the file with exclusive read and write access. Modify needs an existing file, also with
        /// exclusive access.
        /// </summary>
        static FileStream CreateStream(string file, TiffFileMode mode)
        {
            FileMode fileMode;
            FileAccess access;
            FileShare share;

            switch (mode)
            {
                case TiffFileMode.Read:
                    fileMode = FileMode.Open;
                    access = FileAccess.Read;
                    share = FileShare.Read;
                    break;
                case TiffFileMode.Create:
                    fileMode = FileMode.Create;
                    access = FileAccess.ReadWrite;
                    share = FileShare.None;
                    break;
                case TiffFileMode.Modify:
                    fileMode = FileMode.Open;
                    access = FileAccess.ReadWrite;
                    share = FileShare.None;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
            return new FileStream(file, fileMode, access, share);
        }

        public long Length
        {
            get
            {
                return this.stream.Length;
            }
        }

        /// <summary>
        /// Returns the live list, so other classes such as TiffHeader can add to it.
        /// </summary>
        public IList<string> Warnings
        {
            get
            {
                return this.warnings;
            }
        }

        public bool IsWordBoundary
        {
            get
            {
                return GetPadCountForWordAlignment(Position) == 0;
            }
        }

        /// <summary>
        /// At an odd position this writes one zero byte, so 13 becomes 14. It needs a writer, like
        /// the other write methods.
        /// </summary>
        public void MoveToWordBoundary()
        {
            int padCount = GetPadCountForWordAlignment(Position);
            if (padCount != 0)
            {
                WriteBytes((uint)padCount, new byte[padCount]);
            }
        }


        /// <summary>
        /// TIFF data is aligned on 2-byte words. Position 7 needs 1 pad byte, and position 8 needs
        /// 0.
        /// </summary>
        public static int GetPadCountForWordAlignment(long position)
        {
            if ((position & 0x1) == 0)
            {
                return 0;
            }
            else // odd byte values need to be bumped to the next
            {
                return 1;
            }
        }

        /// <summary>
        /// A misaligned position is only recorded as a warning, so reading goes on.
        /// </summary>
        public void ShouldBeWordAligned(string messageIfNotWordAligned)
        {
            if (Position % 2 != 0)
            {
                Warnings.Add(messageIfNotWordAligned);
            }
        }
    }

    /// <summary>
    /// Holds signed values as int whatever width they are stored in, and defaults to SLong.
    /// </summary>
    public class TiffFlexibleSIntEntry : TiffDirectoryEntry<int>
    {
        public TiffFlexibleSIntEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.SLong, count, valueOffset, offset)
        {
            ValidateValueType(TiffValueType.SLong, TiffValueType.SShort, TiffValueType.SByte);
        }

        protected override bool AreSame(int a, int b)
        {
            return a == b;
        }

        protected override List<int> BytesToValues(byte[] bytes, Endian endianess)
        {
            switch (ValueType)
            {
                case TiffValueType.SByte:
                    // Each byte is reinterpreted as signed and then widened, so 0xFE becomes -2.
                    // Shorts are sign-extended the same way.
                    return bytes.Select(i => (int)(sbyte)i).ToList();
                case TiffValueType.SShort:
                    return EndianHelper.BytesToShorts(bytes, endianess).Select(i => (int)i).ToList();
                case TiffValueType.SLong:
                    return EndianHelper.BytesToInts(bytes, endianess).ToList();
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "SIntBytesToValuesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
        }

        protected override byte[] ValuesToBytes(IList<int> values, Endian endianess)
        {
            // Values are narrowed by cast to the stored width. The buffer is sized from
            // BytesPerValue, except in the SByte case, which builds its own array.
            byte[] bytes = new byte[values.Count * BytesPerValue];
            switch (ValueType)
            {
                case TiffValueType.SByte:
                    bytes = values.Select(i => (byte)i).ToArray();
                    break;
                case TiffValueType.SShort:
                    EndianHelper.ToBytes(values.Select(i => (short)i).ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                case TiffValueType.SLong:
                    EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "SIntValuesToBytesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
            return bytes;
        }
    }

    /// <summary>
    /// Holds unsigned values as uint, and can read one width from the file and write another.
    /// </summary>
    public class TiffFlexibleUIntEntry : TiffDirectoryEntry<uint>
    {
        /// <summary>
        /// The value type used once values have been read. It may differ from the type the file
        /// declares.
        /// </summary>
        private readonly ushort writeValueType;

        /// <summary>
        /// valueType is the type the entry is written with. fileValueType, when given, is the type the
        /// file declares (Byte, Short or Long); the values are read in it and then held in valueType, so
        /// strip offsets stored as Short are read right and written back as Long.
        /// </summary>
        public TiffFlexibleUIntEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null, uint[] defaultValues = null, ushort? fileValueType = null)
            : base(tag, fileValueType ?? valueType ?? TiffValueType.Long, count, valueOffset, offset, defaultValues)
        {
            // The base receives the file's type, so decoding uses it. The type to write is kept
            // apart here. The validation checks the type the base was given.
            writeValueType = valueType ?? TiffValueType.Long;
            ValidateValueType(TiffValueType.Byte, TiffValueType.Short, TiffValueType.Long);
        }

        /// <summary>
        /// The base decodes with the file's type first, and only then is ValueType switched.
        /// Switching earlier would decode four Short bytes as one Long instead of two values.
        /// Afterwards ValuesToBytes encodes with the write type.
        /// </summary>
        protected override void SetValuesFromBytes(byte[] bytes, Endian endianess)
        {
            base.SetValuesFromBytes(bytes, endianess);
            ValueType = writeValueType;
        }

        protected override bool AreSame(uint a, uint b)
        {
            return a == b;
        }

        protected override List<uint> BytesToValues(byte[] bytes, Endian endianess)
        {
            // Byte and Short values are widened to uint, so the widths become interchangeable once
            // they are read.
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    return bytes.Select(i => (uint)i).ToList();
                case TiffValueType.Short:
                    return EndianHelper.BytesToUShorts(bytes, endianess).Select(i => (uint)i).ToList();
                case TiffValueType.Long:
                    return EndianHelper.BytesToUInts(bytes, endianess).ToList();
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "UIntBytesToValuesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
        }

        protected override byte[] ValuesToBytes(IList<uint> values, Endian endianess)
        {
            // The Short and Byte cases narrow each uint by cast to the stored width.
            byte[] bytes = new byte[values.Count * BytesPerValue];
            switch (ValueType)
            {
                case TiffValueType.Byte:
                    bytes = values.Select(i => (byte)i).ToArray();
                    break;
                case TiffValueType.Short:
                    EndianHelper.ToBytes(values.Select(i => (ushort)i).ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                case TiffValueType.Long:
                    EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0, endianess);
                    break;
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "UIntValuesToBytesUnexpectedValueType", "Unexpected value type {0}.", ValueType));
            }
            return bytes;
        }
    }

    /// <summary>
    /// Holds 32-bit floats, and accepts only the Float value type.
    /// </summary>
    public class TiffFloatEntry : TiffDirectoryEntry<float>
    {
        public TiffFloatEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Float, count, valueOffset, offset)
        {
            ValidateValueType(TiffValueType.Float);
        }

        protected override bool AreSame(float a, float b)
        {
            // float.Equals treats NaN as equal to NaN, where == would not, so NaN values compare
            // as the same.
            return a.Equals(b);
        }

        protected override List<float> BytesToValues(byte[] bytes, Endian endianess)
        {
            // The bytes are decoded as 4-byte floats in the given byte order.
            return EndianHelper.BytesToFloats(bytes, endianess).ToList();
        }

        protected override byte[] ValuesToBytes(IList<float> values, Endian endianess)
        {
            byte[] bytes = new byte[values.Count * BytesPerValue];
            EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0, endianess);
            return bytes;
        }
    }
}
