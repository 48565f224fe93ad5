namespace Fax.Localization
{
    /// <summary>
    /// Describes a localization chunk.
    /// </summary>
    public class XmlLocalizationChunkDescriptor
    {
        /// <summary>
        /// Gets or sets the pool of localization.
        /// </summary>
        public string Pool { get; set; }
        
        /// <summary>
        /// Gets or sets the language of localization.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the name of the file that contains the localization
        /// data.
        /// </summary>
        public string FileName { get; set; }
    }
}
