/*
 * Answers every lookup with the reference value, decorated as having no culture match when
 * feedback is on and then macro-expanded if an expander is set; missing and changed data are
 * always empty.
 */
using System.Collections.Generic;
using System.Globalization;
using Fax.Text;

namespace Fax.Localization
{
	public class NullLocalizationProvider : ILocalizationProvider
	{
		/// <summary>
		/// The mechanism by which to expand any macros.
		/// </summary>
		public IMacroExpander MacroExpander { get; set; }

		public string Localize(string pool, string key, CultureInfo culture, string referenceValue, bool? enableFeedback)
		{
			// A non-null enableFeedback overrides the EnableFeedback property; pool, key and
			// culture are never used.
			var decorated = (enableFeedback ?? this.EnableFeedback) ? decorator.Decorate(referenceValue, CultureMatchType.NoMatch, false) : referenceValue;
			return MacroExpander == null ? decorated : MacroExpander.ExpandMacros(decorated);
		}

		public bool EnableFeedback { get; set; }

		public LocalizationErrorHandling ErrorHandling { get; set; }

		private readonly LocalizationDecorator decorator = new LocalizationDecorator();

		public IList<ILocalizationData> GetMissingData()
		{
			return new List<ILocalizationData>();
		}

		public IList<ILocalizationData> GetChangedData()
		{
			return new List<ILocalizationData>();
		}
	}
}
