/*
 * Declares a lookup of one localization record by pool, key and languages.
 */
namespace Fax.Localization
{
    using System.Collections.Generic;

    public interface ILocalizationDataReader
    {
        ILocalizationData Get(string pool, string key, IEnumerable<string> languages);
    }
}
