using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Lorvidex.Solo.Licensing;
using Lorvidex.Solo.Serialization;
using Lorvidex.Solo.Licensing.Properties;

namespace Lorvidex.Solo.Licensing
{
    /// <summary>
    /// The <b>LicenseUtilities</b> class contains various methods used in
    /// working with product licenses for Lorvidex products
    /// </summary>
    /// 
    /// <remarks>
    /// The license of a product is read from a signed XML file in the
    /// common application data folder.  With this class you may obtain
    /// values for the feature(s) contained in a license, verify that the
    /// file containing the license exists, check the license expiration
    /// date, and obtain the date the file was last written.
    /// </remarks>
    [ComVisible(false)]
    public sealed class LicenseUtilities
    {
        /// <summary>
        /// The license file name is the product name as stored by GetInstance plus this extension.
        /// Since names are upper-cased there, "Widget" is looked up as "WIDGET.xml".
        /// </summary>
        private const string LicenseExtension = ".xml";

        private const string CompanyName = "Lorvidex";

        /// <summary>
        /// This is relative to the common application data folder. The backslash is converted for
        /// the running system in LicenseFolder.
        /// </summary>
        private const string LorvidexFolder = "Lorvidex\\Licenses";

        /// <summary>
        /// The configuration file sits in the company folder itself, one level above the Licenses
        /// folder.
        /// </summary>
        private const string ConfigurationFileName =
            "Lorvidex.Licensing.config";

        /// <summary>
        /// This template is written only when no configuration file exists. RegisterProduct needs
        /// the Products element, or it saves nothing.
        /// </summary>
        private const string ConfigurationTemplate =
            "<?xml version=\"1.0\" encoding=\"utf-8\" ?><configuration><Products/></configuration>";

        private const string ProductsXPath = "/configuration/Products";

        private const string XmlElementProduct = "Product";

        private const string XmlElementName = "name";

        private const string XmlElementVersion = "version";

        private const string ProductXPath = "/configuration/Products/Product";

        /// <summary>
        /// This is only the public half of an RSA key, in the XML form read by FromXmlString. A
        /// license file verifies only if it was signed with the matching private key.
        /// </summary>
        private const string PublicKey =
            "<RSAKeyValue><Modulus>1610zrUqPRpSRxLnhKG6vW8SA/h7p+462kTipE8SnlbUWW94HwwtJYV846hd0a0/v0bbnLew3vnhKfHSJq9TdsMjUu5Pad0q4s6lr8ZISLWdZ6nn3CQgOwbu9TM0Jljx4AetlJ8OZPs/BzRQzb+n+gcCgq9J2GQHs73WctjGITE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// This is the static dictionary instance which holds all instances
        /// of the LicenseUtilities class in this AppDomain
        /// </summary>
        private static readonly Dictionary<string, LicenseUtilities>
            m_instanceCollection = new Dictionary<string, LicenseUtilities>();

        /// <summary>
        /// The padlock object
        /// </summary>
        private static readonly object m_padlock = new object();

        /// <summary>
        /// The product name
        /// </summary>
        private string m_productName;

        /// <summary>
        /// The license file path
        /// </summary>
        private string m_licenseFilePath;

        /// <summary>
        /// The constructor is private so that instances come only from GetInstance, one per
        /// upper-cased product name.
        /// </summary>
        private LicenseUtilities()
        {
            // Prevent object instantiation.
        }

        /// <summary>
        ///     The product of which the conforming tool or product is comprised
        /// </summary>
        internal string ProductName
        {
            get
            {
                return m_productName;
            }
            private set
            {
                m_productName = value;
            }
        }

        /// <summary>
        ///     The absolute path for the file containing the licensing information
        /// </summary>
        internal string LicenseFilePath
        {
            get
            {
                return m_licenseFilePath;
            }
            private set
            {
                m_licenseFilePath = value;
            }
        }

