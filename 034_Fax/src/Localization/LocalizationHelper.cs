using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Fax.Localization
{
	/// <summary>
	/// Provides access to the standard culture and UI culture assigned to the thread.
	/// </summary>
	/// <remarks>
	/// Cultures are cached for faster retrieval.
	/// </remarks>
	public static class LocalizationHelper
	{


		/// <summary>
		/// Captured from the thread that first touches this class, and replaced only by
		/// SetDefaultCulture.
		/// </summary>
		public static CultureInfo DefaultUICulture { get { return defaultUiCulture; } }

		public static CultureInfo DefaultCulture { get { return defaultCulture; } }

		/// <summary>
		/// Static initializers run in textual order, so both defaults are read before any call can
		/// change the thread.
		/// </summary>
		private static CultureInfo defaultCulture = Thread.CurrentThread.CurrentCulture;

		private static CultureInfo defaultUiCulture = Thread.CurrentThread.CurrentUICulture;

		/// <summary>
		/// Sets the culture that is applied to the specified thread.
		/// </summary>
		/// <param name="thread">The thread to receive the culture.</param>
		/// <param name="language">The language to apply.</param>
		/// <param name="uiLanguage">The language to use for the UI.</param>
		public static void SetCulture(Thread thread, string language, string uiLanguage)
		{
			var culture = GetCultureInfo(language);

			// A neutral culture cannot serve as a formatting culture, so it is swapped for a
			// specific one; the UI culture may stay neutral.
			if (culture.IsNeutralCulture)
				culture = CreateSpecificCulture(culture.Name);

			var uiCulture = GetCultureInfo(uiLanguage);

			AssignCulture(thread, culture, uiCulture);
		}

		/// <summary>
		/// Sets the current culture — and saves it for use in resetting it.
		/// </summary>
		/// <param name="language">The language to apply.</param>
		/// <param name="uiLanguage">The language to use for the UI.</param>
		public static void SetDefaultCulture(string language, string uiLanguage)
		{
			SetCulture(Thread.CurrentThread, language, uiLanguage);

			// Read back from the thread rather than the arguments so the saved defaults hold the
			// specific culture chosen by SetCulture.
			defaultCulture = Thread.CurrentThread.CurrentCulture;
			defaultUiCulture = Thread.CurrentThread.CurrentUICulture;
		}

		public static void AssignDefaultCulture()
		{
			AssignDefaultCulture(Thread.CurrentThread);
		}

		public static void AssignDefaultCulture(Thread thread)
		{
			// The two assignments after this call set the same values again; AssignCulture alone
			// already applies both cultures.
			AssignCulture(thread, DefaultCulture, DefaultUICulture);

			thread.CurrentUICulture = DefaultUICulture;
			thread.CurrentCulture = DefaultCulture;

		}

		public static void AssignCulture(Thread thread, CultureInfo culture, CultureInfo uiCulture)
		{
			thread.CurrentCulture = culture;
			thread.CurrentUICulture = uiCulture;
		}

		public static bool IsSpecific(string cultureName)
		{
			var culture = GetCultureInfo(cultureName);

			return IsSpecific(culture);

		}

		/// <summary>
		/// Gets whether the specified culture is specific.
		/// </summary>
		/// <param name="culture">The culture to check.</param>
		/// <returns>True if the culture is a specific one (e.g., French in France's region)</returns>
		public static bool IsSpecific(CultureInfo culture)
		{
			// The invariant culture also reports itself as neutral, but it is excluded first so it
			// is never treated as specific.
			return !IsInvariant(culture) && !culture.IsNeutralCulture;
		}

		/// <summary>
		/// Given a neutral culture name, returns a specific culture for it.
		/// </summary>
		/// <param name="cultureName"></param>
		/// <returns></returns>
		public static CultureInfo CreateSpecificCulture(string cultureName)
		{
			// Each neutral name maps to one chosen region, for example "en" to "en-GB" and "pt" to
			// "pt-PT"; both Chinese scripts map to "zh-CN". Other names pass through unchanged, so
			// the result may still be neutral.
			switch (cultureName)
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
					return GetCultureInfo("zh-CN");
				default:
					return GetCultureInfo(cultureName);
			}
		}

		/// <summary>
		/// Gets the specified culture info.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <returns></returns>
		public static CultureInfo GetCultureInfo(string language)
		{
			CultureInfo ci;

			// NOTE: Added caching for better performance.
			lock (CachedInfos)
			{
			if (!CachedInfos.TryGetValue(language, out ci))
			{
				// A name the platform rejects is cached as the invariant culture, so later lookups
				// of that name return invariant without throwing.
				try
				{
					ci = new CultureInfo(language);
				}
				catch (System.Exception)
				{
					// Fall back to the invariant culture when the culture cannot be created.
					ci = CultureInfo.InvariantCulture;
				}

				// The cache is a plain Dictionary, guarded by a lock on itself.
				CachedInfos.Add(language, ci);
			}
			}

			return ci;
		}

		private static readonly Dictionary<string, CultureInfo> CachedInfos = new Dictionary<string, CultureInfo>();

		/// <summary>
		/// Gets whether the specified language is the invariant or default language.
		/// </summary>
		/// <param name="language">The language to check.</param>
		/// <returns>True if the language is the same as the invariant language, false otherwise.</returns>
		public static bool IsInvariant(string language)
		{
			// The invariant culture's name is the empty string, so this is true for "" and false
			// for null.
			return string.Compare(language, CultureInfo.InvariantCulture.Name, System.StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Gets whether the specified language is the invariant or default language.
		/// </summary>
		/// <param name="culture">The language to check.</param>
		/// <returns>True if the language is the same as the invariant language, false otherwise.</returns>
		public static bool IsInvariant(CultureInfo culture)
		{
			return culture.Name == CultureInfo.InvariantCulture.Name;
		}

		/// <summary>
		/// Gets whether the specified culture is primarily English.
		/// </summary>
		/// <param name="culture">The culture to check.</param>
		/// <returns>True if the culture is English or is derived from English, false otherwise.</returns>
		public static bool IsEnglish(CultureInfo culture)
		{
			// The invariant culture is treated as English.
			if (IsInvariant(culture))
			{
				// Invariant is checked first because its Parent is itself and it counts as
				// neutral.
				return true;
			}

			// Walk the culture up to its neutral culture.
			while (!culture.IsNeutralCulture)
			{
				// A specific culture reaches its neutral form through Parent, for example "en-GB"
				// to "en".
				culture = culture.Parent;
			}

			return culture.Name == "en";
		}

		/// <summary>
		/// Gets whether the specified culture is displayed using a right-to-left layout.
		/// </summary>
		/// <param name="culture">The language to check.</param>
		/// <returns>True if the layout is right-to-left, false if it is left-to-right.</returns>
		public static bool IsRightToLeft(CultureInfo culture)
		{
			// A null culture is reported as right-to-left.
			if (culture == null)
			{
				return true;
			}

			return IsRightToLeft(culture.Name);
		}

		/// <summary>
		/// Gets whether the specified culture is displayed using a right-to-left layout.
		/// </summary>
		/// <param name="language">The language to check.</param>
		/// <returns>True if the layout is right-to-left, false if it is left-to-right.</returns>
		public static bool IsRightToLeft(string language)
		{
			// This is a plain prefix test, so any name starting with "ar" or "he" counts, and null
			// throws.
			return (language.StartsWith("ar") || language.StartsWith("he"));
		}

		/// <summary>
		/// Maps the requested language to one that is supported.
		/// </summary>
		/// <param name="language">The language to check.</param>
		/// <returns>If supported, the language specified. Otherwise modifications is made.</returns>
		public static string Map(string language)
		{
			// Only the legacy "zh-chs" tag is rewritten, ignoring case; every other value is
			// returned as given.
			return string.Compare(language, "zh-chs", System.StringComparison.OrdinalIgnoreCase) == 0 ? "zh-Hans" : language;
		}


		/// <summary>
		/// Determines if the specified language is supported.
		/// </summary>
		/// <param name="language">The language code.</param>
		/// <returns>Whether the language code is valid.</returns>
		public static bool IsSupported(string language)
		{
			try
			{
				// GetCultureInfo swallows creation failures and returns the invariant culture, which
				// counts only when the invariant name was asked for.
				var ci = GetCultureInfo(language);
				return !IsInvariant(ci) || IsInvariant(language);
			}
			catch (System.Exception)
			{
				return false;
			}
		}


		/// <summary>
		/// Finds the best language match from a list of languages.
		/// </summary>
		/// <param name="availableLanguages">A list of languages. Accepts BCP-47 tags.</param>
		/// <param name="desiredLanguage">The desired language or culture. Accepts BCP-47 tags.</param>
		/// <returns>The language most closely matching the desired language.</returns>
		public static string FindBestMatch(IEnumerable<string> availableLanguages, string desiredLanguage)
		{
			// Unlike TryFindBestMatch, a failed lookup throws here instead of returning null.
			var result = TryFindBestMatch(availableLanguages, desiredLanguage);
			if (result == null)
			{
				throw new System.InvalidOperationException(string.Format("Unable to find a suitable match for '{0}' nor any form of English to fall back on.", desiredLanguage));
			}
			return result;
		}

		/// <summary>
		/// Finds the best language match from a list of languages.
		/// </summary>
		/// <param name="availableLanguages">A list of languages. Accepts BCP-47 tags.</param>
		/// <param name="desiredLanguage">The desired language or culture. Accepts BCP-47 tags.</param>
		/// <returns>
		/// The language most closely matching the desired language, 
		/// or null if no best match is able to be determine
		/// </returns>
		public static string TryFindBestMatch(IEnumerable<string> availableLanguages, string desiredLanguage)
		{
			// The sequence is materialized once because it is scanned up to four times below.
			availableLanguages = availableLanguages.ToArray();

			// The exact match is case-sensitive.
			var match = availableLanguages.FirstOrDefault(item => item == desiredLanguage);

			if (match == null)
			{
				// Let's try just a two character match.
				var invariantLanguage = desiredLanguage.Length >= 2 ? desiredLanguage.Substring(0, 2) : desiredLanguage;

				match = availableLanguages.FirstOrDefault(item => item != null && item.Length >= 2 && item.Substring(0, 2) == invariantLanguage);

				// As a fail safe, let's check to see if something is available just in English.
				if (match == null)
				{
					// "en-US" is preferred over bare "en"; any other English variant is not
					// considered here.
					match = availableLanguages.FirstOrDefault(item => item == "en-US");
					if (match == null)
					{
						// As a last resort, let's just try some default English.
						match = availableLanguages.FirstOrDefault(item => item == "en");
					}
				}
			}

			return match;
		}



	}
}
