/*
 * Loads and saves dispatcher settings as an XML file in the product's settings folder. A new
 * storage provider is built on each call, so the folder path is looked up through application
 * services every time.
 */
using System.IO;
using Fax.Applications;
using Fax.Configuration;
using Fax.Storage;

namespace Fax.WorkerContract
{
    public static class DispatcherSettingsStorageProvider
    {
        private static XmlStorageProvider GetStorageProvider()
        {
            return new XmlStorageProvider
            {
                Uri = Path.Combine(ApplicationServices
                    .Get<IProductInfoProvider>().Info.SettingsFolder, "Dispatcher.settings.xml")
            };
        }

        public static DispatcherSettings Load()
        {
            return GetStorageProvider().Get<DispatcherSettings>();
        }

        public static void Save(DispatcherSettings settings)
        {
            GetStorageProvider().Save(settings);
        }
    }
}
