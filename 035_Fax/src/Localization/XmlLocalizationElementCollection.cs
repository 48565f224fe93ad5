using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fax.Localization
{
    /// <summary>
    /// Describes a collection of xml localization elements.
    /// </summary>
    [XmlRoot(ElementName = "Items")]
    public class XmlLocalizationElementCollection : List<XmlLocalizationElement>
    {
    }
}
