using System.Xml.Serialization;

namespace Fax.Applications
{
	/// <summary>
	/// Debug-only client settings, serialized to XML; the constructor defaults are what an absent
	/// element leaves in place.
	/// </summary>
	public class ClientDebugSettings
	{
		/// <summary>
		/// Constructor that sets all values to defaults.
		/// </summary>
		public ClientDebugSettings()
		{
			ApiHostMachineName = "LocalHost";
			// This default list stands when the XML has no CultureNames element.
			CultureNames = new[]
			{
				"en",
				"en-US",
				"en-AU",
				"ar",
				"ar-EG",
				"es",
				"es-ES",
				"fr",
				"fr-CA",
				"fr-FR",
				"ru",
				"ru-RU",
				"zh-CN",
				"zh-Hans",
				"zh-CHS",
				"tr",
				"tr-TR",
				"de",
				"de-DE",
			};
			// Empty strings, not null, so the check for both being provided sees them as absent.
			LoginUsername = "";
			LoginPassword = "";
			EnableWindowsAuthTest = false;
			EnableAutoLogin = false;
		}

		/// <summary>
		/// Name (or IP) of the machine that hosts the ProbeService.exe (main API server).
		/// </summary>
		public string ApiHostMachineName { get; set; }

		/// <summary>
		/// Collection of supported culture names that will be used when auto-updating localization on a debug environment.
		/// Has no effect when not a debug environment.
		/// </summary>
		[XmlArray(ElementName = "CultureNames")]
		public string[] CultureNames { get; set; }

		// If both LoginUsername and LoginPassword are provided, Probe will automatically log in on start up 
		// or after a hard disconnect (if EnableAutoLogin is true)
		public string LoginUsername { get; set; }
		public string LoginPassword { get; set; }
		public bool EnableAutoLogin { get; set; }
		public bool EnableWindowsAuthTest { get; set; }
	}
}
