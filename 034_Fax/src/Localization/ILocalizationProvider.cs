/*
 * Declares localization of a key in a pool for a culture, given a reference value and a nullable
 * per-call feedback flag that defaults to null, beside the EnableFeedback, ErrorHandling and
 * MacroExpander settings and queries for missing and changed records.
 */
namespace Fax.Localization
{
    using System.Collections.Generic;
    using System.Globalization;
    using Fax.Text;

    public interface ILocalizationProvider
    {
        string Localize(string pool, string key, CultureInfo culture, string referenceValue
                        , bool? enableFeedback = null );

        bool EnableFeedback { get; set; }
        LocalizationErrorHandling ErrorHandling  { get; set; }
        IMacroExpander MacroExpander { get; set; }
        IList<ILocalizationData> GetMissingData();
        IList<ILocalizationData> GetChangedData();
    }
}
