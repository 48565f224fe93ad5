/*
 * Resolves localized strings by pool, key and culture, caching each lookup result and tracking the
 * reference value that calling code supplies for each pool and key. Localize runs under one write
 * lock. It records the reference value and looks up the invariant entry, then the requested
 * culture, through CachedLookup. On a miss, CachedLookup calls FullLookup, which queries the data
 * reader with the licensed culture chain, and then raises Cached. The result can be decorated for
 * feedback and is then macro-expanded. ClearCache, GetMissingData and GetChangedData work from the
 * same cache and reference tables, so ClearCache resets lookups and stats but keeps tracked
 * reference values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Fax.Applications;
using Fax.Text;

namespace Fax.Localization
{
   using StringBuilder = System.Text.StringBuilder;

   /// <remarks>
   /// This class is designed to be thread-safe.
   /// </remarks>
	public class LocalizationProvider : ILocalizationProvider
	{
	    /// <summary>
	    /// Raised on each cache miss after the full lookup and before the entry is stored, while
	    /// Localize still holds the write lock; handlers on the same thread may call back in
	    /// because the lock allows recursion.
	    /// </summary>
	    public event EventHandler<LocalizationProviderEventArgs> Cached;

	    private readonly ILocalizationDataReader dataReader;
	    private readonly Dictionary<string, LookupInfo> cache = new Dictionary<string, LookupInfo>(StringComparer.InvariantCulture); // pool,key,culture => localization data
	    private readonly Dictionary<string, LocalizationData> references = new Dictionary<string, LocalizationData>(StringComparer.InvariantCulture); // pool,key => localization data (reference values)
	    private readonly LocalizationProviderStats stats = new LocalizationProviderStats();
	    /// <summary>
	    /// Localize holds the write lock even for cache reads, because a lookup can add to cache,
	    /// references and stats.
	    /// </summary>
	    private readonly ReaderWriterLockSlim threadingLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
	    private readonly LocalizationDecorator decorator = new LocalizationDecorator();

		public LocalizationProvider(ILocalizationDataReader dataReader)
		{
			this.dataReader = dataReader;
		}

		/// <summary>
		/// Pool and key must be non-empty and culture non-null. With no reference value, the
		/// culture's lookup gives the result, which is null when nothing is stored. With a
		/// reference value, invariant or en-US requests get the stored invariant value, or the
		/// reference value if none exists. Other cultures get the localized value unless the stored
		/// invariant text differs from the reference value, in which case the reference value wins.
		/// </summary>
		public string Localize(
         string pool, string key, CultureInfo culture, string referenceValue, bool? enableFeedback = null)
      {
         if (string.IsNullOrEmpty(pool))
         {
            throw new ArgumentOutOfRangeException("pool");
         }
         if (string.IsNullOrEmpty(key))
         {
            throw new ArgumentOutOfRangeException("key");
         }
         if (culture == null)
         {
            throw new ArgumentNullException("culture");
         }

         threadingLock.EnterWriteLock();
         try
         {
            LookupInfo lookupData = null;
            bool referenceValuesMatch = false;
            if (referenceValue != null)
            {
               // Runs before the lookup, so a changed reference value is reported, or thrown under
               // Throw handling, even when the result comes from the cache.
               TrackReferenceValues(pool, key, referenceValue);
               // A miss caches a dummy entry holding this reference value; the cache key ignores
               // the reference value, so later calls for the same pool and key see the value from
               // the first miss.
               lookupData = CachedLookup(pool, key, CultureInfo.InvariantCulture, referenceValue);
               // True only when invariant data was found and its text differs from the caller's
               // reference value, e.g. stored 'Open file' versus reference 'Open File...'; the
               // caller's text then overrides any translation.
               referenceValuesMatch = lookupData.Match != CultureMatchType.NoMatch && lookupData.Data.Value != referenceValue;
            }

            string result;
            if (referenceValuesMatch)
            {
               result = referenceValue;
            }
            else
            {
               // For invariant or en-US requests with a reference value, the invariant lookup
               // above stays in lookupData as the result; when referenceValue is null this branch
               // always runs, so lookupData is never left null.
               bool useLocalizedValue = (referenceValue == null ||
                  !(LocalizationHelper.IsInvariant(culture) || (culture.Name == "en-US")));
               if (useLocalizedValue)
               {
                  lookupData = CachedLookup(pool, key, culture, referenceValue);
               }
               result = lookupData.Data.Value;
            }

            if (enableFeedback ?? EnableFeedback)
            {
               // The decorated text is computed once per cache entry and reused until ClearCache,
               // so it reflects the result and reference flag of the first feedback-enabled call
               // for that entry.
               if (lookupData.DecoratedValue == null)
               {
                  lookupData.DecoratedValue = decorator.Decorate(result, lookupData.Match, fromReferenceValue: referenceValuesMatch);
               }
               result = lookupData.DecoratedValue;
            }

            // Macro expansion runs on every call after decoration, and its output is never stored
            // in the cache.
            if (MacroExpander != null)
            {
               result = MacroExpander.ExpandMacros(result);
            }

            return result;
         }
         finally
         {
            threadingLock.ExitWriteLock();
         }
      }

      private LookupInfo CachedLookup(string pool, string key, CultureInfo culture, string referenceValue)
      {
         string cacheKey = MakeCacheKey(pool, key, culture.Name);

         LookupInfo info;
         if (cache.TryGetValue(cacheKey, out info))
         {
            ++stats.CacheHitCount;
         }
         else
         {
            // Not in the cache, so do a full lookup
            ++stats.CacheMissCount;

            info = FullLookup(pool, key, culture, referenceValue);

            var cached = Cached;
            if (cached != null)
            {   
               cached(this, new LocalizationProviderEventArgs(info.Data, info.Match));
            }
            
            // Stored after the event fires, so a handler that throws leaves the entry uncached and
            // the next call repeats the full lookup.
            cache[cacheKey] = info;
         }

         return info;
      }

      private LookupInfo FullLookup(string pool, string key, CultureInfo requestedCulture, string referenceValue)
      {
         // Timed under the FullLookup name, which Stats.TotalFullLookupTime reads back.
         using (stats.ProfilerProvider.Record("FullLookup"))
         {
            // The licensor turns the requested culture into the list of language names the data
            // reader receives as its preference chain.
            IList<string> preferenceChain = GetLanguageLicensor().GetLicensedChain(requestedCulture);

            ILocalizationData data = DataReader.Get(pool, key, preferenceChain);
            // The match type is taken before the dummy below replaces null data, so a lookup that
            // finds nothing is NoMatch and shows up in GetMissingData.
            CultureMatchType match = GetMatchType(requestedCulture, data != null ? data.Language : null);

            if (data == null)
            {
               // Not found, set result to a dummy value so that it caches and doesn't lookup everytime
               data = new LocalizationData(pool, key, CultureInfo.InvariantCulture.Name, referenceValue);
            }

            var result = new LookupInfo(data, match);
            return result;
         }
      }
	   
	   /// <summary>
	   /// Virtual so a subclass can supply the licensor instead of resolving it from
	   /// ApplicationServices on every full lookup.
	   /// </summary>
	   protected virtual ILanguageLicensor GetLanguageLicensor()
	   {
         return ApplicationServices.Get<ILanguageLicensor>();
	   }

	    /// <summary>
	    /// Cache entry: data and match type are fixed at lookup time, while Localize fills
	    /// DecoratedValue lazily.
	    /// </summary>
	    [DebuggerDisplay("Match={match} Value={data}")]
	    private class LookupInfo
	    {
	        private readonly ILocalizationData data;
	        private readonly CultureMatchType match;
	        
            public LookupInfo(ILocalizationData data, CultureMatchType match)
            {
               this.data = data;
               this.match = match;
            }

	        public string DecoratedValue { get; set; }

	        public ILocalizationData Data { get { return data; }}	        
            public CultureMatchType Match { get { return match; } }
	    }

		/// <summary>
		/// Remembers the first reference value seen per pool and key; later values are compared
		/// against that first one, which is never replaced.
		/// </summary>
		private void TrackReferenceValues(string pool, string key, string referenceValue)
		{
			string invariantCacheKey = MakeCacheKey(pool, key, CultureInfo.InvariantCulture.Name);

			LocalizationData existingRef;
			if (references.TryGetValue(invariantCacheKey, out existingRef))
			{
                if (existingRef.Value != referenceValue)
                {
                    string message = string.Format(
                        "The value associated with a localization key has changed: Pool = '{0}', Key = '{1}', Value = '{2}', Previous Value = '{3}'.",
                        pool, key, referenceValue, existingRef.Value);

                    // Throw raises the error to the Localize caller, whose finally releases the
                    // write lock; AutoFix logs it; any other handling mode lets the change pass
                    // without action.
                    if (ErrorHandling == LocalizationErrorHandling.Throw)
                    {
                        throw new LocalizationException(message);
                    }
                    else if (ErrorHandling == LocalizationErrorHandling.AutoFix)
                    {
                        ApplicationServices.Get<Diagnostics.Logger>().Localization.Info(Diagnostics.LogLevel.Normal, message);
                        return ;
                    }
                }
			}
			else
			{
				references.Add(invariantCacheKey, new LocalizationData(pool, key, CultureInfo.InvariantCulture.Name, referenceValue));
			}
        }

        /// <summary>
        /// References are kept, so reference-change checks continue across a clear; stats.Reset
        /// also replaces the profiler, dropping recorded lookup times.
        /// </summary>
        public void ClearCache()
        {
            threadingLock.EnterWriteLock();
            try
            {
                cache.Clear();
                stats.Reset();
            }
            finally
            {
                threadingLock.ExitWriteLock();
            }
        }

        public IMacroExpander MacroExpander { get; set; }

        /// <summary>
        /// Snapshot of cached entries with NoMatch, including the dummy entries FullLookup stores
        /// for keys it could not find; it covers only lookups made since the last ClearCache.
        /// </summary>
        public IList<ILocalizationData> GetMissingData()
        {
            threadingLock.EnterReadLock();
            try
            {
                var items = from info in cache.Values
                            where info.Match == CultureMatchType.NoMatch
                            select info.Data;
                return items.ToList();
            }
            finally
            {
                threadingLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The references are copied under the read lock and the data reader is queried afterwards,
        /// so reader calls do not block Localize.
        /// </summary>
        public IList<ILocalizationData> GetChangedData()
        {
            var changedData = new List<ILocalizationData>();
            List<LocalizationData> tracked;
            threadingLock.EnterReadLock();
            try
            {
                tracked = new List<LocalizationData>(references.Values);
            }
            finally
            {
                threadingLock.ExitReadLock();
            }
            foreach (var reference in tracked)
            {
                var data = DataReader.Get(reference.Pool, reference.Key, new[] { CultureInfo.InvariantCulture.Name });
                if (data != null && data.Value != reference.Value)
                {
                    // Keeps the stored entry's pool, key and language but carries the caller's
                    // reference value, e.g. stored 'Close' with reference 'Close All' yields an
                    // entry valued 'Close All'.
                    var modified = new LocalizationData(
                        data.Pool, data.Key, data.Language, reference.Value);
                    changedData.Add(modified);
                }
            }
            return changedData;
        }

        public LocalizationProviderStats Stats { get { return stats; } }

        public bool EnableFeedback { get; set; }
        public LocalizationErrorHandling ErrorHandling { get; set; }

        public ILocalizationDataReader DataReader { get { return dataReader; } }

		#region Private/internal utility methods
		/// <summary>
		/// Example for a de-DE request: found de-DE gives GoodMatch; found any neutral culture such
		/// as de gives GoodMatch; found invariant gives GoodMatch only if the request is English;
		/// found fr-FR gives MisMatch. No language, or one that GetCultureInfo maps to null, gives
		/// NoMatch.
		/// </summary>
		public static CultureMatchType GetMatchType(CultureInfo requestedCulture, string matchingLanguage)
		{
			CultureInfo matchingCulture = (matchingLanguage != null ? LocalizationHelper.GetCultureInfo(matchingLanguage) : null);
			
			CultureMatchType match;
			if (matchingCulture == null)
			{
				match = CultureMatchType.NoMatch;
			} 
			else if (matchingCulture.Name == requestedCulture.Name
				|| matchingCulture.IsNeutralCulture
				|| (LocalizationHelper.IsInvariant(matchingCulture) && LocalizationHelper.IsEnglish(requestedCulture)))
			{
				// Identical, or neutral of the request, or English request and supports English
				match = CultureMatchType.GoodMatch;
			}
			else
			{
				match = CultureMatchType.MisMatch;
			}

   		return match;
		}

	    /// <summary>
	    /// Joins with commas, e.g. pool Forms, key Title and culture de-DE give Forms,Title,de-DE;
	    /// the same format keys both cache and references.
	    /// </summary>
	    private static string MakeCacheKey(string pool, string key, string culture)
		{
			return pool + ',' + key + ',' + culture;
		}
		#endregion
   }

   /// <summary>
   /// Carries the data and match type of a fresh full lookup to Cached handlers; setters are
   /// private so handlers cannot alter them.
   /// </summary>
   public class LocalizationProviderEventArgs:EventArgs
   {
      public CultureMatchType Match { get; private set; }
      public ILocalizationData Data { get; private set; }
      public LocalizationProviderEventArgs(ILocalizationData data, CultureMatchType match)
      {
         Data = data;
         Match = match;
      }
   }
}
