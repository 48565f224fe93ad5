namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Represents a file specification for the <see cref="TiffHelper.Extract(string, System.Collections.Generic.IEnumerable{TiffHelperFileSpec})"/> action.
    /// </summary>
    public struct TiffHelperFileSpec
    {
        /// <summary>
        /// The count is stored as a plain int. Zero or negative values are rejected later by
        /// EnumerateDirectories.
        /// </summary>
        private readonly string file;
        private readonly int startingImage;
        private readonly int imageCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="TiffHelperFileSpec"/> struct.
        /// </summary>
        /// <param name="file">The file to write images to.</param>
        /// <param name="startingImage">The zero-based index of the first image to extract from the source file.</param>
        /// <param name="imageCount">The number of images from <paramref name="startingImage"/> to extract.</param>
        public TiffHelperFileSpec(string file, int startingImage, int imageCount)
        {
            this.file = file;
            this.startingImage = startingImage;
            this.imageCount = imageCount;
        }

        /// <summary>
        /// Gets the destination file path.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public string File
        {
            get
            {
                return file;
            }
        }

        /// <summary>
        /// Gets the number of images to extract.
        /// </summary>
        /// <value>
        /// The number of images.
        /// </value>
        public int? ImageCount
        {
            // A spec never reports null here, so Extract with a spec always copies an exact count
            // and never copies to the end of the file.
            get
            {
                return imageCount;
            }
        }

        /// <summary>
        /// Gets the zero-based index of the starting image to extract.
        /// </summary>
        /// <value>
        /// The index of the starting image.
        /// </value>
        public int StartingImage
        {
            get
            {
                return startingImage;
            }
        }
    }
}
