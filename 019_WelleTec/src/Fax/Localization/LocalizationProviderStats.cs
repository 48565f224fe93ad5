/*
 * Holds the counters and profiler timings a LocalizationProvider collects and formats them as
 * labelled lines. The provider increments the counters directly through their public setters.
 * Reset zeroes the counters and swaps in a new ProfilerProvider, discarding recorded timings.
 */
using System;
using System.Text;

namespace Fax.Localization
{
   public class LocalizationProviderStats
   {
      public LocalizationProviderStats()
      {
         Reset();
      }

      public void Reset()
      {
         ReferenceMissingCount = 0;
         ReferenceChangedCount = 0;
         CacheMissCount = 0;
         CacheHitCount = 0;

         // A new profiler replaces the old one rather than clearing it, so anyone holding the
         // previous instance keeps its old results.
         ProfilerProvider = new Metrics.Performance.ProfilerProvider();
      }

      public Metrics.Performance.ProfilerProvider ProfilerProvider { get; private set; }
      /// <summary>
      /// Total time recorded under the Precache name, or zero when nothing was recorded under it.
      /// </summary>
      public TimeSpan TotalPrecacheTime
      {
         get
         {
            Metrics.Performance.ProfileResult precacheResult;
            if (ProfilerProvider.Results.TryGetValue("Precache", out precacheResult))
               return precacheResult.TotalResult;
            else
               return TimeSpan.Zero;
         }
      }

      public TimeSpan TotalFullLookupTime
      {
         get
         {
            Metrics.Performance.ProfileResult fullLookupResult;
            if (ProfilerProvider.Results.TryGetValue("FullLookup", out fullLookupResult))
               return fullLookupResult.TotalResult;
            else
               return TimeSpan.Zero;
         }
      }

      public int ReferenceMissingCount { get; set; }
      public int ReferenceChangedCount { get; set; }
      public int CacheMissCount { get; set; }
      public int CacheHitCount { get; set; }

      /// <summary>
      /// Writes six lines, each wrapped in linePrefix and lineSuffix, with labels from
      /// LocalizedString entries keyed under this type. Times show only the hours, minutes and
      /// seconds components, so 26 hours and 5 seconds prints as 02:00:05.
      /// </summary>
      public string ToString(string linePrefix, string lineSuffix)
      {
         StringBuilder result = new StringBuilder();

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.CacheMisses", "Cache misses: {0}"), CacheMissCount));
         result.Append(lineSuffix);

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.CacheHits", "Cache hits: {0}"), CacheHitCount));
         result.Append(lineSuffix);

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.MissingReferences", "Missing values: {0}"), ReferenceMissingCount));
         result.Append(lineSuffix);

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.ChangedReferences", "Changed values: {0}"), ReferenceChangedCount));
         result.Append(lineSuffix);

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.TotalPrecacheTime", "Total precache time: {0:00}:{1:00}:{2:00}"), TotalPrecacheTime.Hours, TotalPrecacheTime.Minutes, TotalPrecacheTime.Seconds));
         result.Append(lineSuffix);

         result.Append(linePrefix);
         result.Append(string.Format(new LocalizedString(GetType(), "Stats.TotalLookupTime", "Total lookup time: {0:00}:{1:00}:{2:00}"), TotalFullLookupTime.Hours, TotalFullLookupTime.Minutes, TotalFullLookupTime.Seconds));
         result.Append(lineSuffix);

         return result.ToString();
      }

      /// <summary>
      /// Single-line form: entries are separated by ', ', with a trailing ', ' after the last one.
      /// </summary>
      public override string ToString()
      {
         return ToString("", ", ");
      }
   }
}
