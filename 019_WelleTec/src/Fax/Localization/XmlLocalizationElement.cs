using System.Xml.Serialization;

namespace Fax.Localization
{
	/// <summary>
	/// A localization data item.
	/// </summary>
	/// <remarks>
	/// Pairs a unique key with some localized value.
	/// </remarks>
	[XmlType(TypeName = "Item")]
	public class XmlLocalizationElement
	{
		/// <summary>
		/// Create a new <see cref="XmlLocalizationElement" /> instance.
		/// </summary>
		public XmlLocalizationElement()
		{
			// Starts as empty rather than null so the storage format translations never see a null
			// value.
			Value = string.Empty;
		}

		/// <summary>
		/// Gets or sets unique key identifying the data item.
		/// </summary>
		[XmlAttribute]
		public string Key { get; set; }

		/// <summary>
		/// Gets or sets localization data item value.
		/// </summary>
		[XmlText]
		public string Value { get; set; }
	}
}
