using System.Collections.Generic;

namespace Fax.Localization
{
    /// <summary>
    /// Implements a language licensor that always returns English, nothing
    /// else.
    /// </summary>
    public class NullLanguageLicensor : LanguageLicensor
    {
        /// <summary>
        /// The empty string is the invariant culture's name, so the dictionary already holds it
        /// when the base class checks.
        /// </summary>
        private readonly List<string> languages = new List<string>(){ "", "en" };

        protected override bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Called when the licensed languages need to be loaded.
        /// </summary>
        protected override IEnumerable<string> OnGetLicensedLanguages()
        {
            return this.languages;
        }
    }
}
