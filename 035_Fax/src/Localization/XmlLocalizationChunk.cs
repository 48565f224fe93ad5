namespace Fax.Localization
{
    /// <summary>
    /// Describes a localization chunk, one file.
    /// </summary>
    public class XmlLocalizationChunk
    {
        /// <summary>
        /// Gets information about the localization chunk itself.
        /// </summary>
        public XmlLocalizationChunkDescriptor Descriptor { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether localization data
        /// has been modified.
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Gets localization elements.
        /// </summary>
        public XmlLocalizationElementCollection Elements { get; set; }
    }
}
