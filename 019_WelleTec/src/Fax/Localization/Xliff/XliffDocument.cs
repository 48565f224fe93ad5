/*
 * Maps the root xliff element with its version attribute and one file element; a new instance
 * starts at version "1.0" with an empty file element, so both are written unless replaced.
 */
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
    [XmlRoot(ElementName = "xliff")]
    [System.Diagnostics.DebuggerDisplay("Version={Version}")]
    public class XliffDocument
    {
        public XliffDocument()
        {
            File = new XliffFileElement();
            Version = "1.0";
        }

        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }
        [XmlElement(ElementName = "file")]
        public XliffFileElement File { get; set; }
    }
}
