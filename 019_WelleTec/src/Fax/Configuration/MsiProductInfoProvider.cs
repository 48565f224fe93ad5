/*
 * Looks up a Windows Installer product by its upgrade code and builds an IProductInfo for the copy
 * installed for the current user. That info holds the product code, install folder, data folder,
 * version, locally installed features and a client URL. The upgrade code must be set once, through
 * the constructor or the UpgradeCode setter, because CreateInstance throws until then.
 * CreateInstance asks MsiHelper for related products, their states, properties and features. It
 * reads two extra values from the product's Uninstall registry key through ReadSavedMsiValue. The
 * TryGet methods and IsInstalled read the result through the base class's Info and SafeInfo
 * members.
 */
using System;
using System.Linq;
using System.IO;
using Fax.WindowsInstaller;

namespace Fax.Configuration
{
    public class MsiProductInfoProvider : ConfigurationInfoProvider<IProductInfo>, IProductInfoProvider
    {
        /// <summary>
        /// Becomes true once an upgrade code is assigned; from then on the code cannot change and
        /// CreateInstance may run.
        /// </summary>
        private bool frozen;
        private Guid upgradeCode;

        public MsiProductInfoProvider()
        {
        }

        /// <summary>
        /// Sets and freezes the upgrade code in one step, so afterwards the UpgradeCode setter
        /// accepts only this same value.
        /// </summary>
        public MsiProductInfoProvider(Guid upgradeCode)
        {
            this.upgradeCode = upgradeCode;
            frozen = true;
        }

        /// <summary>
        /// Tries to read the previously saved location for the installation folder
        /// stored in the registry. If the value doesn't exist, then null returns.
        /// </summary>
        /// <returns></returns>
        public string TryGetInstallFolder()
        {
            // Uses Info once the base reports it has already been obtained, otherwise SafeInfo; a
            // null from either gives a null folder.
            IProductInfo info = AlreadyGotInfo ? Info : SafeInfo;

            if (info == null)
            {
                return null;
            }

            return info.InstallFolder;
        }

        /// <summary>
        /// Tries to read the previously saved location for the data folder
        /// stored in the registry.  If the value doesn't exist, then null returns.
        /// </summary>
        /// <returns></returns>
        public string TryGetDataFolder()
        {
            // Same lookup as TryGetInstallFolder, returning the data folder instead.
            IProductInfo info = AlreadyGotInfo ? Info : SafeInfo;

            if (info == null)
            {
                return null;
            }

            return info.DataFolder;
        }

