using System.Collections.Generic;
using System.Globalization;
using Fax.Text;

namespace Fax.Localization
{
    /// <summary>
    /// A null implementation of a localization provider.
    /// This implementation doesn't ask any french speakers to
    /// translate anything, it simply passes the original string
    /// back with optional decorators for missing match.
    /// </summary>
    public class NullLocalizationProvider : ILocalizationProvider
    {
        private readonly LocalizationDecorator decorator = new LocalizationDecorator();

        /// <summary>
        /// Gets or sets the macro expander to use after translation has occured.
        /// This macro expander enables us to use macro terminology for strings
        /// that should be standardized across a language.
        /// </summary>
        public IMacroExpander MacroExpander { get; set; }

        /// <summary>
        /// Localizes strings that are contained within a pool,
        /// unidentified by a certain key for a certain culture.
        /// </summary>
        public string Localize(string pool, string key, CultureInfo culture, string referenceValue, bool? enableFeedback)
        {
            // A per-call setting overrides the provider default. With feedback on, every text
            // shows the no-match marker, "-text-", since nothing is ever translated.
            var result = (enableFeedback ?? this.EnableFeedback)
                ? this.decorator.Decorate(referenceValue, CultureMatchType.NoMatch, false)
                : referenceValue;

            // Macros are expanded after decoration, so the markers surround the unexpanded text.
            return (this.MacroExpander != null) ? this.MacroExpander.ExpandMacros(result) : result;
        }

        /// <summary>
        /// Gets or sets a value indicator that shows that feedback decorations
        /// should be used by default because they are not set explicitely in
        /// the Localized Resource. True means that feedback should be provided
        /// by default, false means that normal texts should be provided
        /// (although the default setting of the resource could also be set
        /// to true, the default setting has the highest priority).
        /// </summary>
        public bool EnableFeedback { get; set; }

        /// <summary>
        /// Gets or sets the error handling mechanism that is to be used
        /// while localizing data.
        /// </summary>
        public LocalizationErrorHandling ErrorHandling { get; set; }

        /// <summary>
        /// Gets the list of missing data based on pools that have been
        /// queried so far.
        /// </summary>
        public IList<ILocalizationData> GetMissingData()
        {
            // Always empty, because this provider records nothing.
            return new List<ILocalizationData>();
        }

        /// <summary>
        /// Gets the set of localization data that has changed within the
        /// translation service.
        /// </summary>
        public IList<ILocalizationData> GetChangedData()
        {
            return new List<ILocalizationData>();
        }
    }
}