        /// <summary>
        /// <para>
        /// Returns the single instance of this class for the given product
        /// name within the AppDomain.
        /// </para>
        ///
        /// <para>
        /// Product names are compared without regard to case; one instance
        /// is kept per product name.
        /// </para>
        /// </summary>
        /// 
        /// <param name="productName">
        /// The name of the product whose license is used
        /// </param>
        /// 
        /// <returns>
        /// An instance of the <c>LicenseUtilities</c> class for the product.
        /// </returns>
        [ComVisible(false)]
        public static LicenseUtilities GetInstance(string productName)
        {
            // An empty name is rejected before locking, so no instance is ever keyed by an empty
            // string.
            if (string.IsNullOrEmpty(productName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_NAME_NULL,
                    new ArgumentNullException("productName"));
            }

            // The lock makes the check and the add one step. Two threads asking for the same
            // product get the same instance, and neither fails on a duplicate key.
            lock (m_padlock)
            {
                // Keying by the invariant upper-case form makes "widget" and "Widget" share one
                // instance. ProductName, which also becomes the file name, is therefore always
                // upper case.
                var productNameFormatted = productName.ToUpperInvariant();
                if (!m_instanceCollection.ContainsKey(productNameFormatted))
                {
                    m_instanceCollection.Add(
                        productNameFormatted, new LicenseUtilities());
                    // ProductName is assigned only here, once, when the instance is created.
                    m_instanceCollection[productNameFormatted].ProductName = 
                        productNameFormatted;
                }

                return m_instanceCollection[productNameFormatted];
            }
        }

        /// <summary>
        /// Obtains the value of a license feature 
        /// </summary>
        /// 
        /// <param name="featureName">
        /// The product license feature being checked
        /// </param>
        /// 
        /// <param name="productVersion">
        /// The intended version of the product for which features are being
        /// retrieved
        /// </param>
        /// 
        /// <returns>
        /// Value for the license feature, or <c>null</c> if the feature is
        /// not contained in the license or is deactivated
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        public string GetProductFeatureValue(
            string featureName, string productVersion)
        {
            // An empty feature name returns null without reading the license, so it never throws.
            if (string.IsNullOrEmpty(featureName))
            {
                return null;
            }

            // This can throw when the license file is missing, badly signed, expired or not
            // activated for this machine.
            var feature = GetProductFeature(featureName, productVersion);
            // A deactivated feature is reported exactly like an absent one.
            if (feature == null || feature.Status == StatusType.Deactivated)
            {
                return null;
            }

            return feature.Value;
        }

