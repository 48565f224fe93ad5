/*
 * Models one 12-byte TIFF directory entry (tag, value type, count, and a four-byte value-or-offset
 * field) and moves its values between subclass objects and the bytes of a TiffFile. The static
 * Read parses the four fields at the current position and has file.EntryFactory build a subclass.
 * It decodes the values at once when they fit in the four-byte field; otherwise they stay pending
 * until ReadValues seeks to ValueOffset. For writing, WriteValues must run before Write for
 * out-of-line values, because it sets the ValueOffset that Write emits. Write records where the
 * entry starts so that Rewrite can later overwrite it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fax.Localization;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
    public abstract class TiffDirectoryEntry
    {
        private readonly ushort tag;
        private readonly ushort valueType;
        private readonly uint readCount;
        private readonly bool isFromFile;

        /// <summary>
        /// True from the file-reading constructor until the subclass has decoded its values; while
        /// true, ValueCount reports readCount because the subclass holds no values yet.
        /// </summary>
        private bool pendingReadValues;
        /// <summary>
        /// File position of the entry itself, set from Read or by Write; zero means no known
        /// position, which Rewrite refuses.
        /// </summary>
        private long offset;

        protected abstract uint GetValueCount();

        public abstract IEnumerable<object> RawValues { get; }

        public abstract bool IsDefaultValue { get; }

        public abstract bool HasDefaultValue { get; }

        public abstract bool IsEmptyValue { get; }

        protected abstract void SetValuesFromBytes(byte[] bytes, Endian endianess);

        protected abstract byte[] GetValuesAsBytes(Endian endianess);

        /// <summary>
        /// Builds an entry in memory: IsFromFile and pendingReadValues stay false, so ValueCount
        /// comes from the subclass and ReadValues does nothing.
        /// </summary>
        protected TiffDirectoryEntry(ushort tag, ushort valueType)
        {
            this.tag = tag;
            this.valueType = valueType;
        }

        /// <summary>
        /// When the three optional values are given, the entry is marked as read from a file and
        /// its values as pending; ValueOffset then holds either packed value bytes or the file
        /// position of the values, as decided later by IsValueEmbedded.
        /// </summary>
        protected TiffDirectoryEntry(ushort tag, ushort valueType, uint? count = null, uint? valueOffset = null, long? offset = null)
        {
            this.tag = tag;
            this.valueType = valueType;

            if (count.HasValue || valueOffset.HasValue || offset.HasValue)
            {
                if (!(count.HasValue && valueOffset.HasValue && offset.HasValue))
                {
                    throw new ArgumentException((string)new LocalizedString(this.GetType(), "AllOrNone", "The count, valueOffset and offset parameters must either all have values or all be null; no mixing is allowed."));
                }
            }

            if (count.HasValue)
            {
                isFromFile = true;
                readCount = count.Value;
                ValueOffset = valueOffset.Value;
                this.offset = offset.Value;
                pendingReadValues = true;
            }
        }

        /// <summary>
        /// Throws unless ValueType equals one of the given codes; with no codes passed, Any is
        /// false and it always throws.
        /// </summary>
        protected void ValidateValueType(params ushort[] requiredValueTypes)
        {
            if (!requiredValueTypes.Any(requiredValueType => this.ValueType == requiredValueType))
            {
                throw new ArgumentOutOfRangeException("requiredValueTypes");
            }
        }

        protected void ValidateTag(ushort requiredTag)
        {
            if (this.Tag != requiredTag)
            {
                throw new ArgumentOutOfRangeException("requiredTag");
            }
        }

        public ushort Tag
        {
            get { return this.tag; }
        }

        public ushort ValueType
        {
            get { return this.valueType; }
        }

        public uint ValueCount
        {
            get
            {
                if (!this.pendingReadValues)
                {
                    return this.GetValueCount();
                }
                else
                {
                    return this.readCount;
                }
            }
        }

        public uint ValueOffset { get; private set; }

        /// <summary>
        /// Empty or default values are skipped; MustWrite is a separate flag that this property
        /// does not consult.
        /// </summary>
        public bool ShouldWrite
        {
            get
            {
                return !this.IsEmptyValue && !this.IsDefaultValue;
            }
        }

        public bool MustWrite { get; set; }

        /// <summary>
        /// Per-value size in bytes for the TIFF field type codes; an unknown type gives 0, so such
        /// an entry counts as embedded with zero value bytes.
        /// </summary>
        public virtual int BytesPerValue
        {
            get
            {
                switch (this.ValueType)
                {
                    case 1: // Byte
                    case 2: // Ascii
                    case 6: // SignedByte
                    case 7: // Undefined
                        return sizeof(byte);

                    case 3: // Short
                    case 8: // SignedShort
                        return sizeof(ushort);

                    case 4: // Long
                    case 9: // SignedLong
                    case 11: // Float
                        return sizeof(uint);

                    case 5: // Rational
                    case 10: // SignedRational
                    case 12: // Double
                        return 2 * sizeof(uint);

                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The uint-by-int product is computed as long, so large counts don't wrap; two Shorts give
        /// 4 bytes and fit in the field, while three Shorts give 6 and are stored elsewhere.
        /// </summary>
        public bool IsValueEmbedded
        {
            get { return (this.ValueCount * this.BytesPerValue) <= 4; }
        }

        public bool IsFromFile
        {
            get { return this.isFromFile; }
        }

        public static TiffDirectoryEntry Read(TiffFile file)
        {
            // Captured before the four fields are read, so it marks the entry's first byte for a
            // later Rewrite.
            long offset = file.Position;

            ushort tag = file.ReadUShort();
            ushort valueType = file.ReadUShort();
            uint valueCount = file.ReadUInt();
            uint valueOffset = file.ReadUInt();

            // The factory may return null, and callers of Read must handle that.
            var result = file.EntryFactory.Create(tag, valueType, valueCount, valueOffset, offset);

            if (result != null && result.IsValueEmbedded)
            {
                // The decoded values come straight from the ValueOffset field, so no seek is
                // needed and the file position stays just past this entry.
                byte[] bytes = result.ReadEmbeddedValueBytes(file.Header.Endianess);
                result.SetValuesFromBytes(bytes, file.Header.Endianess);
                result.pendingReadValues = false;
            }

            return result;
        }

        public void Write(TiffFile file)
        {
            // Packs the current values into ValueOffset before the fields are emitted, so an
            // embedded entry carries its values in its own 12 bytes.
            if (this.IsValueEmbedded)
            {
                byte[] bytes = this.GetValuesAsBytes(file.Header.Endianess);
                this.WriteEmbeddedValueBytes(bytes, file.Header.Endianess);
            }

            // Recorded before writing, so Rewrite can come back to this exact spot.
            this.offset = file.Position;
            file.WriteUInt16(this.Tag);
            file.WriteUInt16(this.ValueType);
            file.WriteUInt32(this.ValueCount);
            file.WriteUInt32(this.ValueOffset);
        }

        /// <summary>
        /// Seeks to the recorded entry start and calls Write again, which repacks the current
        /// values and overwrites the same 12 bytes.
        /// </summary>
        public void Rewrite(TiffFile file)
        {
            if (!this.IsValueEmbedded)
            {
                throw new InvalidOperationException((string)new LocalizedString(GetType(), "CantRewriteNonEmbeddedValue", "Can't rewrite entry when value is not embedded."));
            }
            
            if (this.offset == 0)
            {
                throw new InvalidOperationException((string)new LocalizedString(GetType(), "CantRewriteWithoutOffset", "Can't rewrite entry because it hasn't been previously read or written."));
            }

            file.Seek(this.offset);
            this.Write(file);
        }

        /// <summary>
        /// Does nothing for entries built in memory, for embedded ones already decoded in Read, or
        /// for values already read, so repeated calls are harmless.
        /// </summary>
        public void ReadValues(TiffFile file)
        {
            if (this.IsFromFile && !this.IsValueEmbedded && this.pendingReadValues)
            {
                long valueByteCount = this.ValueCount * this.BytesPerValue;
                // The read length must fit in uint for ReadBytes.
                if (valueByteCount < 0 || valueByteCount > uint.MaxValue)
                {
                    throw new InvalidOperationException("ValueByteCount");
                }

                // Moves the file position to the values and leaves it just past them; callers that
                // are walking the directory must restore the position themselves.
                file.Seek(this.ValueOffset);
                byte[] bytes = file.ReadBytes((uint)valueByteCount);
                this.SetValuesFromBytes(bytes, file.Header.Endianess);
                this.pendingReadValues = false;
            }
        }

        public void WriteValues(TiffFile file)
        {
            if (!this.IsValueEmbedded)
            {
                // The values are laid down at the current position, and that position becomes the
                // offset that a later Write stores in the entry.
                this.ValueOffset = (uint)file.Position;
                byte[] bytes = this.GetValuesAsBytes(file.Header.Endianess);
                file.WriteBytes((uint)(this.ValueCount * this.BytesPerValue), bytes);
            }
        }

        /// <summary>
        /// Out-of-line byte length for laying out the file before writing; embedded entries need no
        /// extra space, so they report 0.
        /// </summary>
        public long GetWriteValuesSize()
        {
            if (!this.IsValueEmbedded)
            {
                return this.ValueCount * this.BytesPerValue;
            }

            return 0;
        }

        /// <summary>
        /// Turns ValueOffset back into four bytes in the file's byte order and keeps the first
        /// count times size bytes; for example, one Short keeps bytes 0 and 1.
        /// </summary>
        private byte[] ReadEmbeddedValueBytes(Endian endianess)
        {
            var valueBuffer = new byte[4];
            EndianHelper.ToBytes(this.ValueOffset, ref valueBuffer, 0, endianess);

            long valueByteCount = this.ValueCount * this.BytesPerValue;

            // Trim the value buffer down to the size that we are returning.
            if ((valueByteCount >= 0) && (valueByteCount <= 4))
            {
                switch ((int)valueByteCount)
                {
                    case 4:
                        return valueBuffer;
                    case 3:
                        return new[] { valueBuffer[0], valueBuffer[1], valueBuffer[2] };
                    case 2:
                        return new[] { valueBuffer[0], valueBuffer[1] };
                    case 1:
                        return new[] { valueBuffer[0] };
                    case 0:
                        return new byte[0];
                }
            }

            throw new InvalidOperationException("ValueByteCount");
        }

        /// <summary>
        /// Pads the value bytes with zeros to four and reads them as a uint in the file's byte
        /// order, so ReadEmbeddedValueBytes recovers the same leading bytes; for example, one Byte
        /// 2A becomes {2A, 0, 0, 0}.
        /// </summary>
        private void WriteEmbeddedValueBytes(byte[] bytes, Endian endianess)
        {
            long valueByteCount = this.ValueCount * this.BytesPerValue;

            // Expand bytes, if necessary, so that there are always at least 4 bytes.
            if ((valueByteCount >= 0) && (valueByteCount <= 4))
            {
                switch ((int)valueByteCount)
                {
                    case 4:
                        break;
                    case 3:
                        bytes = new[] { bytes[0], bytes[1], bytes[2], default(byte) };
                        break;
                    case 2:
                        bytes = new[] { bytes[0], bytes[1], default(byte), default(byte) };
                        break;
                    case 1:
                        bytes = new[] { bytes[0], default(byte), default(byte), default(byte) };
                        break;
                    case 0:
                        bytes = new[] { default(byte), default(byte), default(byte), default(byte) };
                        break;
                }
            }
            else
            {
                throw new InvalidOperationException("ValueByteCount");
            }

            this.ValueOffset = EndianHelper.BytesToUInt(bytes, 0, endianess);
        }
    }
}
