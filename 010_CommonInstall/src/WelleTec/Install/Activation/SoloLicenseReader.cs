/*
 * Builds a LicensedFeatures snapshot for the "WelleTec" product from the license data that
 * LicenseUtilities exposes. Each feature is looked up by name for the version given to the
 * constructor. Numeric limits and device counts are read as ints, and module switches as bools. A
 * few results are then adjusted: an unset user limit becomes unlimited, the business-server
 * edition is worked out from the other three editions, and a year-9999 expiry becomes exactly
 * DateTime.MaxValue. The bump date and license version are fixed values, not read from the
 * license.
 */
namespace WelleTec.Install.Activation
{
	using System;

	using Lorvidex.Solo.Licensing;

	using WelleTec.Tools.Bump;

	public class SoloLicenseReader
	{
		/// <summary>
		/// Only the two numeric-limit feature names are constants. The other feature names are
		/// written inline at their lookups.
		/// </summary>
		const string FeatureChannels = "WelleTec Channels";
		const string FeatureUsers = "WelleTec Users";

		/// <summary>
		/// This version string is passed to every feature lookup in GetLicensedFeatures.
		/// </summary>
		private readonly string version;

		public SoloLicenseReader(string version)
		{
			this.version = version;
		}

		public LicensedFeatures GetLicensedFeatures()
		{
			// LicenseUtilities is fetched by product name on each call, so each call reads the
			// license data again.
			LicenseUtilities utilities = LicenseUtilities.GetInstance("WelleTec");
			LicensedFeatures features = new LicensedFeatures();
			features.MaximumChannels = utilities.GetProductFeatureValueAsInt(FeatureChannels, version);
			features.MaximumUsers = utilities.GetProductFeatureValueAsInt(FeatureUsers, version);
			// A user count of zero or less means no limit, so 0 becomes int.MaxValue while 25
			// stays 25. The channel count gets no such change.
			if (features.MaximumUsers <= 0)
				features.MaximumUsers = int.MaxValue;

			features.IsSmallBusinessServer = utilities.GetProductFeatureValueAsBool("WelleTec Small Business Server", version);
			features.IsSatelliteServer = utilities.GetProductFeatureValueAsBool("WelleTec Satellite Server", version);
			features.IsEnterpriseServer = utilities.GetProductFeatureValueAsBool("WelleTec Enterprise Server", version);
			// Business server is the fallback edition. It is true only when all three other flags
			// are false, so Satellite true gives Business false, and two editions set at once
			// still give false.
			features.IsBusinessServer = (!features.IsSmallBusinessServer && !features.IsSatelliteServer && !features.IsEnterpriseServer);

			features.IsDemo = utilities.GetProductFeatureValueAsBool("WelleTec Demo", version);
			features.ProductionEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Integration Module", version);
			features.TeleConnectEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Teleconnect Module", version);
			features.DocsOnDemandEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Docs-on-Demand", version);
			features.InternetLinkEnabled = utilities.GetProductFeatureValueAsBool("WelleTec InternetLink", version);
			features.OcrConverterEnabled = utilities.GetProductFeatureValueAsBool("WelleTec OCR Converter", version);
			features.OcrRouterEnabled = utilities.GetProductFeatureValueAsBool("WelleTec OCR Router", version);
			features.PdfModuleEnabled = utilities.GetProductFeatureValueAsBool("WelleTec PDF Module", version);
			features.ProductionFilterEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Filter", version);
			features.ProductionNotifyEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Notifications", version);
			features.SecureDocsEnabled = utilities.GetProductFeatureValueAsBool("WelleTec SecureDocs", version);
			features.ExchangeGatewayEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Microsoft Exchange Module", version);
			features.NotesGatewayEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Lotus Notes Module", version);
			features.ProductionLiteEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Business Integration Module", version);
			features.ProductionLite2Enabled = utilities.GetProductFeatureValueAsBool("WelleTec Business Integration Add Licence", version);
			features.WebClientEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Web Access", version);
			features.AlertingEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Alerting and Monitoring Service", version);
			features.EdcEnabled = utilities.GetProductFeatureValueAsBool("WelleTec EDC", version);
			// This flag comes from the "Binary File Transfer" feature, one of the few names here
			// without the "WelleTec" prefix.
			features.FinancialEnabled = utilities.GetProductFeatureValueAsBool("Binary File Transfer", version);
			features.SapEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Connector for SAP", version);
			features.SnmpAlertingEnabled = utilities.GetProductFeatureValueAsBool("WelleTec SNMP Alerting", version);
			features.IsIpPlus = utilities.GetProductFeatureValueAsBool("WelleTec IPPlus", version);
			features.EncryptionEnabled = utilities.GetProductFeatureValueAsBool("WelleTec DOCplus", version);
			features.CollectiveEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Shared Services Module", version);
			features.DoNotDialEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Do not Fax", version);
			features.SmsEnabled = utilities.GetProductFeatureValueAsBool("WelleTec SMS via PPG", version);
			features.BarcodeEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Barcode Routing", version);
			features.SPDFEnabled = utilities.GetProductFeatureValueAsBool("WelleTec Searchable PDF", version);

			features.ExpirationDate = utilities.GetExpirationDate();
			// Any expiry in year 9999 becomes exactly DateTime.MaxValue. A never-expires date that
			// came back shifted by a time-zone conversion, for example 9999-12-31 18:59, still
			// compares equal to MaxValue.
			if (features.ExpirationDate.Year == DateTime.MaxValue.Year)
				features.ExpirationDate = DateTime.MaxValue;


			// The bump date is fixed at the Unix epoch and the license version at TenFive for
			// every license this reader handles.
			features.RunBumpDate = new DateTime(1970, 1, 1);
			features.LicenseVersion = LicenseVersionType.TenFive;

			//Read EDC Device licensing info
			features.EDC_HPMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for Hewlett Packard MFPs", version);
			features.EDC_HPOXPDMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for HP OXPd MFPs", version);
			features.EDC_KMMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for Konica Minolta MFPs", version);
			features.EDC_KMBESTMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for KM bEST MFPs", version);
			features.EDC_XeroxMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for Xerox (1-way) MFPs", version);
			features.EDC_RicohMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for Ricoh MFPs", version);
			features.EDC_XeroxEIPMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for Xerox EIP MFPs", version);
			features.EDC_SMTPMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for SMTP MFPs", version);
			features.EDC_XMLMFPDevices = utilities.GetProductFeatureValueAsInt("WelleTec Connector for XML MFPs", version);

			return features;
		}
	}
}