        /// <summary>
        /// Returns whether or not the product is installed. (For some definition of installed.)
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                return (SafeInfo != null);
            }
        }

        protected override IProductInfo CreateInstance()
        {
            if (!frozen)
            {
                throw new InvalidOperationException("Unable to determine product because the UpgradeCode has not been set.");
            }

            using (MsiHelper helper = MsiHelper.Instance)
            {
                Guid productCode = Guid.Empty;
                int installedCount = 0;
                var productCodesDebug = new System.Text.StringBuilder();

                // Each related product that is not NotInstalled is counted and overwrites
                // productCode, so the last one enumerated wins; e.g. A (installed) then B
                // (installed for another user) leaves productCode = B and the count at 2.
                foreach (Guid p in helper.EnumRelatedProducts(null, upgradeCode))
                {
                    var state = helper.QueryProductState(p);

                    if (state != MsiProductState.NotInstalled)
                    {
                        productCode = p;
                        installedCount++;

                        if (productCodesDebug.Length > 0)
                        {
                            productCodesDebug.Append(", ");
                        }
                        productCodesDebug.Append(p.ToString());
                        productCodesDebug.Append("=");
                        productCodesDebug.Append(state.ToString());
                    }
                }

                // With none counted, productCode is still Guid.Empty, so stopping here avoids
                // querying an empty code.
                if (installedCount == 0)
                {
                    throw CreateInstallException("No versions of this product are installed.");
                }


                // The state is queried again for the chosen code, and only a product installed for
                // the current user gets past this switch.
                switch (helper.QueryProductState(productCode))
                {
                    case MsiProductState.InstalledForCurrentUser:
                        //Everything is fine.  This is the expected option.
                        break;
                    case MsiProductState.InstalledForAnotherUser:
                        throw CreateInstallException("Product is not installed for the current user.");
                    default:
                        throw CreateInstallException("Product is not installed.");
                }

                var installFolder = helper.GetProductInfo(null, productCode, "InstallLocation");

                if (string.IsNullOrEmpty(installFolder))
                {
                    throw CreateInstallException("The installation folder cannot be determined.");
                }

                // Trailing backslashes are removed so GetDefaultDataFolder finds the last folder
                // name: 'C:\Apps\Fax\' becomes 'C:\Apps\Fax', whose last segment is 'Fax'.
                installFolder = installFolder.TrimEnd('\\');

                if (!Directory.Exists(installFolder))
                {
                    throw CreateInstallException(string.Format("The installation folder '{0}' does not exist.", installFolder));
                }

                // A missing Uninstall key gives null here, which falls back to the default data
                // folder below.
                var dataFolder = ReadSavedMsiValue<string>(productCode, "DataDir", null);

                if (string.IsNullOrEmpty(dataFolder))
                {
                    dataFolder = GetDefaultDataFolder(installFolder);
                }

                // A missing Uninstall key gives an empty client URL rather than null.
                var clientUrl = ReadSavedMsiValue<string>(productCode, "ClientUrl", "");

                var versionString = helper.GetProductInfo(null, productCode, "VersionString");

                if (string.IsNullOrEmpty(versionString) || (!Version.TryParse(versionString, out var version)))
                {
                    throw CreateInstallException("The installed version cannot be determined.");
                }

                var names = helper.EnumFeatures(null, productCode, false, null);

                // Only features whose state is Local are kept; features in any other state are
                // dropped.
                var states = names.Where(feature => helper.QueryFeatureState(productCode, feature) == MsiFeatureState.Local).ToList();

                return new ProductInfo(upgradeCode, productCode, installFolder, dataFolder, version, states, clientUrl);
            }

        }

        private static T ReadSavedMsiValue<T>(Guid productGuid, string name, T defaultValue)
        {
            // The key name is the product code in braced 'B' format under the machine-wide
            // Uninstall key.
            var registryPath = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productGuid.ToString("B");

            if (!Fax.Storage.Registry.Exists(registryPath))
            {
                return defaultValue;
            }

            return Fax.Storage.Registry.Read(registryPath, name, defaultValue); 
        }

        //This is obviously prone to error as it just blindly assumes that this is the
        //location where the product data should be.
        public static string GetDefaultDataFolder(string installFolder)
        {
            // Combines the common application data folder with the install folder's last segment;
            // with no backslash in installFolder, LastIndexOf gives -1 and the whole string is
            // used.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string localFolder = installFolder.Substring(installFolder.LastIndexOf('\\') + 1);

            folder = Path.Combine(folder, localFolder);

            return folder;  
        }

        public Guid UpgradeCode
        {
            get
            {
                return upgradeCode;
            }
            set
            {
                // Assigning the current value is a no-op even when frozen; assigning Guid.Empty to
                // a new instance returns here and leaves it unfrozen, so CreateInstance still
                // throws.
                if (upgradeCode == value)
                {
                    return;
                }

                if (frozen)
                {
                    throw new InvalidOperationException("UpgradeCode cannot be changed once it has been set.");
                }

                upgradeCode = value;
                frozen = true;
            }
        }

        private static Exception CreateInstallException(string message)
        {
            // The given detail becomes the inner exception under a fixed outer message, so every
            // failure shows the same top-level text.
            return new InvalidOperationException("Unable to retrieve product installation information.", new Exception(message));
        }
    }
}
