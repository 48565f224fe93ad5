/*
 * Flags that gate client features: password reset, account creation, shared contacts, Windows
 * authentication, sign-in, the admin client and library documents. Labels cover the two billing
 * codes, plus a lookup switch. Macros is a string map with no constructor to create it, so it
 * starts null.
 */
using System.Collections.Generic;


namespace Fax.WebApi
{
	/// <summary>
	/// Specifies enabled features that the application supports.
	/// </summary>
	public class FeatureSettings : Settings
	{
		public bool CanUserResetPassword { get; set; }
		public bool CanUserCreateAccount { get; set; }
		public bool CanUseSharedContacts { get; set; }

		public bool CanUseWindowsAuthentication { get; set; }

		public bool CanSignIn { get; set; }

		public bool CanUseAdminClient { get; set; }
		public string ExternalAdminClientUrl { get; set; }


		public Dictionary<string, string> Macros { get; set; }

		public string BillingCode1Label { get; set; }

		public string BillingCode2Label { get; set; }

		public bool CanUseBillingCodesLookup { get; set; }

		public bool CanUseLibraryDocuments { get; set; }
	}
}
