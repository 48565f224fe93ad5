using System;

namespace Fax.Imaging.Tiff
{
	/// <summary>
	/// Holds no data itself; offset and byte count live in the directory's arrays at stripIndex.
	/// </summary>
	public class TiffStrip
	{
		private readonly TiffDirectory directory;
		private readonly int stripIndex;

		public TiffStrip(TiffDirectory directory, int stripIndex)
		{
			this.directory = directory;
			this.stripIndex = stripIndex;
		}

		/// <summary>
		/// Reads the raw bitmap data for the current strip
		/// </summary>
		/// <returns>The raw bitmap data</returns>
		public byte[] ReadRaw(TiffFile file)
		{
			file.Seek(Offset);

			return file.ReadBytes(Count);
		}

		/// <summary>
		/// Writes the raw bitmap data to the current file
		/// </summary>
		/// <param name="bytes">The bitmap data.</param>
		public void WriteRaw(TiffFile file, byte[] bytes)
		{
			// Capture the position before writing so the strip offset names where these bytes
			// start; the caller must position the file at the intended write location first.
			Offset = file.Position;
			Count = (uint)bytes.Length;

			file.WriteBytes(Count, bytes);
		}

		public long Offset
		{
			get { return this.directory.Info.StripOffsets[this.stripIndex]; }
			// Offsets are stored as 32-bit values, so a position above uint.MaxValue is truncated
			// by this cast.
			set { this.directory.Info.StripOffsets[this.stripIndex] = (UInt32)value; }
		}

		public UInt32 Count
		{
			get { return this.directory.Info.StripByteCounts[this.stripIndex]; }
			set { this.directory.Info.StripByteCounts[this.stripIndex] = value; }
		}
	}
}
