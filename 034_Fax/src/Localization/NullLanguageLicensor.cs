using System.Collections.Generic;

namespace Fax.Localization
{
	/// <summary>
	/// Licenses only the invariant and English languages.
	/// </summary>
	public class NullLanguageLicensor : LanguageLicensor
	{
		/// <summary>
		/// The empty string stands for the invariant culture.
		/// </summary>
		private readonly List<string> languages = new List<string>()
		{
			"",
			"en",
		};


		/// <summary>
		/// Always available, so this licensor can serve without any setup.
		/// </summary>
		protected override bool IsAvailable
		{
			get { return true; }
		}


		protected override IEnumerable<string> OnGetLicensedLanguages()
		{
			return this.languages;
		}



	}
}
