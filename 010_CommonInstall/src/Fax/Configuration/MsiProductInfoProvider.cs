using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Fax.WindowsInstaller;

namespace Fax.Configuration
{
	/// <summary>
	/// <see cref="IProductInfoProvider"/> implementation for applications deployed using an MSI.
	/// </summary>
	public class MsiProductInfoProvider : ConfigurationInfoProvider<IProductInfo>, IProductInfoProvider
	{

		/// <summary>
		/// Set once the upgrade code is assigned, by constructor or setter; CreateInstance refuses
		/// to run until then.
		/// </summary>
		private bool frozen;
		private Guid upgradeCode;

		/// <summary>
		/// Initializes a new instance of the <see cref="MsiProductInfoProvider"/> class.
		/// </summary>
		/// <remarks>
		/// This initializer requires the <see cref="UpgradeCode"/> to be set prior to using the 
		/// instance.
		/// </remarks>
		public MsiProductInfoProvider()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MsiProductInfoProvider" /> class.
		/// </summary>
		/// 
		/// <param name="upgradeCode">
		/// Unique identifier (GUID) for the MSI package family.
		/// </param>
		public MsiProductInfoProvider(Guid upgradeCode)
		{
			this.upgradeCode = upgradeCode;
			frozen = true;
		}

		/// <summary>
		/// <see cref="IProductInfoProvider.TryGetInstallFolder"/> implementation.
		/// </summary>
		public string TryGetInstallFolder()
		{
			// Once info has been read it is reused; before that SafeInfo is consulted, and null
			// means the product could not be resolved.
			IProductInfo info = AlreadyGotInfo ? Info : SafeInfo;
			if (info == null) return null;
			return info.InstallFolder;
		}

		/// <summary>
		/// <see cref="IProductInfoProvider.TryGetDataFolder"/> implementation.
		/// </summary>
		public string TryGetDataFolder()
		{
			IProductInfo info = AlreadyGotInfo ? Info : SafeInfo;
			if (info == null) return null;
			return info.DataFolder;
		}
		/// <summary>
		/// <c>true</c> when the product is installed; otherwise <c>false</c>.
		/// </summary>
		public bool IsInstalled { get { return (SafeInfo != null); } }
	

		/// <summary>
		/// Initializes the <see cref="IConfigurationInfoProvider{IProductInfo}" />
		/// instance for consumption by the <see cref="ConfigurationInfoProvider{ProductInfo}" />
		/// class.
		/// </summary>
		protected override IProductInfo CreateInstance()
		{
			if (!frozen)
			{
				throw new InvalidOperationException("Unable to determine product because the UpgradeCode has not been set.");

			}
			// Every related product code that is installed in any state is counted; the last one
			// found is the one used below.
			using (MsiHelper helper = MsiHelper.Instance)
			{
				Guid productCode = Guid.Empty;
				int count = 0;
				StringBuilder sb = new StringBuilder();
				foreach (Guid p in helper.EnumRelatedProducts(null, upgradeCode))
				{
					MsiProductState state = helper.QueryProductState(p);
					if (state != MsiProductState.NotInstalled)
					{
						productCode = p;
						count++;
						if (sb.Length > 0) sb.Append(", ");
						sb.Append(p);
						sb.Append('=');
						sb.Append(state);
					}
				}
				// No installed member of the family means there is nothing to describe.
				if (count == 0)
				{
					throw CreateInstallException(
						"No versions of this product are installed.");
				}

				// Only a per-current-user or machine-independent state of InstalledForCurrentUser
				// is accepted; another user's install gets its own message.
				MsiProductState productState = helper.QueryProductState(productCode);
				if (productState != MsiProductState.InstalledForCurrentUser)
				{
					if (productState == MsiProductState.InstalledForAnotherUser)
					{
						throw CreateInstallException(
							"Product is not installed for the current user.");
					}
					throw CreateInstallException("Product is not installed.");
				}

				string installPath = helper.GetProductInfo(null, productCode, "InstallLocation");
				if (String.IsNullOrEmpty(installPath))
				{
					throw CreateInstallException(
						"The installation folder cannot be determined.");
				}
				string installFolder = installPath;
				// A trailing backslash is removed so the existence check and GetDefaultDataFolder
				// see the last folder name, e.g. C:\Fax\ becomes C:\Fax.
				installPath = installFolder.TrimEnd('\\');
				if (!Directory.Exists(installPath))
				{
					throw CreateInstallException(
						String.Format("The installation folder '{0}' does not exist.",
							installPath));
				}

				// A DataDir saved under the product's uninstall key wins; otherwise the data
				// folder is derived from the install folder.
				string dataFolder = ReadSavedMsiValue<string>(productCode, "DataDir", null);
				if (String.IsNullOrEmpty(dataFolder)) dataFolder = GetDefaultDataFolder(installPath);

				string managerUrl = ReadSavedMsiValue<string>(productCode, "ClientUrl", "");

				string installedVersion = helper.GetProductInfo(null, productCode, "VersionString");

				Version version;
				// A missing or unparsable version string aborts, so ProductInfo always receives a
				// valid Version.
				if (String.IsNullOrEmpty(installedVersion) ||
					!Version.TryParse(installedVersion, out version))
				{
					throw CreateInstallException(
						"The installed version cannot be determined.");
				}

				string[] featureNames = helper.EnumFeatures(null, productCode, false, null);

				// Only features installed locally are kept; advertised, absent or source features
				// are dropped.
				List<string> installedFeatures = featureNames.Where(feature =>
					helper.QueryFeatureState(productCode, feature) == MsiFeatureState.Local)
					.ToList();

				return new ProductInfo(upgradeCode, productCode, installPath, dataFolder,
					version, installedFeatures, managerUrl);
			}
		}

		private static T ReadSavedMsiValue<T>(Guid productGuid, string name, T defaultValue)
		{
			// The product code is formatted in braces, e.g. {xxxxxxxx-...}, which is how the
			// uninstall key is named.
			string keyPath = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productGuid.ToString("B");
			if (!Storage.Registry.Exists(keyPath)) return defaultValue;
			return Storage.Registry.Read(keyPath, name, defaultValue);
		}

		/// <summary>
		/// Gets the default data folder from the specified install folder.
		/// </summary>
		/// <param name="installFolder">The install folder.</param>
		/// <returns>The default data folder.</returns>
		public static string GetDefaultDataFolder(string installFolder)
		{
			string folder = Environment.GetFolderPath(
				Environment.SpecialFolder.CommonApplicationData);
			// Takes the text after the last backslash, e.g. C:\Program Files\Fax gives Fax, so the
			// result is the common application data folder plus Fax.
			string last = installFolder.Substring(installFolder.LastIndexOf('\\') + 1);
			folder = Path.Combine(folder, last);
			return folder;
		}


		/// <summary>
		/// The unique identifier uniquely identifying the related MSI packages 
		/// as a family.
		/// </summary>
		/// <remarks>
		/// <para>This value can be set exactly once per instance.</para>
		/// </remarks>
		public Guid UpgradeCode
		{
			get
			{
				return upgradeCode;
			}
			set
			{
				// Assigning the current value again is a no-op, so repeating the same code after
				// it is frozen does not throw.
				if (upgradeCode == value) return;
				if (frozen) throw new InvalidOperationException("UpgradeCode cannot be changed once it has been set.");
				upgradeCode = value;
				frozen = true;
			}
		}

		private static Exception CreateInstallException(string message)
		{
			// All failures share one outer message with the specific reason kept as the inner
			// exception.
			return new InvalidOperationException(
				"Unable to retrieve product installation information.",
				new Exception(message));
		}

	}
}
