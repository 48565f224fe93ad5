using System.Xml.Serialization;

namespace Fax.Localization
{
    /// <summary>
    /// Describes a single unit of localization.
    /// </summary>
    [XmlType(TypeName = "Item")]
    public class XmlLocalizationElement
    {
        /// <summary>
        /// Initializes a new <see cref="XmlLocalizationElement" /> class.
        /// </summary>
        public XmlLocalizationElement()
        {
            // An empty default keeps the XML text node present and avoids a null Value when the
            // element has no text.
            Value = "";
        }

        /// <summary>
        /// Gets or sets a localization key.
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }
        
        /// <summary>
        /// Gets or sets a localized value for the localization key. The
        /// language of the value is defined by the localization chunk
        /// this localization element belong to.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
