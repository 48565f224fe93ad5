/*
 * Builds the runtime paths and settings for a web application from the product and OEM info
 * services. The install and data folders are the product folders joined with the core info's
 * folder names, temporary files go under the data folder, the event source and logo come from OEM
 * info, and the remoting host is fixed to LocalHost.
 */
namespace Fax.Iis
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using Fax.Applications;
	using Fax.Configuration;

	/// <summary>
	/// The attribute makes the debugger step over these methods instead of into them.
	/// </summary>
	[DebuggerStepThrough]
	public class WebAppRuntimeInfoProvider : IAppRuntimeInfoProvider
	{
		private readonly ClientDebugSettings defaultDebugSettings;

		public WebAppRuntimeInfoProvider()
			: this(new ClientDebugSettings())
		{
		}

		public WebAppRuntimeInfoProvider(ClientDebugSettings defaultDebugSettings)
		{
			this.defaultDebugSettings = defaultDebugSettings;
		}

		public AppRuntimeInfo Get(AppCoreInfo coreInfo)
		{
			var productInfo = ApplicationServices.Get<IProductInfoProvider>(null).Info;
			var oemInfo = ApplicationServices.Get<IOemInfoProvider>(null).Info;

			// Path.Combine joins the product folder with the core info's folder name, e.g.
			// C:\Prog\Fax and Web give C:\Prog\Fax\Web; a rooted folder name replaces the product
			// folder altogether.
			var installFolder = Path.Combine(productInfo.InstallFolder, coreInfo.ProgramFolderName);
			var dataFolder = Path.Combine(productInfo.DataFolder, coreInfo.DataFolderName);
			var settingsFolder = productInfo.SettingsFolder;
			var eventSource = oemInfo.EventLogName;
			var logo = oemInfo.SmallLogo;
			var remotingHost = "LocalHost";
			var isVanitySet = false;
			ClientDebugSettings debugSettings = null;

			var temporaryFolder = Path.Combine(dataFolder, "TemporaryFiles");
			// The name and version are those of the assembly containing this class, not of the
			// hosting web application.
			var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
			var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

			return new AppRuntimeInfo(installFolder, dataFolder, settingsFolder, temporaryFolder, eventSource, logo, remotingHost, assemblyName, assemblyVersion, debugSettings, isVanitySet);
		}
	}
}
