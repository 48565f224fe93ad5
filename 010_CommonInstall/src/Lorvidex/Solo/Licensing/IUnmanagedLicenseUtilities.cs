/*
 * A COM interface for license queries: feature values and names for a product version, license
 * file presence and expiry, expiration and licensed dates, and product registration. The interface
 * is ComVisible(true), but every member is marked ComVisible(false), which hides each member from
 * COM clients; DispIds 1 to 10 fix the dispatch numbers.
 */
namespace Lorvidex.Solo.Licensing
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IUnmanagedLicenseUtilities
    {
        [DispId(1)]
        [ComVisible(false)]
        string ProductName { [ComVisible(false)] get; [ComVisible(false)] set; }
        /// <summary>
        /// Three lookups share the featureName and productVersion parameters and differ only in
        /// return type: string, int or bool.
        /// </summary>
        [DispId(2)]
        [ComVisible(false)]
        string GetProductFeatureValue(string featureName, string productVersion);
        [DispId(3)]
        [ComVisible(false)]
        int GetProductFeatureValueAsInt(string featureName, string productVersion);
        [DispId(4)]
        [ComVisible(false)]
        bool GetProductFeatureValueAsBool(string featureName, string productVersion);

        [DispId(5)]
        [ComVisible(false)]
        bool LicenseFileExists();
        [DispId(6)]
        [ComVisible(false)]
        DateTime GetExpirationDate();
        [DispId(7)]
        [ComVisible(false)]
        bool LicenseFileExpired();
        /// <summary>
        /// RegisterProduct takes both a name and a version, while ProductName exposes only the name
        /// as a settable property.
        /// </summary>
        [DispId(8)]
        [ComVisible(false)]
        void RegisterProduct(string productName, string productVersion);
        [DispId(9)]
        [ComVisible(false)]
        string[] GetProductFeatureNames(string productVersion);
        [DispId(10)]
        [ComVisible(false)]
        DateTime GetLicensedDate();
    }
}
