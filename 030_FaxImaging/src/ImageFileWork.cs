namespace Fax.Imaging
{
    /// <summary>
    /// Image file work.
    /// </summary>
    public class ImageFileWork
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the work.
        /// </summary>
        public FaxFormatterWork Work { get; set; }
    }
}
