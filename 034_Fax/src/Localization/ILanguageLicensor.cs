/*
 * Declares culture licensing queries: a chain of strings for a requested culture, a per-culture
 * substitute, a name-to-flag language map and an availability flag.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Fax.Localization
{
    public interface ILanguageLicensor
    {
        IList<string> GetLicensedChain(CultureInfo requestedCulture);
        CultureInfo GetLicensedCulture(CultureInfo culture);
        IDictionary<string, bool> GetLicensedLanguages();
        bool IsLicensingAvailable { get; }
    }
}
