/*
 * Decides which languages a subclass licenses and maps a requested culture onto the nearest
 * licensed one along its parent chain. When licensing is available, the licensed set is read from
 * the subclass once and cached. Until then a fallback set, by default just the invariant culture,
 * stands in; it isn't cached, so IsAvailable is asked again on later calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fax.Localization
{
    public abstract class LanguageLicensor : ILanguageLicensor
    {
        private Dictionary<string, bool> licensedLanguages;
        private readonly Dictionary<string, bool> fallbackLanguages = new Dictionary<string, bool>();

        protected abstract bool IsAvailable { get; }
        protected abstract IEnumerable<string> OnGetLicensedLanguages();

        protected LanguageLicensor()
            : this(null)
        {
        }

        /// <summary>
        /// Duplicate fallback names make Dictionary.Add throw ArgumentException.
        /// </summary>
        protected LanguageLicensor(IEnumerable<string> fallbackLanguages)
        {
            if (fallbackLanguages == null)
            {
                this.fallbackLanguages.Add(CultureInfo.InvariantCulture.Name, true);
            }
            else
            {
                foreach (var language in fallbackLanguages)
                {
                    this.fallbackLanguages.Add(language, true);
                }
            }
        }

        /// <summary>
        /// Example: with "de" and "" licensed, de-CH gives ["de", ""]. de-CH climbs to de, and de's
        /// parent is the invariant culture, whose empty name ends the chain.
        /// </summary>
        public IList<string> GetLicensedChain(CultureInfo requestedCulture)
        {
            var list = new List<string>();
            CultureInfo cultureInfo = GetLicensedCulture(requestedCulture);
            do
            {
                list.Add(cultureInfo.Name);
                cultureInfo = LocalizationHelper.IsInvariant(cultureInfo)
                    ? null
                    : GetLicensedCulture(cultureInfo.Parent);
            } while (cultureInfo != null);

            return list;
        }

        /// <summary>
        /// Climbs parents until it reaches a licensed name or the culture LocalizationHelper
        /// reports as invariant, so the result may be invariant even when that isn't licensed.
        /// </summary>
        public CultureInfo GetLicensedCulture(CultureInfo culture)
        {
            var licensedLanguages = GetLicensedLanguages();
            while (!LocalizationHelper.IsInvariant(culture) && !licensedLanguages.ContainsKey(culture.Name))
                culture = culture.Parent;
            return culture;
        }

        public IDictionary<string, bool> GetLicensedLanguages()
        {
            var licensedLanguages = this.licensedLanguages;
            if (licensedLanguages == null)
            {
                if (IsAvailable)
                {
                    var languages = OnGetLicensedLanguages();
                    // The empty name is added so the invariant culture always counts as licensed
                    // once the list comes from the subclass; ToDictionary throws on duplicate
                    // names.
                    this.licensedLanguages = licensedLanguages = languages.ToDictionary(language => language, x => true);

                    if (!licensedLanguages.ContainsKey(""))
                        licensedLanguages.Add("", true);
                }
                else
                {
                    licensedLanguages = fallbackLanguages;
                }
            }
            return licensedLanguages;
        }

        /// <summary>
        /// True once the set has been cached, even if IsAvailable later reports false.
        /// </summary>
        public bool IsLicensingAvailable
        {
            get { return licensedLanguages != null || IsAvailable; }
        }
    }
}
