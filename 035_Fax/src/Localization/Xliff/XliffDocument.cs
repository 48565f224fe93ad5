using System.Diagnostics;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
    /// <summary>
    /// Represents an XLIFF document.
    /// </summary>
    [XmlRoot(ElementName = "xliff")]
    [DebuggerDisplay("Version={Version}")]
    public class XliffDocument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XliffDocument"/> class.
        /// </summary>
        public XliffDocument()
        {
            // Defaults give a new document a file element and version "1.0". Deserialization
            // overwrites them when the XML supplies values.
            this.File = new XliffFileElement();
            this.Version = "1.0";
        }

        /// <summary>
        /// Gets or sets the XLIFF document version.
        /// </summary>
        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the file being translated.
        /// </summary>
        [XmlElement(ElementName = "file")]
        public XliffFileElement File { get; set; }
    }
}