        /// <summary>
        /// Obtains the value of a license feature and converts it to an 
        /// integer value before returning.
        /// </summary>
        /// 
        /// <param name="featureName">
        /// The product license feature being checked
        /// </param>
        /// 
        /// <param name="productVersion">
        /// The intended version of the product for which features are being
        /// retrieved
        /// </param>
        /// 
        /// <returns>
        /// Value for the license feature, or 0 if the feature is not
        /// contained in the license
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        public int GetProductFeatureValueAsInt(
            string featureName, string productVersion)
        {
            // Missing, deactivated or empty values all map to 0. Only a non-empty value that is
            // not a number throws.
            if (string.IsNullOrEmpty(featureName))
            {
                return 0;
            }

            string featureValue = GetProductFeatureValue(
                featureName, productVersion);

            if (string.IsNullOrEmpty(featureValue))
            {
                return 0;
            }

            try
            {
                // The value is parsed with the invariant culture. "12" gives 12, while "1.5" or
                // "2147483648" throws and is wrapped.
                return Convert.ToInt32(
                    featureValue, CultureInfo.InvariantCulture);
            }
            catch (System.Exception e)
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_VALUE_CONVERSION, e);
            }
        }

        /// <summary>
        /// Obtains the value of a license feature and converts it to a boolean
        /// value before returning.
        /// </summary>
        /// 
        /// <param name="featureName">
        /// The product license feature being checked
        /// </param>
        /// 
        /// <param name="productVersion">
        /// The intended version of the product for which features are being
        /// retrieved
        /// </param>
        /// 
        /// <returns>
        /// Value for the license feature, or <c>false</c> if the feature is
        /// not contained in the license
        /// </returns>
        [ComVisible(false)]
        public bool GetProductFeatureValueAsBool(
            string featureName, string productVersion)
        {
            // A missing, deactivated or empty value maps to false without throwing.
            if (string.IsNullOrEmpty(featureName))
            {
                return false;
            }

            string featureValue = GetProductFeatureValue(
                featureName, productVersion);

            if (string.IsNullOrEmpty(featureValue))
            {
                return false;
            }

            try
            {
                Int32 intValue;

                // See if the feature value is an integer (i.e. "1" / "0")
                if (Int32.TryParse(
                        featureValue, NumberStyles.Integer,
                        CultureInfo.InvariantCulture, out intValue))
                {
                    // Any nonzero integer counts as true, so "2" and "-1" are enabled and only "0"
                    // is false.
                    return Convert.ToBoolean(
                        intValue, CultureInfo.InvariantCulture);
                }

                // The value is text, if the text is not one of the possible
                // boolean values, this method will throw an exception.
                return Convert.ToBoolean(
                    featureValue, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_VALUE_CONVERSION, e);
            }
        }

        /// <summary>
        /// This method obtains the names of all features in the local license
        /// for the intended product
        /// </summary>
        /// 
        /// <param name="productVersion">
        /// The intended version of the product for which features are being
        /// retrieved
        /// </param>
        /// 
        /// <returns>
        /// An <c>IEnumerable</c> collection of feature names from the product
        /// license, or an empty collection if the licensed product version
        /// does not match
        /// </returns>
        /// 
        /// <remarks>
        /// The version is compared with <b>case insensitive</b> string
        /// comparison.
        /// </remarks>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        public IEnumerable<string> GetProductFeatureNames(string productVersion)
        {
            // Passing true makes an expired license throw here instead of returning an empty
            // collection.
            var productLicenses = GetLicenseInformation(true);
            if (productLicenses == null || productLicenses.License == null)
            {
                throw new InvalidOperationException(string.Format(
                    Resources.EXCEPTION_LICENSE_INFO_RETRIEVAL, ProductName));
            }

            // A version mismatch returns an empty array rather than throwing. The comparison is
            // textual, so "1.0" does not match "1.0.0".
            if (string.Compare(
                productLicenses.License.Product.Version, productVersion, true,
                CultureInfo.InvariantCulture) != 0)
            {
                return new string[0];
            }

            // The projection is deferred, but the license has already been read and checked.
            // Enumerating it does not reread the file, and repeated feature names are not merged.
            return productLicenses.License.Features
                .Select(feature => feature.Name);
        }

        /// <summary>
        /// Verifies the product licensing file exists in the common license
        /// folder.
        /// In most cases if such a file does not exist the application being
        /// executed, actually the conforming component using this class, should
        /// abort early with a friendly message about proper license file
        /// installation.
        /// </summary>
        /// 
        /// <returns>
        /// <c>true</c> if the file exists, <c>false</c> if not
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// The exception is thrown only when a general error occurs while
        /// attempting to find the product licensing file
        /// </exception>
        [ComVisible(false)]
        public bool LicenseFileExists()
        {
            #region Argument Validation

            if (string.IsNullOrEmpty(ProductName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_NAME_NULL);
            }

            #endregion

            try
            {
                // This only checks that the file is present. Signature, expiry and activation are
                // checked by GetLicenseInformation.
                return File.Exists(GetLicenseFilePath());
            }
            catch (System.Exception e)
            {
                throw new LicensingException(
                    Resources.EXCEPTION_LICENSE_LOCATION_ERROR, e);
            }
            
        }

        /// <summary>
        /// Obtains the <em>Universal Time</em> date at which the product
        /// license file was last written.
        /// </summary>
        /// 
        /// <returns>
        /// The last write time of the license file in Universal Time.
        /// </returns>
        [ComVisible(false)]
        public DateTime GetLicensedDate()
        {
            // There is no existence check here. For a missing file the framework returns a
            // placeholder time rather than throwing.
            return File.GetLastWriteTimeUtc(GetLicenseFilePath());
        }

        /// <summary>
        /// The product licensing file name
        /// </summary>
        /// 
        /// <returns>
        /// The product licensing file name
        /// </returns>
        private string GetLicenseFilePath()
        {
            // For example, "WIDGET" gives CommonApplicationData/Lorvidex/Licenses/WIDGET.xml.
            // Unlike LicenseFilePath, this is recomputed on each call.
            string licenseFilePath = Path.Combine(
                LicenseFolder,
                string.Format(
                    CultureInfo.InvariantCulture, "{0}{1}",
                    ProductName, LicenseExtension));
            return licenseFilePath;
        }

        /// <summary>
        /// Common application license folder
        /// </summary>
        private static string LicenseFolder
        {
            get
            {
                string licenseFolder = Path.Combine(
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.CommonApplicationData),
                        // written with the Windows separator; converted for systems using another
                        LorvidexFolder.Replace('\\', Path.DirectorySeparatorChar));
                return licenseFolder;
            }
        }

        /// <summary>
        /// Obtains the expiration date that is read from the product license
        /// file.
        /// </summary>
        /// 
        /// <returns>
        /// Date on which the license expires
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        public DateTime GetExpirationDate()
        {
            // Passing true makes an expired license throw, so the date returned is never earlier
            // than today.
            var productLicenses = GetLicenseInformation(true);
            if (productLicenses == null || productLicenses.License == null)
            {
                throw new LicensingException(string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.EXCEPTION_LICENSE_FILE_NOT_FOUND, ProductName));
            }

            return productLicenses.License.ExpirationDate;
        }

        /// <summary>
        /// This method obtains the product license file expiration status
        /// </summary>
        /// 
        /// <returns>
        /// A boolean value indicating expiration.
        /// <c>true</c> if the license HAS EXPIRED, <c>false</c> if the
        /// license has <b>NOT</b> expired.
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors, also thrown if the license file cannot be found
        /// </exception>
        [ComVisible(false)]
        public bool LicenseFileExpired()
        {
            #region Argument Verification

            if (string.IsNullOrEmpty(ProductName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_NAME_NULL);
            }

            // Checking presence first gives a "file not found" message instead of the generic
            // location error from SetLicenseFilePath.
            if (!LicenseFileExists())
            {
                throw new LicensingException(string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.EXCEPTION_LICENSE_FILE_NOT_FOUND, ProductName));
            }

            #endregion

            // Passing false skips the expiry throw, so expiry comes back as the return value.
            // Signature and activation are still checked and can throw.
            ProductLicenses productLicenses = GetLicenseInformation(false);

            if (productLicenses == null)
            {
                throw new LicensingException(string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.EXCEPTION_LICENSE_INFO_RETRIEVAL, ProductName));
            }

            // The comparison is against the local date, so a license expiring today is still valid
            // and counts as expired from the next day.
            return (productLicenses.License.ExpirationDate < DateTime.Today);
        }

        /// <summary>
        /// This method registers the intended product in the shared
        /// licensing configuration file
        /// </summary>
        /// 
        /// <param name="productName">
        /// The product to register.
        /// </param>
        /// 
        /// <param name="productVersion">
        /// The intended version of the product to register.  It replaces the
        /// version of any existing registration of the same product.
        /// </param>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        [SuppressMessage("Microsoft.Design",
                         "CA1062:Validate arguments of public methods",
                         MessageId = "1",
                         Justification = "Checked this object for null in code")]
        public static void RegisterProduct(
            string productName, string productVersion)
        {
            #region Argument Validation

            // An empty name is rejected before any folder or file is touched.
            if (string.IsNullOrEmpty(productName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_NAME_NULL,
                    new ArgumentNullException("productName"));
            }

            if (string.IsNullOrEmpty(productName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_VERSION_NULL,
                    new ArgumentNullException("productVersion"));
            }

            #endregion

            try
            {
                var configurationProducts =
                    new Dictionary<string, string>();
                var commonAppDataFolder = Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData);
                var lorvidexFolder = Path.Combine(
                    commonAppDataFolder, CompanyName);

                // This runs on every registration and grants built-in Users full control of the
                // company folder. That lets non-administrative accounts rewrite the configuration
                // file.
                CreateApplicationFolder(lorvidexFolder);

                // Ensure licensing configuration file is created
                string lorvidexLicensingConfigurationFile =
                    Path.Combine(
                        lorvidexFolder, ConfigurationFileName);
                // An existing file is loaded as it is. If it cannot be parsed, Load throws and the
                // error surfaces as a registration error.
                if (!File.Exists(lorvidexLicensingConfigurationFile))
                {
                    File.WriteAllText(
                        lorvidexLicensingConfigurationFile,
                        ConfigurationTemplate, Encoding.UTF8);
                }

                // Load configuration file and add this product
                var lorvidexLicensingConfigurationDocument =
                    new XmlDocument { XmlResolver = null };
                // With XmlResolver set to null, external DTDs and entities are not fetched while
                // loading.
                lorvidexLicensingConfigurationDocument.Load(
                    lorvidexLicensingConfigurationFile);

                // Read configuration file (i.e. Products/Product elements)
                XmlNodeList productNodes =
                    lorvidexLicensingConfigurationDocument
                    .SelectNodes(ProductXPath);
                // With no Product entries, the dictionary starts empty and only this product is
                // written.
                if (productNodes != null && productNodes.Count > 0)
                {
                    // Keep all existing product entries, replacing the
                    // version of a matching product name.
                    bool productFoundInConfigurationFile = false;
                    foreach (XmlNode productNode in productNodes)
                    {
                        // Entries without exactly two attributes, or with an empty name or
                        // version, are skipped. They are therefore dropped when the file is
                        // rewritten.
                        if (productNode.Attributes != null &&
                            productNode.Attributes.Count == 2)
                        {
                            XmlAttribute productNodeNameAttribute =
                                productNode.Attributes[XmlElementName];
                            XmlAttribute productNodeVersionAttribute =
                                productNode.Attributes[XmlElementVersion];
                            if (productNodeNameAttribute != null &&
                                !string.IsNullOrEmpty(
                                productNodeNameAttribute.Value) &&
                                productNodeVersionAttribute != null &&
                                !string.IsNullOrEmpty(
                                    productNodeVersionAttribute.Value))
                            {
                                // Cannot allow two products with the same name,
                                // multiple conforming products of the same name
                                // are nothing more than a newer version of that
                                // product.  The version is the only difference
                                // between two conforming products of the same
                                // name.
                                if (string.Compare(
                                    productNodeNameAttribute.Value,
                                    productName,
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    // Only the first entry matching this product is kept, with the
                                    // new version and the caller's spelling of the name. Later
                                    // duplicates are dropped.
                                    if (!productFoundInConfigurationFile)
                                    {
                                        productFoundInConfigurationFile = true;
                                        configurationProducts.Add(
                                            productName, productVersion);
                                    }
                                }
                                else
                                {
                                    // Two other entries with the same name make Add throw. This
                                    // surfaces as a registration error and leaves the file
                                    // unsaved.
                                    configurationProducts.Add(
                                        productNodeNameAttribute.Value,
                                        productNodeVersionAttribute.Value);
                                }
                            }
                        }
                    }
                }

                // Verify the specified product is in the collection
                if (!configurationProducts.ContainsKey(productName))
                {
                    // This is reached when no entry matched, including a newly created file.
                    configurationProducts.Add(productName, productVersion);
                }

                // Remove all existing product entries and add these products
                // to the document
                XmlNode productsNode =
                    lorvidexLicensingConfigurationDocument.SelectSingleNode(
                        ProductsXPath);
                // Without a Products element, nothing is saved even though the list was built.
                if (productsNode != null)
                {
                    // The whole product list is rebuilt from the dictionary. RemoveAll also clears
                    // any attributes on the Products element.
                    productsNode.RemoveAll();
                    foreach (var configurationProduct in
                        configurationProducts)
                    {
                        var configurationProductNode =
                            lorvidexLicensingConfigurationDocument.
                            CreateElement(XmlElementProduct);

                        var configurationProductNodeNameAttribute =
                            lorvidexLicensingConfigurationDocument.
                            CreateAttribute(XmlElementName);
                        configurationProductNodeNameAttribute.Value =
                            configurationProduct.Key;
                        configurationProductNode.Attributes.Append(
                            configurationProductNodeNameAttribute);

                        var configurationProductNodeVersionAttribute =
                            lorvidexLicensingConfigurationDocument.
                            CreateAttribute(XmlElementVersion);
                        configurationProductNodeVersionAttribute.Value =
                            configurationProduct.Value;
                        configurationProductNode.Attributes.Append(
                            configurationProductNodeVersionAttribute);

                        productsNode.AppendChild(configurationProductNode);
                    }

                    // Save the updated configuration file
                    lorvidexLicensingConfigurationDocument.Save(
                        lorvidexLicensingConfigurationFile);
                }
            }
            catch (System.Exception e)
            {
                // Folder, file, XML and duplicate-name failures all surface as this one exception
                // type, with the cause inner.
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_REGISTRATION_ERROR, e);
            }
        }

        /// <summary>
        /// Gets the product license information from the license file after
        /// verifying its signature and activation string.
        /// </summary>
        /// 
        /// <param name="throwException">
        /// A boolean value indicating whether a <c>LicensingException</c> should
        /// be thrown if the license has expired.  <c>false</c> indicates NO
        /// expiration check should be performed.
        /// </param>
        /// 
        /// <returns>
        /// An instance of the ProductLicenses object containing the deserialized
        /// (XmlSerialized) license information from the file.
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A module licensing exception
        /// </exception>
        internal ProductLicenses GetLicenseInformation(bool throwException)
        {
            // The path is resolved on first use and cached on the instance. SetLicenseFilePath
            // throws if the folder or file is missing, and the path is not rechecked afterwards.
            if (string.IsNullOrEmpty(LicenseFilePath))
            {
                // Ensure the license file path is set
                SetLicenseFilePath();
            }

            // Verify the XML is properly signed
            bool validSignature = ValidLicenseFileSignature();
            // The signature is verified before deserialization, so content that fails the check is
            // never turned into objects.
            if (!validSignature)
            {
                // Indicate the failure because of an invalid signature
                throw new LicensingException(
                    Resources.EXCEPTION_DIGITAL_SIGNATURE_VALIDATION);
            }

            XmlSerializer serializer;
            ProductLicenses licenses;
            try
            {
                // Deserialize the license file
                serializer = new XmlSerializer(typeof (ProductLicenses));
                using (var fileStream = new FileStream(
                    LicenseFilePath, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = XmlReader.Create(fileStream))
                    {
                        licenses =
                            (ProductLicenses)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception e)
            {
                throw new LicensingException(string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.EXCEPTION_LICENSE_DATA_RETRIEVAL,
                    LicenseFilePath), e);
            }

            // Expiry is checked before activation, so an expired license reports expiry even on a
            // machine it was not activated for. The date in the message uses the current culture's
            // long format.
            if (throwException && licenses != null &&
                licenses.License != null &&
                licenses.License.ExpirationDate < DateTime.Today)
            {
                throw new LicensingException(string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.EXCEPTION_NON_PRODUCTION_LICENSE_EXPIRED,
                    licenses.License.Type, ProductName,
                    licenses.License.ExpirationDate.ToLongDateString()));
            }

            // Verify the license file works properly with the controlling
            // application
            if (licenses != null && licenses.License != null)
            {
                // Ensure the activation string was valid for this machine
                if (!ValidateActivationString(
                    licenses.License.ActivationString))
                {
                    throw new LicensingException(
                        Resources.EXCEPTION_ACTIVATION_STRING_VALIDATION);
                }
            }
            else
            {
                // A missing License element is treated as a retrieval failure, so a returned
                // object always has License set.
                throw new LicensingException(
                    string.Format(
                        CultureInfo.CurrentUICulture,
                        Resources.EXCEPTION_LICENSE_DATA_RETRIEVAL,
                        LicenseFilePath));
            }

            return licenses;
        }

        /// <summary>
        /// This returns a specific feature from the product license or
        /// <c>null</c> if the feature is not found.
        /// Note using this method will automatically trigger a license
        /// expiration check.
        /// </summary>
        /// 
        /// <param name="featureName">
        /// The name of the feature to check
        /// </param>
        ///
        /// <param name="productVersion">
        /// The version of the product to check
        /// </param>
        ///
        /// <returns>
        /// The license feature or <c>null</c> if the feature is not
        /// contained in the license for the given product version.
        /// </returns>
        internal Feature GetProductFeature(
            string featureName, string productVersion)
        {
            if (string.IsNullOrEmpty(featureName))
            {
                return null;
            }

            // Get the license information
            ProductLicenses licenses = GetLicenseInformation(true);
            if (licenses == null || licenses.License == null)
            {
                return null;
            }

            // Validate the feature name is in the license file
            foreach (Feature feature in licenses.License.Features)
            {
                // The version test does not depend on the feature. A version mismatch makes every
                // feature look absent, and if names repeat, the first match wins.
                if (string.Compare(
                    feature.Name, featureName, true,
                    CultureInfo.InvariantCulture) == 0 &&
                    string.Compare(
                        licenses.License.Product.Version, productVersion, true,
                        CultureInfo.InvariantCulture) == 0)
                {
                    return feature;
                }
            }

            return null;
        }

        /// <summary>
        /// This method is used to set the license file path property for
        /// the class
        /// </summary>
        ///
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        internal void SetLicenseFilePath()
        {
            #region Argument Validation

            if (string.IsNullOrEmpty(ProductName))
            {
                throw new LicensingException(
                    Resources.EXCEPTION_PRODUCT_NAME_NULL);
            }

            #endregion

            try
            {
                // The path is cleared first, so a failed lookup leaves it empty and the next call
                // retries instead of keeping a stale path.
                LicenseFilePath = string.Empty;
                string licenseFolder = LicenseFolder;
                if (!Directory.Exists(licenseFolder))
                {
                    // This and the "not found" exception below are caught by the outer catch. They
                    // reach the caller wrapped as location errors, with the specific message
                    // inner.
                    throw new LicensingException(
                        string.Format(CultureInfo.CurrentUICulture,
                                      Resources.
                                          EXCEPTION_LICENSE_FOLDER_NOT_FOUND,
                                      licenseFolder));
                }

                // Get the license file path and verify the file exists
                LicenseFilePath = GetLicenseFilePath();
                if (!File.Exists(LicenseFilePath))
                {
                    LicenseFilePath = string.Empty;
                    throw new LicensingException(string.Format(
                        CultureInfo.CurrentUICulture,
                        Resources.EXCEPTION_LICENSE_FILE_NOT_FOUND,
                        ProductName));
                }
            }
            catch (System.Exception e)
            {
                throw new LicensingException(
                    Resources.EXCEPTION_LICENSE_LOCATION_ERROR, e);
            }
        }

        /// <summary>
        /// Verifies, using the public key, if the license file is properly
        /// signed.
        /// </summary>
        /// 
        /// <returns>
        /// A boolean value <c>true</c> if the signature is valid, <c>false</c>
        /// otherwise.
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// If the signature cannot be found or validated
        /// </exception>
        internal bool ValidLicenseFileSignature()
        {
            // The path is resolved here too because this method is also callable on its own.
            if (string.IsNullOrEmpty(LicenseFilePath))
            {
                // Ensure the license file path is set
                SetLicenseFilePath();
            }

            try
            {
                RSA rsaProvider = new RSACryptoServiceProvider();
                // Only the public key is loaded, so this provider can verify but not sign.
                rsaProvider.FromXmlString(PublicKey);

                var document = new XmlDocument { XmlResolver = null };
                document.Load(LicenseFilePath);
                var signedXml = new SignedXml(document);

                // Retrieve the value of the "Signature" element in the XML
                XmlNodeList nodeList =
                    document.GetElementsByTagName("Signature");

                // Exactly one element with the unprefixed tag name "Signature" must exist anywhere
                // in the document; zero or several throw.
                if (nodeList == null || nodeList.Count != 1)
                {
                    throw new LicensingException(
                        Resources.EXCEPTION_SIGNATURE_NODE_NOT_FOUND);
                }

                // Load the signature node
                signedXml.LoadXml(nodeList[0] as XmlElement);

                // Check the signature and return the result
                return signedXml.CheckSignature(rsaProvider);
            }
            catch (Exception e)
            {
                // A wrong signature returns false and the caller throws with this same message. A
                // signature that could not be checked throws here with the cause inner.
                throw new LicensingException(
                    Resources.EXCEPTION_DIGITAL_SIGNATURE_VALIDATION, e);
            }
        }

        /// <summary>
        /// Validates the string present in the product license against the
        /// physical addresses of the network adapters present at the time of
        /// this call.
        /// </summary>
        /// 
        /// <param name="activationString">
        /// A string containing the 12 character physical addresses of the
        /// network adapters for which this license was generated
        /// </param>
        /// 
        /// <returns>
        /// <c>true</c> if it is found in the network adapter list, <c>false</c>
        /// otherwise
        /// </returns>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        internal static bool ValidateActivationString(string activationString)
        {
            // An empty activation string throws rather than returning false.
            if (string.IsNullOrEmpty(activationString))
            {
                throw new LicensingException(Resources.
                    EXCEPTION_ACTIVATION_STRING_NULL);
            }

            // Ensure this is an activation string that is the correct number of
            // allowable characters and digits
            if ((activationString.Length % 12) != 0)
            {
                // Each address is 12 hex digits without separators, the form
                // PhysicalAddress.ToString produces, e.g. "0011223344AA". A 24-character string
                // holds two addresses.
                throw new LicensingException(Resources.
                    EXCEPTION_ACTIVATION_STRING_INVALID);
            }

            var macAddresses = new StringCollection();
            lock (macAddresses)
            {
                // For example, a 36-character string yields three entries, taken at offsets 0, 12
                // and 24. The characters are not checked to be hex.
                for (int i = 0; i < (activationString.Length / 12); i++)
                {
                    macAddresses.Add(
                        activationString.Substring(i * 12, 12));
                }
            }

            // Generate a list of all available network interfaces
            NetworkInterface[] networkInterfaces;
            try
            {
                networkInterfaces =
                    NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException e)
            {
                throw new LicensingException(Resources.
                    EXCEPTION_ACTIVATION_STRING_PROCESSING, e);
            }

            // This reuses the "activation string null" message, though the cause is the adapter
            // list.
            if (networkInterfaces == null)
            {
                throw new LicensingException(Resources.
                    EXCEPTION_ACTIVATION_STRING_NULL);
            }

            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                // Loopback adapters don't have a MAC address
                if (networkInterface.NetworkInterfaceType !=
                    NetworkInterfaceType.Loopback)
                {
                    // Obtain the physical address of the current network
                    // interface and ensure the results are not null
                    PhysicalAddress physicalAddress =
                        networkInterface.GetPhysicalAddress();

                    if (physicalAddress == null) continue;

                    // Get the physical address structure as a string so it can
                    // be compared to a string value present in the license
                    string physicalAddressString =
                        physicalAddress.ToString();

                    // Adapters without a hardware address give an empty string and are skipped.
                    if (string.IsNullOrEmpty(physicalAddressString)) continue;

                    foreach (string macAddress in macAddresses)
                    {
                        // The comparison ignores case, so lowercase hex in the license matches the
                        // upper-case form from ToString. One matching adapter is enough.
                        if (string.Compare(
                            macAddress, physicalAddressString,
                            StringComparison.
                                InvariantCultureIgnoreCase) == 0)
                        {
                            // Finished checking addresses because the match was
                            // found
                            return true;
                        }
                    }
                }
            }

            // This is reached when no adapter matched any address in the license.
            return false;
        }

        /// <summary>
        /// Creates the folder if needed and grants the built-in users full
        /// control over it.
        /// </summary>
        internal static void CreateApplicationFolder(string folderName)
        {
            // An empty name is ignored silently.
            if (string.IsNullOrEmpty(folderName))
            {
                return;
            }

            // The rule inherits to subfolders and files, so it also covers the Licenses folder and
            // the configuration file.
            var security = new DirectorySecurity();
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(
                    WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit |
                    InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            // The rule is applied whether or not the folder already existed.
            Directory.SetAccessControl(folderName, security);
        }
    }
}
