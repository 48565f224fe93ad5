using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fax.Localization {


  /// <summary>
  /// Contains information about a precache operation that was completed.
  /// </summary>
  public class LocalizationProviderStats {


    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizationProviderStats" /> class.
    /// </summary>
    public LocalizationProviderStats() {
      Reset();
    }


    /// <summary>
    /// Resets the values of the stats counters.
    /// </summary>
    public void Reset() {
      ReferenceMissingCount = 0;
      ReferenceChangedCount = 0;
      CacheMissCount = 0;
      CacheHitCount = 0;
      // Reset replaces the whole profiler, so all recorded times are dropped along with the
      // counters.
      ProfilerProvider = new Fax.Metrics.Performance.ProfilerProvider();
    }


    /// <summary>
    /// Gets the provider with profiling information.
    /// </summary>
    public Fax.Metrics.Performance.ProfilerProvider ProfilerProvider {
      get;
      private set;
    }
    /// <summary>
    /// Gets the accumulated time for all recorded precache operations.
    /// </summary>
    public TimeSpan TotalPrecacheTime {
      get {
        Fax.Metrics.Performance.ProfileResult result;
        // When no "Precache" timing has been recorded, the total reads as zero rather than
        // throwing.
        if (ProfilerProvider.Results.TryGetValue("Precache", out result)) {
          return result.TotalResult;
        }
        return TimeSpan.Zero;
      }
    }
    /// <summary>
    /// Gets the accumulated time for all full lookups performed by
    /// the <see cref="LocalizationProvider" /> instance.
    /// </summary>
    public TimeSpan TotalFullLookupTime {
      get {
        Fax.Metrics.Performance.ProfileResult result;
        if (ProfilerProvider.Results.TryGetValue("FullLookup", out result)) {
          return result.TotalResult;
        }
        return TimeSpan.Zero;
      }
    }

    /// <summary>
    /// Gets or sets the number of references to localization data that were missing.
    /// </summary>
    public int ReferenceMissingCount {
      get;
      set;
    }
    /// <summary>
    /// Gets or sets the number of references to localization data that had their value changed by the programmer.
    /// </summary>
    public int ReferenceChangedCount {
      get;
      set;
    }
    /// <summary>
    /// Gets or sets the number of items that have been cached.
    /// </summary>
    public int CacheMissCount {
      get;
      set;
    }
    /// <summary>
    /// Gets or sets the number of items that have been served from the cache.
    /// </summary>
    public int CacheHitCount {
      get;
      set;
    }


    /// <summary>
    /// Generate a formatted string based on the values in this object.
    /// </summary>
    /// <param name="linePrefix">The character(s) to prepend to every line.</param>
    /// <param name="lineSuffix">The character(s) to append to every line.</param>
    /// <returns>The formatted string.</returns>
    public string ToString(string linePrefix, string lineSuffix) {
      var stringBuilder = new System.Text.StringBuilder();
      stringBuilder.Append(linePrefix);
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.CacheMisses", "Cache misses: {0}"),
          CacheMissCount
          )
        );
      stringBuilder.Append(lineSuffix);

      stringBuilder.Append(linePrefix);
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.CacheHits", "Cache hits: {0}"),
          CacheHitCount
          )
        );
      stringBuilder.Append(lineSuffix);

      stringBuilder.Append(linePrefix);
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.MissingReferences", "Missing values: {0}"),
          ReferenceMissingCount
          )
        );
      stringBuilder.Append(lineSuffix);

      stringBuilder.Append(linePrefix);
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.ChangedReferences", "Changed values: {0}"),
          ReferenceChangedCount
          )
        );
      stringBuilder.Append(lineSuffix);

      stringBuilder.Append(linePrefix);
      // Only the hours, minutes and seconds parts are shown, so whole days are dropped. For
      // example, 1 day and 2 hours prints as 02:00:00.
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.TotalPrecacheTime", "Total precache time: {0:00}:{1:00}:{2:00}"),
          TotalPrecacheTime.Hours,
          TotalPrecacheTime.Minutes,
          TotalPrecacheTime.Seconds
          )
        );
      stringBuilder.Append(lineSuffix);

      stringBuilder.Append(linePrefix);
      stringBuilder.Append(
        string.Format(
          new Fax.Localization.LocalizedString(GetType(), "Stats.TotalLookupTime", "Total lookup time: {0:00}:{1:00}:{2:00}"),
          TotalFullLookupTime.Hours,
          TotalFullLookupTime.Minutes,
          TotalFullLookupTime.Seconds
          )
        );
      stringBuilder.Append(lineSuffix);
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
    public override string ToString() {
      return ToString("", ", ");
    }

  }


  /// <summary>
  /// Provides information about the localization data for various functions.
  /// </summary>
  public class LocalizationProvider : ILocalizationProvider {


    /// <summary>
    /// Contains the combination of the data and match type that was obtained through a data look up.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Match={match} Value={data}")]
    private class LookupInfo {


      /// <summary>
      /// Initializes a new instance of the <see cref="LookupInfo" /> class.
      /// </summary>
      /// <param name="data">The data.</param>
      /// <param name="match">The match.</param>
      public LookupInfo(ILocalizationData data, CultureMatchType match) {
        this.data = data;
        this.match = match;
      }


      /// <summary>
      /// Gets the data that was retrieved.
      /// </summary>
      public ILocalizationData Data {
        get { return data; }
      }
      /// <summary>
      /// Gets the type of match for this data.
      /// </summary>
      public CultureMatchType Match {
        get { return match; }
      }


      /// <summary>
      /// Gets or sets the decorated value of the data.
      /// </summary>
      public string DecoratedValue {
        get;
        set;
      }


      private readonly ILocalizationData data;
      private readonly CultureMatchType match;

    }


    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizationProvider" /> class.
    /// </summary>
    /// <param name="dataReader">The object that will be used to query localization data from the database.</param>
    public LocalizationProvider(ILocalizationDataReader dataReader) {
      this.dataReader = dataReader;
    }

    #region ILocalizationProvider

    /// <summary>
    /// Looks up the localized value for the pool and key in the culture specified.
    /// </summary>
    /// <param name="pool">The pool name to search for.</param>
    /// <param name="key">The key name to search for.</param>
    /// <param name="culture">The culture to search for.</param>
    /// <param name="referenceValue">The value from the source code to check.</param>
    /// <param name="enableFeedback">Overrides <see cref="EnableFeedback" /> when specified.</param>
    /// <returns>The localized value.</returns>
    public string Localize(string pool, string key, CultureInfo culture, string referenceValue, bool? enableFeedback = null) {
      if (string.IsNullOrEmpty(pool)) {
        throw new ArgumentOutOfRangeException("pool");
      }
      if (string.IsNullOrEmpty(key)) {
        throw new ArgumentOutOfRangeException("key");
      }
      if (culture == null) {
        throw new ArgumentNullException("culture");
      }
      LookupInfo info;
      bool valueChanged;
      string result;

      // A write lock is used because even a lookup changes the cache, the references and the
      // stats.
      threadingLock.EnterWriteLock();

      try {
        // reset state
        info = null;
        valueChanged = false;

        // Enforce code that indicates it passes the value to localize
        if (referenceValue != null) {
          // Track or check the reference value for this item
          TrackReferenceValues(pool, key, referenceValue);
          // Check if the reference value has changed
          info = CachedLookup(pool, key, CultureInfo.InvariantCulture, referenceValue);
          // The value counts as changed only when the invariant data came from the reader; a miss
          // falls back to the reference value itself, so it never reads as changed.
          valueChanged = (info.Match != CultureMatchType.NoMatch) && (info.Data.Value != referenceValue);
        }
        // When the source text has changed, the stored translations may be stale, so the new
        // source text is returned as it is.
        if (valueChanged) {
          result = referenceValue;
        } else if (referenceValue == null || (!LocalizationHelper.IsInvariant(culture) && culture.Name != "en-US")) {
          info = CachedLookup(pool, key, culture, referenceValue);
          result = info.Data.Value;
        } else {
          result = info.Data.Value;
        }

        if (enableFeedback ?? EnableFeedback) {
          // The decorated text is stored on the cached entry, so later calls with feedback enabled
          // reuse it. It stays fixed even if valueChanged differs on a later call.
          if (info.DecoratedValue == null) {
            info.DecoratedValue = decorator.Decorate(result, info.Match, valueChanged);
          }
          result = info.DecoratedValue;
        }
        if (MacroExpander != null) {
          // Macros are expanded on every call and after decoration, so the expanded result is
          // never cached.
          result = MacroExpander.ExpandMacros(result);
        }
      } finally {
        threadingLock.ExitWriteLock();
      }
      return result;
    }

    #endregion

    /// <summary>
    /// Perform a search for the data in the cache according to the pool, key and culture.
    /// </summary>
    /// <param name="pool">The pool name to search for.</param>
    /// <param name="key">The key name to search for.</param>
    /// <param name="culture">The culture to search for.</param>
    /// <param name="referenceValue">The value from the source code to check.</param>
    /// <returns>The result of the look up.</returns>
    private LookupInfo CachedLookup(string pool, string key, CultureInfo culture, string referenceValue) {
      // The cache key includes the culture name, so the same pool and key are cached separately
      // for each culture.
      string cacheKey = MakeCacheKey(pool, key, culture.Name);
      LookupInfo info;

      if (cache.TryGetValue(cacheKey, out info)) {
        stats.CacheHitCount++;
      } else {
        // perform full lookup and update cache
        stats.CacheMissCount++;
        // The reference value passed on the first miss becomes the fallback, and later calls
        // served from the cache keep it even if they pass a different one.
        info = FullLookup(pool, key, culture, referenceValue);
        var cacheHandler = Cached;
        if (cacheHandler != null) {
          // The Cached event is raised before the entry is stored and while the write lock is
          // still held.
          cacheHandler(this, new LocalizationProviderEventArgs(info.Data, info.Match));
        }
        cache[cacheKey] = info;
      }
      return info;
    }

    /// <summary>
    /// Performs a full lookup for the data specified using the <paramref name="pool" />, <paramref name="key" /> and <paramref name="requestedCulture"/>.
    /// </summary>
    /// <param name="pool">The pool name to search for.</param>
    /// <param name="key">The key name to search for.</param>
    /// <param name="requestedCulture">The culture to search for.</param>
    /// <param name="referenceValue">The value from the source code to check.</param>
    /// <returns>The result of the look up.</returns>
    private LookupInfo FullLookup(string pool, string key, CultureInfo requestedCulture, string referenceValue) {
      using (Fax.Metrics.Performance.IProfiler profiler = stats.ProfilerProvider.Record("FullLookup")) {
        var cultureChain = GetLanguageLicensor().GetLicensedChain(requestedCulture);
        var localizationItem = DataReader.Get(pool, key, cultureChain);
        // The match type is worked out before the fallback data is put in, so missing data is
        // reported as None.
        var match = GetMatchType(requestedCulture, localizationItem != null ? localizationItem.Language : null);
        if (localizationItem == null) {
          // Missing data is replaced by the reference value under the invariant culture, which may
          // itself be null.
          localizationItem = new LocalizationData(pool, key, CultureInfo.InvariantCulture.Name, referenceValue);
        }
        return new LookupInfo(localizationItem, match);
      }
    }
    /// <summary>
    /// Gets the object that will be used to determine access rights to languages.
    /// </summary>
    /// <returns>An object that implements <see cref="ILanguageLicensor" />.</returns>
    protected virtual ILanguageLicensor GetLanguageLicensor() {
      return Fax.Applications.ApplicationServices.Get<ILanguageLicensor>();
    }

    /// <summary>
    /// Checks the reference value against the list that have been retrieved from the database. If a match
    /// is not found the reference value is added for tracking purposes, or if a match is
    /// found, a check is done on the value to see if they differ. If they differ the change
    /// is reported according to <see cref="ErrorHandling" />.
    /// </summary>
    /// <param name="pool">The pool name of the string to check.</param>
    /// <param name="key">The key name of the string to check.</param>
    /// <param name="referenceValue">The value from the source code to check.</param>
    private void TrackReferenceValues(string pool, string key, string referenceValue) {
      string cacheKey = MakeCacheKey(pool, key, CultureInfo.InvariantCulture.Name);

      LocalizationData data;
      // References are keyed under the invariant culture only, so one source text is tracked for
      // each pool and key.
      if (references.TryGetValue(cacheKey, out data)) {
        if (data.Value != referenceValue) {
          string errorMessage = string.Format("The value associated with a localization key has changed: Pool = '{0}', Key = '{1}', Value = '{2}', Previous Value = '{3}'.", pool, key, referenceValue, data.Value);
          if (ErrorHandling == LocalizationErrorHandling.Throw) {
            throw new LocalizationException(errorMessage);
          } else if (ErrorHandling == LocalizationErrorHandling.Log) {
            Fax.Applications.ApplicationServices.Get<Fax.Diagnostics.Logger>().Localization.Info(Fax.Diagnostics.LogLevel.Normal, errorMessage);
          }
        }
      } else {
        references.Add(cacheKey, new LocalizationData(pool, key, CultureInfo.InvariantCulture.Name, referenceValue));
      }
    }


    /// <summary>
    /// Clears the internal cache of localization data.
    /// </summary>
    public void ClearCache() {
      // Only the cache and stats are cleared; references are kept so that changes are still
      // detected across clears.
      threadingLock.EnterWriteLock();
      try {
        cache.Clear();
        // Leave our references so that we can find changed values during the life-time of the application
        stats.Reset();
      } finally {
        threadingLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Gets or sets the object used to parse macro placeholders to insert content.
    /// </summary>
    public Fax.Text.IMacroExpander MacroExpander {
      get;
      set;
    }


    /// <summary>
    /// Lists all known data items that do not match any culture except the inevitable invariant culture.
    /// </summary>
    /// <returns>The list of data items.</returns>
    public IList<ILocalizationData> GetMissingData() {
      // Lookup everything that is not the requested language
      List<ILocalizationData> data = new List<ILocalizationData>();
      // This reads the cache under the lock, and only entries that have been looked up since the
      // last ClearCache are included.
      threadingLock.EnterReadLock();
      try {
        foreach (LookupInfo info in from i in cache.Values where i.Match == CultureMatchType.NoMatch select i) {
          data.Add(info.Data);
        }
      } finally {
        threadingLock.ExitReadLock();
      }
      return data;
    }
    /// <summary>
    /// Lists all known references for localizations whose value in the database is different from the value that was referenced by the application.
    /// </summary>
    /// <returns>The list of data items.</returns>
    public IList<ILocalizationData> GetChangedData() {
      List<ILocalizationData> data = new List<ILocalizationData>();
      List<LocalizationData> tracked;
      threadingLock.EnterReadLock();
      try {
        tracked = new List<LocalizationData>(references.Values);
      } finally {
        threadingLock.ExitReadLock();
      }
      foreach (var reference in tracked) {
        // Only a single language is supported, so always use the invariant
        ILocalizationData databaseData = DataReader.Get(reference.Pool, reference.Key, new string[] {CultureInfo.InvariantCulture.Name});
        if (databaseData != null && databaseData.Value != reference.Value) {
          // Make a copy of the database value only the value is the reference and not the lookup result
          LocalizationData changedData = new LocalizationData(databaseData.Pool, databaseData.Key, databaseData.Language, reference.Value);
          data.Add(changedData);
        }
      }
      return data;
    }


    /// <summary>
    /// Gets the runtime statistics to monitor the operation of this provider.
    /// </summary>
    public LocalizationProviderStats Stats {
      get { return stats; }
    }


    /// <summary>
    /// Gets or sets a value indicating whether to enable the ability to see tags around localized values to ease identification when using the software.
    /// </summary>
    public bool EnableFeedback {
      get;
      set;
    }
    /// <summary>
    /// Gets or sets the error handling to apply when there is a localization error.
    /// </summary>
    public LocalizationErrorHandling ErrorHandling {
      get;
      set;
    }
    /// <summary>
    /// Gets the object interface used to query the database for localization data.
    /// </summary>
    public ILocalizationDataReader DataReader {
      get { return dataReader; }
    }


    /// <summary>
    /// Evaluates which type of culture match was performed during the lookup.
    /// </summary>
    /// <param name="requestedCulture">The culture that was requested by the source code.</param>
    /// <param name="matchingLanguage">The language that has a match in the database; or <see langword="null"/> if the data is missing.</param>
    /// <returns>The type of match encountered.</returns>
    public static CultureMatchType GetMatchType(CultureInfo requestedCulture, string matchingLanguage) {
      // Get the culture that was used to find the data
      CultureInfo dataCulture = matchingLanguage != null ? LocalizationHelper.GetCultureInfo(matchingLanguage) : null;

      // Classify the quality of the match
      CultureMatchType result;
      if (dataCulture == null) {
        result = CultureMatchType.NoMatch;
      } else if (dataCulture.Name == requestedCulture.Name || dataCulture.IsNeutralCulture
        || (LocalizationHelper.IsInvariant(dataCulture) && LocalizationHelper.IsEnglish(requestedCulture))) {
        // The culture matched the top choice in the chain
        result = CultureMatchType.GoodMatch;
      } else {
        result = CultureMatchType.MisMatch;
      }
      return result;
    }


    /// <summary>
    /// Occurs whenever a look up is cached.
    /// </summary>
    public event EventHandler<LocalizationProviderEventArgs> Cached;


    /// <summary>
    /// Generates a cache key based on a compilation of pool, key and cluture.
    /// </summary>
    /// <param name="pool">The pool value to use.</param>
    /// <param name="key">The key value to use.</param>
    /// <param name="culture">The culture value to use.</param>
    /// <returns>The generate key value.</returns>
    private static string MakeCacheKey(string pool, string key, string culture) {
      // A comma inside a pool or key can make two different triples share one cache key. For
      // example, pool "a,b" with key "c" collides with pool "a" and key "b,c".
      return pool + ',' + key + ',' + culture;
    }


    private readonly ILocalizationDataReader dataReader;

    private readonly Dictionary<string, LookupInfo> cache = new Dictionary<string, LookupInfo>(StringComparer.InvariantCulture);
    private readonly Dictionary<string, LocalizationData> references = new Dictionary<string, LocalizationData>(StringComparer.InvariantCulture);
    private readonly LocalizationProviderStats stats = new LocalizationProviderStats();

    /// <summary>
    /// Recursion is supported so that code reached while the lock is held, such as Cached handlers,
    /// can call Localize again on the same thread.
    /// </summary>
    private readonly System.Threading.ReaderWriterLockSlim threadingLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

    private readonly LocalizationDecorator decorator = new LocalizationDecorator();

  }

}
