/*
 * Reads, writes and patches the 8-byte TIFF header: a byte-order word, the magic number 42, and
 * the offset of the first directory. Read sets the Endianess that every later TiffFile read relies
 * on. Write emits the header at the current position, and RewriteFirstDirectoryOffset updates its
 * offset field once a directory has been placed.
 */
using System;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
    public class TiffHeader
    {
        const ushort HeaderLittleEndianWord = 0x4949;

        const ushort HeaderBigEndianWord = 0x4D4D;

        const ushort HeaderMagicWord = 42;

        public void Read(TiffFile file)
        {
            // Both marker words repeat the same byte twice, so they read the same in either byte
            // order and can be checked before Endianess is known.
            ushort endianWord = file.ReadUShort();
            switch (endianWord)
            {
                case HeaderLittleEndianWord:
                    this.Endianess = Endian.Little;
                    break;
                case HeaderBigEndianWord:
                    this.Endianess = Endian.Big;
                    break;
                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "Read.InvalidEndianWord", "Invalid TIFF header: first word was not one of the two allowable values."));
            }
            // The magic number is read with the byte order just found, and it must be 42.
            ushort magicWord = file.ReadUShort();
            if (magicWord != HeaderMagicWord)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "Read.InvalidMagicWord", "Invalid TIFF header: second word was not the expected value."));
            }

            // ReadOffset rejects values from 1 to 7. An offset of 0 is accepted but recorded as a
            // warning.
            this.FirstDirectoryOffset = file.ReadOffset();
            if (this.FirstDirectoryOffset == 0)
            {
                file.Warnings.Add("File does not contain any directories.");
            }
        }

        public void Write(TiffFile file)
        {
            file.WriteUInt16(this.Endianess == Endian.Big ? HeaderBigEndianWord : HeaderLittleEndianWord);
            file.WriteUInt16(HeaderMagicWord);
            file.WriteOffset(this.FirstDirectoryOffset);
        }

        /// <summary>
        /// The offset field starts at byte 4, after the two header words. The position is saved and
        /// restored, so a caller that is appending data can continue where it left off. For
        /// example, after writing a directory at 1024, set FirstDirectoryOffset to 1024 and call
        /// this method.
        /// </summary>
        public void RewriteFirstDirectoryOffset(TiffFile file)
        {
            long currentPosition = file.Position;
            file.Seek(4);
            file.WriteOffset(this.FirstDirectoryOffset);
            file.Seek(currentPosition);
        }

        public Endian Endianess { get; set; }

        public long FirstDirectoryOffset { get; set; }
    }
}
