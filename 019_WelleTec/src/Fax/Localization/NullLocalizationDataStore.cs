using System.Collections.Generic;

namespace Fax.Localization
{
    /// <summary>
    /// A data store that doesn't return anything. This is typically used when
    /// one is not wanting any localization.
    /// </summary>
    public class NullLocalizationDataStore : ILocalizationDataReader
    {
        /// <summary>
        /// Returns null for every lookup, so callers must treat null as not found.
        /// </summary>
        public ILocalizationData Get(string pool, string key, IEnumerable<string> languages)
        {
            return null;
        }

        public IList<ILocalizationData> GetAll(IEnumerable<string> pools, IEnumerable<string> languages)
        {
            // A new empty list on each call, so callers may change it.
            return new List<ILocalizationData>();
        }
    }
}
