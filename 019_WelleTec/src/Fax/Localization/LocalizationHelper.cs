using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Fax.Localization
{
    /// <summary>
    /// Provides a set of helper functions related to localization.
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// Captured once, when the type is first used, from whichever thread triggers that;
        /// SetDefaultCulture replaces both values.
        /// </summary>
        private static CultureInfo defaultCulture = Thread.CurrentThread.CurrentCulture;
        private static CultureInfo defaultUiCulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// A plain Dictionary; every access takes a lock on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, CultureInfo> CachedInfos = new Dictionary<string, CultureInfo>();

        /// <summary>
        /// Gets the default UI culture.
        /// </summary>
        /// <value>The default UI culture.</value>
        public static CultureInfo DefaultUICulture
        {
            get
            {
                return defaultUiCulture;
            }
        }

        /// <summary>
        /// Gets the default culture.
        /// </summary>
        /// <value>The default culture.</value>
        public static CultureInfo DefaultCulture
        {
            get
            {
                return defaultCulture;
            }
        }

        /// <summary>
        /// Sets the culture.
        /// </summary>
        /// <param name="thread">The thread on which to set the culture info.</param>
        /// <param name="language">The language of the culture.</param>
        /// <param name="uiLanguage">The language of the user interface.</param>
        public static void SetCulture(Thread thread, string language, string uiLanguage)
        {
            var culture = GetCultureInfo(language);
            // Neutral cultures cannot be used for formatting, so they are widened to a specific
            // culture; the UI culture may remain neutral.
            if (culture.IsNeutralCulture)
            {
                culture = CreateSpecificCulture(culture.Name);
            }

            var uiCulture = GetCultureInfo(uiLanguage);
            AssignCulture(thread, culture, uiCulture);
        }

        /// <summary>
        /// Sets the default culture.
        /// </summary>
        public static void SetDefaultCulture(string language, string uiLanguage)
        {
            SetCulture(Thread.CurrentThread, language, uiLanguage);
            // The defaults are read back from the thread after assignment, so they hold the
            // widened specific culture.
            defaultCulture = Thread.CurrentThread.CurrentCulture;
            defaultUiCulture = Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// Assigns the default culture on the current thread.
        /// </summary>
        public static void AssignDefaultCulture()
        {
            AssignDefaultCulture(Thread.CurrentThread);
        }

        public static void AssignDefaultCulture(Thread thread)
        {
            AssignCulture(thread, defaultCulture, defaultUiCulture);
            // Repeats the assignment AssignCulture has just done; the result is unchanged.
            thread.CurrentUICulture = defaultUiCulture;
            thread.CurrentCulture = defaultCulture;
        }

        /// <summary>
        /// Assigns the culture combo.
        /// </summary>
        public static void AssignCulture(Thread thread, CultureInfo culture, CultureInfo uiCulture)
        {
            thread.CurrentCulture = culture;
            thread.CurrentUICulture = uiCulture;
        }

        /// <summary>
        /// Determines whether the specified culture name is specific
        /// </summary>
        /// <param name="cultureName">The name of the culture.</param>
        public static bool IsSpecific(string cultureName)
        {
            var info = GetCultureInfo(cultureName);
            return IsSpecific(info);
        }

        /// <summary>
        /// Determines whether the specified culture is specific meaning that it has a
        /// parent and is not neutral.
        /// </summary>
        public static bool IsSpecific(CultureInfo culture)
        {
            // The invariant culture is neither neutral nor specific here, so it returns false.
            return (! IsInvariant(culture) && ! culture.IsNeutralCulture);
        }

        /// <summary>
        /// Some of our languages don't have an English culture, this ensures them having one
        /// do to the fact that there is no CultureInfo for "fr", "en", etc.
        /// </summary>
        public static CultureInfo CreateSpecificCulture(string cultureName)
        {
            // Only these neutral names get a chosen region; any other name, including an already
            // specific one, passes straight to GetCultureInfo.
            switch (@cultureName)
            {
                case "ar":
                    return GetCultureInfo("ar-EG");
                case "de":
                    return GetCultureInfo("de-DE");
                case "en":
                    return GetCultureInfo("en-GB");
                case "es":
                    return GetCultureInfo("es-ES");
                case "fr":
                    return GetCultureInfo("fr-FR");
                case "he":
                    return GetCultureInfo("he-IL");
                case "ja":
                    return GetCultureInfo("ja-JP");
                case "nl":
                    return GetCultureInfo("nl-NL");
                case "pt":
                    return GetCultureInfo("pt-PT");
                case "zh-Hans":
                case "zh-Hant":
                    // Both Chinese script cultures map to the same specific culture.
                    return GetCultureInfo("zh-CN");
                default:
                    return GetCultureInfo(cultureName);
            }
        }

        /// <summary>
        /// Gets the culture info.
        /// </summary>
        /// <param name="language">The myCulture to extend.</param>
        /// <returns>A culture info.</returns>
        public static CultureInfo GetCultureInfo(string language)
        {
            CultureInfo info;
            // A cache miss calls Add after construction, so each language name is resolved at most
            // once per process, under the lock.
            lock (CachedInfos)
            {
            if (!CachedInfos.TryGetValue(language, out info))
            {
                try
                {
                    info = new CultureInfo(language);
                }
                catch (Exception)
                {
                    // Unknown names map to the invariant culture and are cached that way, so this
                    // method does not throw on a bad name. A null name still throws from
                    // TryGetValue before this point.
                    info = CultureInfo.InvariantCulture;
                }
                CachedInfos.Add(language, info);
            }
            }

            return info;
        }

        /// <summary>
        /// Determines whether the specified culture is the invariant culture.
        /// </summary>
        public static bool IsInvariant(string language)
        {
            // Case-insensitive comparison against the empty invariant name, so only an empty
            // string counts, and null does not.
            return (string.Compare(language, CultureInfo.InvariantCulture.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Determines whether the specified culture is the invariant culture.
        /// </summary>
        public static bool IsInvariant(CultureInfo culture)
        {
            return (culture.Name == CultureInfo.InvariantCulture.Name);
        }

        /// <summary>
        /// Determines whether the specified culture is in fact an English culture.
        /// </summary>
        public static bool IsEnglish(CultureInfo culture)
        {
            if (IsInvariant(culture))
            {
                return true;
            }
            // Walks up to the neutral ancestor, as in "en-GB" to "en". The invariant case is
            // handled earlier because its parent is itself and it is not neutral.
            while (!culture.IsNeutralCulture)
            {
                culture = culture.Parent;
            }
            return culture.Name == "en";
        }

        /// <summary>
        /// Determines whether the specified culture is right to left.
        /// </summary>
        public static bool IsRightToLeft(CultureInfo culture)
        {
            // A null culture counts as right to left.
            return culture == null || IsRightToLeft(culture.Name);
        }

        /// <summary>
        /// Determines whether the specified culture is right to left.
        /// </summary>
        public static bool IsRightToLeft(string language)
        {
            // Only the two-letter prefix is checked, and case-sensitively, so "AR" does not match.
            // A null language throws.
            return language.StartsWith("ar") || language.StartsWith("he");
        }

        /// <summary>
        /// Maps the specified language.
        /// </summary>
        /// <param name="language">The language to map.</param>
        /// <returns>The mapped language.</returns>
        public static string Map(string language)
        {
            //Map zh-chs to zh-Hans
            if (string.Compare(language, "zh-chs", StringComparison.OrdinalIgnoreCase) == 0) return "zh-Hans";
            return language;
        }

        /// <summary>
        /// Determines whether the specified culture is supported.
        /// </summary>
        /// <param name="language">The name of the culture.</param>
        /// <returns>A value indicating if the culture is supported.</returns>
        public static bool IsSupported(string language)
        {
            try
            {
                // GetCultureInfo replaces unknown names with the invariant culture instead of
                // throwing, so an invariant result counts only when the invariant name was asked for.
                var info = GetCultureInfo(language);
                return !IsInvariant(info) || IsInvariant(language);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the best match.
        /// </summary>
        public static string FindBestMatch(IEnumerable<string> availableLanguages, string desiredLanguage)
        {
            var result = TryFindBestMatch(availableLanguages, desiredLanguage);
            if (result == null) throw new InvalidOperationException(string.Format("Unable to find a suitable match for '{0}' nor any form of English to fall back on.",
                desiredLanguage));

            return result;
        }


        /// <summary>
        /// Tries to find the best match, returns null if none was found.
        /// </summary>
        public static string TryFindBestMatch(IEnumerable<string> availableLanguages, string desiredLanguage)
        {
            // Materialized once because the sequence is scanned up to four times.
            availableLanguages = availableLanguages.ToArray();

            var item = availableLanguages.FirstOrDefault(item_ => item_ == desiredLanguage);
            if (item == null)
            {
                // Takes the first two characters as the language prefix; a shorter desired name, such
                // as the empty invariant name, is taken whole. Available names shorter than two
                // characters never match.
                var invariantLanguage = desiredLanguage.Length >= 2 ? desiredLanguage.Substring(0, 2) : desiredLanguage;
                // The first available name with the same prefix wins, as in "de-AT" matching
                // "de-DE" if that comes first.
                item = availableLanguages.FirstOrDefault(item_ => item_.Length >= 2 && item_.Substring(0, 2) == invariantLanguage);
                if (item == null)
                {
                    // English fallback prefers "en-US" and then "en"; other English variants are
                    // only reached through the prefix step.
                    item = availableLanguages.FirstOrDefault(item_ => item_ == "en-US");
                    if (item == null)
                    {
                        item = availableLanguages.FirstOrDefault(item_ => item_ == "en");
                    }
                }
            }
            return item;
        }
    }
}
