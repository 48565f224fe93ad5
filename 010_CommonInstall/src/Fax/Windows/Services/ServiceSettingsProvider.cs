using System.IO;
using Fax.Storage;

namespace Fax.Windows.Services
{
	/// <summary>
	/// Stores the settings of a service as XML in the product's settings folder, one file per service.
	/// </summary>
	public class ServiceSettingsProvider : XmlStorageProvider
	{
		public ServiceSettingsProvider(string settingsFolder, string serviceName)
		{
			this.Uri = Path.Combine(settingsFolder, serviceName + ".xml");
		}
	}
}
