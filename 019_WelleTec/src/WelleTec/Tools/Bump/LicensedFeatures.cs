/*
 * Holds what a licence grants as plain settable properties plus a version enum; nothing here
 * computes or checks a value, so its meaning is decided by the code that fills or reads it.
 * Because the class is [Serializable], every property value travels with an instance when it is
 * serialized.
 */
using System;

namespace WelleTec.Tools.Bump
{
	/// <summary>
	/// Licence versions a bump code or licence can carry.
	/// </summary>
	public enum LicenseVersionType
	{
		/// <summary>
		/// Members take the values 0 to 6 in declaration order, so &lt; and &gt; follow this order
		/// and an unset LicenseVersion reads as EightFiveOrLess; inserting a member shifts every
		/// later value, including those in data already serialized.
		/// </summary>
		EightFiveOrLess,
		EightSeven,
		NineZero,
		NineThree,
		NineFour,
		TenZero,
		TenFive,
	}

	/// <summary>
	/// What a licence grants, as filled in by BumpBits.GetLicensedFeatures (decoded bump code) or
	/// by the installer's licence reader. It only holds values; it decides nothing.
	/// The members are the ones named in LicensedFeaturesProperties.
	/// </summary>
	[Serializable]
	public class LicensedFeatures
	{
		/// <summary>
		/// Counts start at 0 and dates at DateTime.MinValue until set; no range is enforced, so a
		/// negative count is stored as given.
		/// </summary>
		public int MaximumUsers { get; set; }
		public int MaximumChannels { get; set; }
		public DateTime ExpirationDate { get; set; }
		public DateTime RunBumpDate { get; set; }
		public LicenseVersionType LicenseVersion { get; set; }

		/// <summary>
		/// The server-kind flags are independent booleans; nothing stops more than one being true
		/// at once.
		/// </summary>
		public bool IsSmallBusinessServer { get; set; }
		public bool IsSatelliteServer { get; set; }
		public bool IsEnterpriseServer { get; set; }
		public bool IsBusinessServer { get; set; }
		public bool IsDemo { get; set; }

		/// <summary>
		/// Every feature flag reads false until something sets it.
		/// </summary>
		public bool ProductionEnabled { get; set; }
		public bool TeleConnectEnabled { get; set; }
		public bool DocsOnDemandEnabled { get; set; }
		public bool InternetLinkEnabled { get; set; }
		public bool OcrConverterEnabled { get; set; }
		public bool OcrRouterEnabled { get; set; }
		public bool PdfModuleEnabled { get; set; }
		public bool ProductionFilterEnabled { get; set; }
		public bool ProductionNotifyEnabled { get; set; }
		public bool SecureDocsEnabled { get; set; }
		public bool ExchangeGatewayEnabled { get; set; }
		public bool NotesGatewayEnabled { get; set; }
		public bool ProductionLiteEnabled { get; set; }
		public bool ProductionLite2Enabled { get; set; }
		public bool WebClientEnabled { get; set; }
		public bool AlertingEnabled { get; set; }
		public bool EdcEnabled { get; set; }
		public bool FinancialEnabled { get; set; }
		public bool SapEnabled { get; set; }
		public bool SnmpAlertingEnabled { get; set; }
		public bool IsIpPlus { get; set; }
		public bool EncryptionEnabled { get; set; }
		public bool CollectiveEnabled { get; set; }
		public bool DoNotDialEnabled { get; set; }
		public bool SmsEnabled { get; set; }
		public bool BarcodeEnabled { get; set; }
		public bool SPDFEnabled { get; set; }

		/// <summary>
		/// Per-device counts, one per EDC_ property; like the other counts they start at 0 and
		/// accept any int.
		/// </summary>
		public int EDC_HPMFPDevices { get; set; }
		public int EDC_HPOXPDMFPDevices { get; set; }
		public int EDC_KMMFPDevices { get; set; }
		public int EDC_KMBESTMFPDevices { get; set; }
		public int EDC_XeroxMFPDevices { get; set; }
		public int EDC_RicohMFPDevices { get; set; }
		public int EDC_XeroxEIPMFPDevices { get; set; }
		public int EDC_SMTPMFPDevices { get; set; }
		public int EDC_XMLMFPDevices { get; set; }
	}
}
