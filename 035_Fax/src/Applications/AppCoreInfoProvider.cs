using Fax.Localization;

namespace Fax.Applications
{
    public class AppCoreInfoProvider : IAppCoreInfoProvider
    {
        private readonly LocalizedString displayName;
        private readonly string dataFolderName;
        private readonly string eventSourceName;
        private readonly string programFolderName;

        /// <summary>
        ///     Initializes a new instance of the AppCoreInfoProvider class.
        /// </summary>
        public AppCoreInfoProvider(LocalizedString displayName, string eventSourceName, string programFolderName, string dataFolderName)
        {
            this.displayName = displayName;
            this.eventSourceName = eventSourceName;
            this.programFolderName = programFolderName;
            this.dataFolderName = dataFolderName;
        }

        /// <summary>
        /// The single common name becomes the localization key, the event source, the program
        /// folder and the data folder all at once, so all four always match.
        /// </summary>
        public AppCoreInfoProvider(string commonName, string invariantDisplayName)
            : this(new LocalizedString(typeof(AppCoreInfoProvider), commonName, invariantDisplayName), commonName, commonName, commonName)
        {
        }

        /// <summary>
        ///     Gets information about an AlraVia application's core features.
        /// </summary>
        /// <returns>Core information about an AlraVia application.</returns>
        public virtual AppCoreInfo Get()
        {
            // A new AppCoreInfo is returned on every call; AppInfo caches the first one, so
            // overriding this does not change an already-read Core.
            return new AppCoreInfo(displayName, eventSourceName, programFolderName, dataFolderName);
        }
    }
}
