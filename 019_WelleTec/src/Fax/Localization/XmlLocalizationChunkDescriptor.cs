namespace Fax.Localization
{
	/// <summary>
	/// Models a localization data chunk.
	/// </summary>
	public class XmlLocalizationChunkDescriptor
	{
		/// <summary>
		/// Gets or sets data pool.
		/// </summary>
		public string Pool { get; set; }

		/// <summary>
		/// Gets or sets localization data language code;
		/// </summary>
		public string Language { get; set; }

		/// <summary>
		/// Gets or sets localization data current file name.
		/// </summary>
		public string FileName { get; set; }

	}
}
