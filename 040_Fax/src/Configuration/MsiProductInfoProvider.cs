using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Fax.Storage;
using Fax.WindowsInstaller;
using SystemPath = System.IO.Path;

namespace Fax.Configuration
{
    /// <summary>
    /// A product info provider that uses the Windows Installer to get info.
    /// </summary>
    public class MsiProductInfoProvider : ConfigurationInfoProvider<IProductInfo>, IProductInfoProvider
    {
        /// <summary>
        /// Set together with upgradeCode; once true, the upgrade code can no longer change and
        /// CreateInstance is allowed to run.
        /// </summary>
        private bool frozen;
        private Guid upgradeCode;

        public MsiProductInfoProvider() { }

        public MsiProductInfoProvider(Guid upgradeCode)
        {
            this.upgradeCode = upgradeCode;
            this.frozen = true;
        }

        /// <summary>
        /// Tries to get the installation folder for the product.
        /// </summary>
        /// <returns>The installation folder for the product; 
        /// null is returned if the product is not installed </returns>
        public string TryGetInstallFolder()
        {
            // Reuses already built info without retrying; otherwise SafeInfo is used so a missing
            // product yields null instead of an exception.
            IProductInfo info = AlreadyGotInfo 
                                ? Info 
                                : SafeInfo;
            return info == null ? null : info.InstallFolder;
        }

        /// <summary>
        /// Tries to get the data folder for the product.
        /// </summary>
        /// <returns>The data folder for the product;
        /// null is returned if the product is not installed.</returns>
        public string TryGetDataFolder()
        {
            IProductInfo info = AlreadyGotInfo 
                                ? Info 
                                : SafeInfo;
            return info == null ? null : info.DataFolder;
        }

        /// <summary>
        /// True only when the product is installed for the current user, because CreateInstance
        /// throws for every other state.
        /// </summary>
        public bool IsInstalled
        {
            get { return SafeInfo != null; }
        }

        protected override IProductInfo CreateInstance()
        {
            // Without an upgrade code there is nothing to enumerate related products by, so this
            // fails early instead of reporting "not installed".
            if (!frozen)
                throw new InvalidOperationException("Unable to determine product because the "
                    + "UpgradeCode has not been set.");

            using (MsiHelper helper = MsiHelper.Instance)
            {
                // There should only be one product code corresponding
                // to this upgrade code. It might be installed or
                // not installed, or installed for another user.
                Guid productCode = Guid.Empty;
                // If several related products are not NotInstalled, only the last one enumerated
                // is kept in productCode; the count and the code=state text are gathered but not
                // used past the zero check.
                int count = 0;
                StringBuilder sb = new StringBuilder();

                // look at all possible installations of this product
                foreach (Guid code in helper.EnumRelatedProducts(null, upgradeCode))
                {
                    MsiProductState state = helper.QueryProductState(code);
                    if (state != MsiProductState.NotInstalled)
                    {
                        productCode = code;
                        count++;

                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(code);
                        sb.Append("=");
                        sb.Append(state);
                    }
                }

                // there must be at least one product installed
                if (count == 0)
                    throw CreateInstallException(
                        "No versions of this product are installed.");

                // get the installation state for the current user
                MsiProductState productState = helper.QueryProductState(productCode);
                // Products installed for another user are reported separately, so the caller can
                // tell them apart from a missing install.
                if (productState != MsiProductState.InstalledForCurrentUser)
                {
                    if (productState == MsiProductState.InstalledForAnotherUser)
                        throw CreateInstallException(
                            "Product is not installed for the current user.");
                    else
                        throw CreateInstallException(
                            "Product is not installed.");
                }

                // get the installation path
                string installFolder =
                    helper.GetProductInfo(null, productCode,
                                          "InstallLocation");

                // An empty InstallLocation is treated the same as a missing one.
                if (string.IsNullOrEmpty(installFolder))
                    throw CreateInstallException(
                        "The installation folder cannot be determined.");

                // normalize the installation folder
                installFolder = installFolder.TrimEnd('\\');

                // is the installation folder missing?
                if (!Directory.Exists(installFolder))
                    throw CreateInstallException(
                        string.Format(
                            "The installation folder '{0}' does not exist.",
                            installFolder));

                // get the data folder
                string dataFolder = ReadSavedMsiValue(productCode, "DataDir",
                                                      (string) null);
                // Falls back to a folder under common application data when the product never
                // saved a DataDir value.
                if (string.IsNullOrEmpty(dataFolder))
                    dataFolder = GetDefaultDataFolder(installFolder);

                // ClientUrl defaults to an empty string rather than null, so ProductInfo always
                // receives a string.
                string url = ReadSavedMsiValue(productCode, "ClientUrl", "");

                // figure out the installed version of the product
                string versionString =
                    helper.GetProductInfo(null, productCode,
                                          "VersionString");

                Version installedVersion;
                // An empty or unparsable VersionString fails the whole lookup rather than giving a
                // partial result.
                if (string.IsNullOrEmpty(versionString) ||
                    !Version.TryParse(versionString, out installedVersion))
                    throw CreateInstallException(
                        "The installed version cannot be determined.");

                // get available / installed features
                string[] features =
                    helper.EnumFeatures(null, productCode, false, null);

                // Only features installed locally are kept; advertised, absent or source-run
                // features are dropped.
                List<String> installedFeatures =
                    features
                    .Where(feature => helper.QueryFeatureState(
                        productCode, feature) == MsiFeatureState.Local)
                    .ToList();

                // return what we know
                return new ProductInfo(upgradeCode,
                                       productCode,
                                       installFolder, dataFolder, 
                                       installedVersion,
                                       installedFeatures, url);
            }
        }

        /// <summary>
        /// Returns defaultValue when the product's Uninstall key under HKLM is missing, so a
        /// missing key is not an error.
        /// </summary>
        private static T ReadSavedMsiValue<T>(
            Guid productGuid, string name, T defaultValue)
        {
            // check for values saved in the main product key
            string rootKeyPath =
                "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\" +
                "CurrentVersion\\Uninstall\\" + productGuid.ToString("B");

            if (!Registry.Exists(rootKeyPath))
                return defaultValue;

            return Registry.Read(rootKeyPath, name, defaultValue);
        }

        public static string GetDefaultDataFolder(string installFolder)
        {
            string result = Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData);
            // Uses the last segment of the install folder; for example "C:\Program Files\Acme"
            // gives "Acme", so the result is "C:\ProgramData\Acme". The input must already have
            // its trailing backslash trimmed, or the segment is empty.
            string companyName = installFolder.Substring(
                installFolder.LastIndexOf('\\') + 1);
            result = SystemPath.Combine(result, companyName);
            return result;
        }

        /// <summary>
        /// The upgrade code for the product.
        /// </summary>
        public Guid UpgradeCode
        {
            get { return upgradeCode; }
            set
            {
                // Setting the same value again is allowed even after freezing, so repeated
                // configuration does not throw.
                if (upgradeCode == value)
                    return;

                if (frozen)
                    throw new InvalidOperationException(
                        "UpgradeCode cannot be changed once it has been set.");

                upgradeCode = value;
                frozen = true;
            }
        }

        /// <summary>
        /// The caller sees a general message, and the specific reason is in InnerException.
        /// </summary>
        private static Exception CreateInstallException(string message)
        {
            return new InvalidOperationException(
                "Unable to retrieve product installation information.",
                new Exception(message));
        }
    }
}
