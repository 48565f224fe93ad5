using System.Collections.Generic;

namespace Fax.Localization
{
	/// <summary>
	/// A data store that does nothing.
	/// </summary>
	public class NullLocalizationDataStore : ILocalizationDataReader
	{
		/// <summary>
		/// Gets the specified localized text.
		/// </summary>
		/// <param name="pool">The pool.</param>
		/// <param name="key">The key.</param>
		/// <param name="languages">The languages.</param>
		/// <returns>The first listed localization data or null if not found.</returns>
		public ILocalizationData Get(string pool, string key, IEnumerable<string> languages)
		{
			// Never finds anything, so callers always fall back to their reference values.
			return null;
		}

		/// <summary>
		/// Gets all localization data that meets the specified criteria.
		/// </summary>
		/// <param name="pools">The pools.</param>
		/// <param name="languages">The languages.</param>
		/// <returns>A list of localization data.</returns>
		public IList<ILocalizationData> GetAll(IEnumerable<string> pools, IEnumerable<string> languages)
		{
			// Returns a new empty list on every call, so callers may add to it.
			return new List<ILocalizationData>();
		}
	}
}
