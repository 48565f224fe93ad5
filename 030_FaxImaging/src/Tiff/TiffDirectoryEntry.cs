/*
 * Models one 12-byte TIFF directory entry (tag, value type, count, and a 4-byte field holding
 * either the value itself or the file offset of its data) and moves it between a TiffFile and a
 * subclass's typed values. Read parses the record, asks the file's entry factory for a concrete
 * entry, and decodes the value at once when it fits the 4-byte field; larger values stay pending
 * until ReadValues seeks to them. For writing, WriteValues places out-of-line data and stores its
 * position in ValueOffset before Write emits the record. Rewrite later overwrites a record at the
 * position remembered by Read or Write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Represents an entry in a TIFF directory.
    /// </summary>
    public abstract class TiffDirectoryEntry
    {
        private readonly ushort tag;
        private ushort valueType;
        /// <summary>
        /// Count taken from the file record; ValueCount reports it until the values themselves are
        /// decoded.
        /// </summary>
        private readonly uint readCount;
        private readonly bool isFromFile;
        /// <summary>
        /// True while a file-loaded entry's values are not yet decoded; cleared by Read for
        /// embedded values and by ReadValues otherwise.
        /// </summary>
        private bool pendingReadValues;
        /// <summary>
        /// File position of this entry's 12-byte record, set by the reading constructor or by
        /// Write; zero blocks Rewrite.
        /// </summary>
        private long offset;

        protected abstract uint GetValueCount();

        public abstract IEnumerable<object> RawValues { get; }

        /// <summary>
        /// Builds an entry in memory: not from a file, nothing pending, and offset zero, so Rewrite
        /// needs a prior Write.
        /// </summary>
        protected TiffDirectoryEntry(ushort tag, ushort valueType)
        {
            this.tag = tag;
            this.valueType = valueType;
        }

        /// <summary>
        /// The three optional arguments describe a record read from a file and must come together;
        /// with them the entry starts pending, so ValueCount answers from the stored count.
        /// </summary>
        protected TiffDirectoryEntry(ushort tag, ushort valueType, uint? count = null, uint? valueOffset = null, long? offset = null)
        {
            this.tag = tag;
            this.valueType = valueType;

            if ((count != null || valueOffset != null || offset != null) &&
                (count == null || valueOffset == null || offset == null))
            {
                throw new ArgumentException(new LocalizedString(GetType(), "AllOrNone",
                                                                "The count, valueOffset and offset parameters must either all have values or all be null; no mixing is allowed."));
            }

            if (count != null)
            {
                isFromFile = true;
                readCount = count.Value;
                ValueOffset = valueOffset.Value;
                this.offset = offset.Value;
                pendingReadValues = true;
            }
        }

        /// <summary>
        /// Lets a subclass reject value types it can't handle; an empty list matches nothing, so
        /// the call always throws.
        /// </summary>
        protected void ValidateValueType(params ushort[] requiredValueTypes)
        {
            if (!requiredValueTypes.Any(requiredValueType => ValueType == requiredValueType))
            {
                throw new ArgumentOutOfRangeException("requiredValueTypes");
            }
        }

        /// <summary>
        /// Lets a subclass bound to one tag refuse any other.
        /// </summary>
        protected void ValidateTag(ushort requiredTag)
        {
            if (Tag != requiredTag)
            {
                throw new ArgumentOutOfRangeException("requiredTag");
            }
        }

        public ushort Tag
        {
            get { return tag; }
        }

        public ushort ValueType
        {
            get { return valueType; }
            // Changing the type also changes BytesPerValue and so whether the value is embedded.
            protected set { valueType = value; }
        }

        public uint ValueCount
        {
            get
            {
                // Until values are decoded the subclass holds none, so GetValueCount would not
                // reflect the file.
                if (pendingReadValues)
                {
                    return readCount;
                }
                return GetValueCount();
            }
        }

        public uint ValueOffset { get; private set; }

        public abstract bool IsDefaultValue { get; }

        public abstract bool HasDefaultValue { get; }

        public abstract bool IsEmptyValue { get; }

        public bool ShouldWrite
        {
            // Empty or default values are skipped; MustWrite is a separate flag that this class
            // doesn't consult.
            get { return !IsEmptyValue && !IsDefaultValue; }
        }

        public bool MustWrite { get; set; }

        public virtual int BytesPerValue
        {
            get
            {
                switch (ValueType)
                {
                    case TiffConstants.TIFF_BYTE:
                    case TiffConstants.TIFF_ASCII_NULL_TERM:
                    case TiffConstants.TIFF_2S_COMPLEMENT:
                    case TiffConstants.TIFF_UNDEFINED:
                        return 1;
                    case TiffConstants.TIFF_SHORT:
                    case TiffConstants.TIFF_2S_COMPLEMENT_SHORT:
                        return 2;
                    case TiffConstants.TIFF_LONG:
                    case TiffConstants.TIFF_2S_COMPLEMENT_LONG:
                    case TiffConstants.TIFF_FLOAT:
                        return 4;
                    case TiffConstants.TIFF_RATIONAL:
                    case TiffConstants.TIFF_2S_COMPLEMENT_RATIONAL:
                    case TiffConstants.TIFF_DOUBLE:
                        return 8;
                    // Unrecognized types count as zero bytes, which makes any count look embedded.
                    default:
                        return 0;
                }
            }
        }

        public bool IsValueEmbedded
        {
            // uint times int widens to long, so large counts don't wrap. Example: three SHORTs
            // need 6 bytes, more than the 4-byte field, so they live elsewhere; two SHORTs fit
            // exactly.
            get { return ValueCount * BytesPerValue <= TiffConstants.MAX_EMBEDDED_VALUE; }
        }

        public bool IsFromFile
        {
            get { return isFromFile; }
        }

        public static TiffDirectoryEntry Read(TiffFile file)
        {
            var tagStart = file.Position;
            var tag = file.ReadUShort();
            var type = file.ReadUShort();
            var count = file.ReadUInt();
            var valueOffset = file.ReadUInt();

            // A null result is returned to the caller unchanged.
            var result = file.EntryFactory.Create(tag, type, count, valueOffset, tagStart);
            if (result != null && result.IsValueEmbedded)
            {
                // Embedded values are decoded from the bytes already read, so no seek is needed
                // and the entry leaves the pending state.
                var embeddedBytes = result.ReadEmbeddedValueBytes(file.Header.Endianess);
                result.SetValuesFromBytes(embeddedBytes, file.Header.Endianess);
                result.pendingReadValues = false;
            }

            return result;
        }

        public void Write(TiffFile file)
        {
            // Embedded values must be packed into ValueOffset before it is written below.
            if (IsValueEmbedded)
            {
                var embeddedBytes = GetValuesAsBytes(file.Header.Endianess);
                WriteEmbeddedValueBytes(embeddedBytes, file.Header.Endianess);
            }

            // Remembered so Rewrite can seek back here.
            offset = file.Position;
            file.WriteUInt16(Tag);
            file.WriteUInt16(ValueType);
            file.WriteUInt32(ValueCount);
            // For non-embedded entries this is the position WriteValues stored, so WriteValues
            // must run first or the record points at stale data.
            file.WriteUInt32(ValueOffset);
        }

        public void Rewrite(TiffFile file)
        {
            if (!IsValueEmbedded)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CantRewriteNonEmbeddedValue", "Can't rewrite entry when value is not embedded."));
            }

            if (offset == 0)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CantRewriteWithoutOffset", "Can't rewrite entry because it hasn't been previously read or written."));
            }

            // Re-emits the record at its remembered position; the file is left just past the
            // record.
            file.Seek(offset);
            Write(file);
        }

        public void ReadValues(TiffFile file)
        {
            // In-memory, embedded or already loaded entries make this do nothing, so repeated
            // calls are no-ops.
            if (IsFromFile && !IsValueEmbedded && pendingReadValues)
            {
                file.Seek(ValueOffset);
                // checked makes an oversized byte count throw OverflowException instead of
                // wrapping.
                var bytesToRead = checked((uint)(ValueCount * BytesPerValue));
                var values = file.ReadBytes(bytesToRead);
                SetValuesFromBytes(values, file.Header.Endianess);

                pendingReadValues = false;
            }
        }

        public void WriteValues(TiffFile file)
        {
            if (!IsValueEmbedded)
            {
                // The data goes at the current position, which becomes the pointer the later Write
                // records.
                ValueOffset = unchecked((uint)file.Position);
                var writeBytes = GetValuesAsBytes(file.Header.Endianess);
                file.WriteBytes(unchecked((uint)(ValueCount * BytesPerValue)), writeBytes);
            }
        }

        public long GetWriteValuesSize()
        {
            if (!IsValueEmbedded)
            {
                // Example: three RATIONALs take 3 × 8 = 24 bytes; embedded entries need no space
                // beyond the record.
                return ValueCount * BytesPerValue;
            }
            return 0;
        }
        
        protected abstract void SetValuesFromBytes(byte[] bytes, Endian endianess);

        protected abstract byte[] GetValuesAsBytes(Endian endianess);

        private byte[] ReadEmbeddedValueBytes(Endian endianess)
        {
            // The 4-byte field is turned back into bytes in the file's byte order, so they match
            // the file; the switch keeps only as many as the value occupies. Example: one SHORT
            // keeps bytes 0 and 1.
            var valueBytes = new byte[TiffConstants.MAX_EMBEDDED_VALUE];
            EndianHelper.ToBytes(ValueOffset, ref valueBytes, 0, endianess);

            var totalValueSize = ValueCount * BytesPerValue;
            if (totalValueSize <= TiffConstants.MAX_EMBEDDED_VALUE && totalValueSize >= 0)
            {
                switch (totalValueSize)
                {
                    case TiffConstants.MAX_EMBEDDED_VALUE:
                        return valueBytes;
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 1):
                        return new[] {valueBytes[0], valueBytes[1], valueBytes[2]};
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 2):
                        return new[] {valueBytes[0], valueBytes[1]};
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 3):
                        return new[] {valueBytes[0]};
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 4):
                        return new byte[0];
                }
            }
            // Reached for any size outside zero to the field size.
            throw new InvalidOperationException("ValueByteCount");
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
            Justification="Complex method due to embedded value switching logic.")]
        private void WriteEmbeddedValueBytes(byte[] bytes, Endian endianess)
        {
            // Pads the subclass's bytes with zeros to fill the 4-byte field, the inverse of
            // ReadEmbeddedValueBytes. Example: a single BYTE b becomes {b, 0, 0, 0}; a zero-size
            // value becomes four zero bytes and ValueOffset 0.
            var totalValueSize = ValueCount * BytesPerValue;
            if (totalValueSize <= TiffConstants.MAX_EMBEDDED_VALUE && totalValueSize >= 0)
            {
                switch (totalValueSize)
                {
                    case TiffConstants.MAX_EMBEDDED_VALUE:
                        // no change
                        break;
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 1):
                        bytes = new[] {bytes[0], bytes[1], bytes[2], (byte) 0};
                        break;
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 2):
                        bytes = new[] {bytes[0], bytes[1], (byte) 0, (byte) 0};
                        break;
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 3):
                        bytes = new[] {bytes[0], (byte) 0, (byte) 0, (byte) 0};
                        break;
                    case (TiffConstants.MAX_EMBEDDED_VALUE - 4):
                        bytes = new byte[TiffConstants.MAX_EMBEDDED_VALUE];
                        break;
                    default:
                        throw new InvalidOperationException("ValueByteCount");
                }
                // Converted in the file's byte order so that writing ValueOffset with the same
                // order reproduces these bytes in sequence.
                ValueOffset = EndianHelper.BytesToUInt(bytes, 0, endianess);
                return;
            }
            throw new InvalidOperationException("ValueByteCount");
        }
    }
}
