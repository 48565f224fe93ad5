/*
 * Adds the IIS site and virtual directory names to the application core info. The provider asks
 * its base for the common core info and wraps it in a WebAppCoreInfo that carries the two names
 * stored at construction.
 */
namespace Fax.Iis
{
	using Fax.Applications;
	using Fax.Configuration;
	using Fax.Localization;

	/// <summary>
	/// Copies every base value through the base copy constructor and adds the two names, which are
	/// read-only from outside.
	/// </summary>
	public class WebAppCoreInfo : AppCoreInfo
	{
		public WebAppCoreInfo(AppCoreInfo coreInfo, string siteName, string virtualDirectoryName)
			: base(coreInfo)
		{
			SiteName = siteName;
			VirtualDirectoryName = virtualDirectoryName;
		}

		public string SiteName
		{
			get;
			private set;
		}

		public string VirtualDirectoryName
		{
			get;
			private set;
		}
	}

	public class WebAppCoreInfoProvider : AppCoreInfoProvider
	{
		private readonly string siteName;
		private readonly string virtualDirectoryName;

		public WebAppCoreInfoProvider(LocalizedString displayName, string eventSourceName, string programFolderName, string dataFolderName, string siteName, string virtualDirectoryName)
			: base(displayName, eventSourceName, programFolderName, dataFolderName)
		{
			this.siteName = siteName;
			this.virtualDirectoryName = virtualDirectoryName;
		}

		/// <summary>
		/// One common name fills the resource key, event source, program folder, data folder and
		/// virtual directory name, and the site is fixed to "Default Web Site"; e.g. "Fax" yields
		/// the virtual directory Fax on that site.
		/// </summary>
		public WebAppCoreInfoProvider(string commonName, string invariantDisplayName)
			: this(new LocalizedString(typeof(WebAppCoreInfoProvider), commonName, invariantDisplayName), commonName, commonName, commonName, "Default Web Site", commonName)
		{
		}

		public override AppCoreInfo Get()
		{
			var coreInfo = base.Get();
			return new WebAppCoreInfo(coreInfo, siteName, virtualDirectoryName);
		}
	}
}
