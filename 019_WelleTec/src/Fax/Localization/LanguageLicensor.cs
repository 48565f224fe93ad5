using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fax.Localization
{
    /// <summary>
    /// Implements basic language licensing functionality in a derived form.
    /// </summary>
    /// <remarks>
    /// <para>Languages should be requested and assigned in the form of culture strings (see ISO 639).</para>
    /// </remarks>
    public abstract class LanguageLicensor : ILanguageLicensor
    {
        /// <summary>
        /// Stays null until the licensed languages are first loaded while the licensor is
        /// available; after that the loaded set is reused and never reloaded.
        /// </summary>
        private Dictionary<string, bool> licensedLanguages = null;
        private readonly Dictionary<string, bool> fallbackLanguages = new Dictionary<string, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageLicensor"/> class.
        /// </summary>
        protected LanguageLicensor()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageLicensor"/> class.
        /// </summary>
        /// <param name="fallbackLanguages">The fallback languages.</param>
        protected LanguageLicensor(IEnumerable<string> fallbackLanguages)
        {
            // Without explicit fallbacks only the invariant culture (empty name) is allowed while
            // licensing is unavailable.
            if (fallbackLanguages == null)
            {
                this.fallbackLanguages.Add(CultureInfo.InvariantCulture.Name, true);
            }
            else
            {
                foreach (var language in fallbackLanguages)
                {
                    // Duplicate fallback names make Dictionary.Add throw, so the constructor
                    // rejects repeated entries.
                    this.fallbackLanguages.Add(language, true);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the licensor is available.
        /// </summary>
        protected abstract bool IsAvailable { get; }

        /// <summary>
        /// Called when the licensed languages need to be loaded.
        /// </summary>
        protected abstract IEnumerable<string> OnGetLicensedLanguages();

        /// <summary>
        /// Gets all available language and their parent chain. This list is
        /// build up using the culture's parent chain.
        /// </summary>
        /// <returns>A list of the parents (including self) of this culture. A culture cannot be assigned if there is no parent (or self) mention in the chain.</returns>
        public IList<string> GetLicensedChain(CultureInfo requestedCulture)
        {
            var licensedChain = new List<string>();

            // The chain starts from the nearest licensed ancestor, not from the requested culture
            // itself; for an unlicensed "fr-BE" with "fr" licensed, it begins at "fr".
            var culture = this.GetLicensedCulture(requestedCulture);
            do
            {
                licensedChain.Add(culture.Name);
                // Each step looks up the licensed ancestor of the parent, so unlicensed levels are
                // skipped; the loop ends after the invariant culture, which is always the last
                // entry.
                culture = (!LocalizationHelper.IsInvariant(culture) ? this.GetLicensedCulture(culture.Parent) : null);
            } while (culture != null);

            return licensedChain;
        }

        /// <summary>
        /// Gets the licensed culture matching the requested culture.
        /// </summary>
        /// <param name="culture">The culture to match.</param>
        /// <returns>The licensed culture name or <see cref="CultureInfo.InvariantCulture"/> when no match was found.</returns>
        public CultureInfo GetLicensedCulture(CultureInfo culture)
        {
            var licensedLanguages = this.GetLicensedLanguages();
            // The invariant culture is its own parent, so the invariant check is what ends the
            // walk when nothing in the chain is licensed.
            while( ! LocalizationHelper.IsInvariant(culture) && ! licensedLanguages.ContainsKey(culture.Name))
            {
                culture = culture.Parent;
            }

            return culture;
        }

        /// <summary>
        /// Gets the list of licensed languages.
        /// </summary>
        public IDictionary<string, bool> GetLicensedLanguages()
        {
            var result = this.licensedLanguages;
            if (result == null)
            {
                if (this.IsAvailable)
                {
                    // Duplicate names from the derived class make ToDictionary throw. If this
                    // throws, the field stays null and the next call tries again.
                    this.licensedLanguages = this.OnGetLicensedLanguages().ToDictionary(language => language, language => true);
                    // The invariant culture is always added so that the parent walk in
                    // GetLicensedCulture ends at a licensed entry.
                    if( ! this.licensedLanguages.ContainsKey(CultureInfo.InvariantCulture.Name))
                    {
                        this.licensedLanguages.Add(CultureInfo.InvariantCulture.Name, true);
                    }
                    result = this.licensedLanguages;
                }
                else
                {
                    // The fallback set is returned without caching, so IsAvailable is checked
                    // again on each call until it becomes true.
                    result = this.fallbackLanguages;
                }
            }
            return result;
        }

        public bool IsLicensingAvailable
        {
            get
            {
                // Once loaded, the languages count as available even if IsAvailable later turns
                // false.
                return this.licensedLanguages != null || this.IsAvailable;
            }
        }
    }
}
