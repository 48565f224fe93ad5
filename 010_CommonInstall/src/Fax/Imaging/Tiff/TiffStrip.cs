/*
 * Gives access to one strip of image data, found through its directory's strip offset and byte
 * count lists at a fixed index. ReadRaw checks that the strip lies inside the file before reading
 * it, and WriteRaw writes at the current position and records that position and the length back
 * into the directory.
 */
using System.IO;

namespace Fax.Imaging.Tiff
{
    public class TiffStrip
    {
        readonly TiffDirectory directory;
        readonly int stripIndex;

        public TiffStrip(TiffDirectory directory, int stripIndex)
        {
            this.directory = directory;
            this.stripIndex = stripIndex;
        }

        public byte[] ReadRaw(TiffFile file)
        {
            var offset = Offset;
            var count = Count;
            // Seeking to the end gives the file length; with a length of 1000, an offset of 900
            // and a count of 200, the check throws because 200 is more than the 100 bytes left.
            file.SeekToEnd();
            long length = file.Position;
            if (offset < 0 || offset > length || count > length - offset)
            {
                throw new InvalidDataException(string.Format("Strip {0} extends beyond the end of the file.", stripIndex));
            }
            file.Seek(offset);
            return file.ReadBytes(count);
        }

        public void WriteRaw(TiffFile file, byte[] bytes)
        {
            // The strip is written wherever the file is positioned, so callers must seek first;
            // the directory values are set before the bytes are written.
            Offset = file.Position;
            Count = (uint)bytes.Length;
            file.WriteBytes(Count, bytes);
        }

        public long Offset
        {
            // Getting and setting go straight to the directory's lists, so setting Offset or Count
            // changes the directory itself.
            get { return directory.Info.StripOffsets[stripIndex]; }
            set { directory.Info.StripOffsets[stripIndex] = (uint)value; }
        }

        public uint Count
        {
            get { return directory.Info.StripByteCounts[stripIndex]; }
            set { directory.Info.StripByteCounts[stripIndex] = value; }
        }
    }
}
