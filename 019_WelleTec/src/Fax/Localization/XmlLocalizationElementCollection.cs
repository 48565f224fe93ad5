using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fax.Localization
{
	/// <summary>
	/// A list of <see cref="XmlLocalizationElement" /> objects.
	/// </summary>
	[XmlRoot(ElementName = "Items")]
	public class XmlLocalizationElementCollection : List<XmlLocalizationElement>
	{
	}
}
