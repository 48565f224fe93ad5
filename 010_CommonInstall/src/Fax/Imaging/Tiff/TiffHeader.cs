/*
 * Reads and writes the 8-byte TIFF header: a byte-order word, the magic number 42, and a 4-byte
 * offset to the first directory. TiffFile calls Read or Write while it opens. The Endianess set
 * here governs every later multi-byte read and write.
 */
namespace Fax.Imaging.Tiff
{
    using System;

    using Fax.Localization;

    public class TiffHeader
    {
        /// <summary>
        /// Both bytes of each byte-order marker are equal, so it reads the same in either byte
        /// order.
        /// </summary>
        private const ushort HeaderLittleEndianWord = 0x4949;
        private const ushort HeaderBigEndianWord = 0x4D4D;
        private const ushort HeaderMagicWord = 42;

        public void Read(TiffFile file)
        {
            var word1 = file.ReadUShort();
            switch (word1)
            {
                case HeaderLittleEndianWord:
                    this.Endianess = IO.Endian.Little;
                    break;

                case HeaderBigEndianWord:
                    this.Endianess = IO.Endian.Big;
                    break;

                default:
                    throw new InvalidOperationException(new LocalizedString(GetType(), "Read.InvalidEndianWord", "Invalid TIFF header: first word was not one of the two allowable values."));
            }

            var word2 = file.ReadUShort();
            if (word2 != HeaderMagicWord)
            {
                throw new InvalidOperationException(new LocalizedString(GetType(), "Read.InvalidMagicWord", "Invalid TIFF header: second word was not the expected value."));
            }

            // ReadOffset rejects offsets 1 to 7. An offset of 0 is kept and only adds a warning.
            this.FirstDirectoryOffset = file.ReadOffset();
            if (this.FirstDirectoryOffset == 0)
            {
                file.Warnings.Add("File does not contain any directories.");
            }
        }

        public void Write(TiffFile file)
        {
            // Any byte order other than Big is written as little-endian.
            file.WriteUInt16(Endianess == Fax.IO.Endian.Big ? HeaderBigEndianWord : HeaderLittleEndianWord);
            file.WriteUInt16(HeaderMagicWord);
            file.WriteOffset(FirstDirectoryOffset);
        }

        /// <summary>
        /// The offset field sits at byte 4, after the two 2-byte words. The earlier position is
        /// restored afterwards so writing can continue where it left off.
        /// </summary>
        public void RewriteFirstDirectoryOffset(TiffFile file)
        {
            var previousPosition = file.Position;

            file.Seek(4);
            file.WriteOffset(this.FirstDirectoryOffset);

            file.Seek(previousPosition);
        }

        public IO.Endian Endianess { get; set; }
        
        public long FirstDirectoryOffset { get; set; }
    }
}
