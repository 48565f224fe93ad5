namespace Fax.Localization
{
	/// <summary>
	/// Models a chunk of XML localization data.
	/// </summary>
	public class XmlLocalizationChunk
	{
		/// <summary>
		/// Gets or sets descriptor identifying the chunk (e.g. pool + language).
		/// </summary>
		public XmlLocalizationChunkDescriptor Descriptor { get; set; }

		/// <summary>
		/// Gets or sets a value indicating that the chunk data needs to be saved.
		/// </summary>
		public bool Modified { get; set; }

		/// <summary>
		/// Gets or sets localization data elements.
		/// </summary>
		public XmlLocalizationElementCollection Elements { get; set; }
	}
}
