/*
 * Builds and parses translation unit ids of the form pool|key, and offers extension methods that
 * create units and add, find or remove them in an XliffDocument's body. The pool and key overloads
 * build the id and forward to the id-based ones, so units created from a pool and key share one id
 * format.
 */
using System;

namespace Fax.Localization.Xliff
{
	public static class XliffHelper
	{
		public const char SeparatorCharacter = '|';

		public static string CreateTranslationUnitId(string pool, string key)
		{
			return pool + SeparatorCharacter + key;
		}

		/// <summary>
		/// Splits at the first separator, so a key may contain '|' but a pool may not:
		/// 'Forms|Title|Short' gives pool Forms and key Title|Short, and 'Forms|' gives an empty
		/// key. A missing separator throws.
		/// </summary>
		public static void SplitTranslationUnitId(string id, out string pool, out string key)
		{
			int sepIndex = id.IndexOf(SeparatorCharacter);
			if (sepIndex == -1)
			{
				throw new InvalidOperationException(string.Format("TranslationUnit ID '{0}' does not contain the expected separator character '{1}'", id, SeparatorCharacter));
			}
			pool = id.Substring(0, sepIndex);
			key = sepIndex + 1 < id.Length ? id.Substring(sepIndex + 1) : "";
		}

		public static XliffTranslationUnitElement AddTranslationUnit(
			this XliffDocument document, string pool, string key, string source, string target, string toolSpecific)
		{
			return document.AddTranslationUnit(CreateTranslationUnitId(pool, key), source, target, toolSpecific);
		}

		public static XliffTranslationUnitElement AddTranslationUnit(
			this XliffDocument document, string id, string source, string target, string toolSpecific)
		{
			var unit = CreateTranslationUnit(id, source, target, toolSpecific);

			return document.AddTranslationUnit(unit);
		}

		public static XliffTranslationUnitElement AddTranslationUnit(this XliffDocument document, XliffTranslationUnitElement unit)
		{
			document.File.Body.TranslationUnits.Add(unit);
			
			return unit;
		}

		public static XliffTranslationUnitElement CreateTranslationUnit(
			string pool, string key, string source, string target, string toolSpecific)
		{
			return CreateTranslationUnit(CreateTranslationUnitId(pool, key), source, target, toolSpecific);
		}

		/// <summary>
		/// Source is always created and holds source as given; target and ToolSpecific are set only
		/// when non-null, so a null target leaves the unit without a &lt;target&gt; element when
		/// written.
		/// </summary>
		public static XliffTranslationUnitElement CreateTranslationUnit(string id, string source, string target, string toolSpecific)
		{
            var unit = new XliffTranslationUnitElement(id)
            {
                Source = new XliffSourceElement { Text = source }
            };

            if (toolSpecific != null)
			{
				unit.ToolSpecific = toolSpecific;
			}

			if (target != null)
			{
				unit.Target = new XliffTargetElement { Text = target };
			}

			return unit;
		}

		public static XliffTranslationUnitElement FindTranslationUnit(this XliffDocument document, string id)
		{
			return document.File.Body.TranslationUnits.Find(id);
		}

		public static XliffTranslationUnitElement FindTranslationUnit(this XliffDocument document, string pool, string key)
		{
			return document.File.Body.TranslationUnits.Find(CreateTranslationUnitId(pool, key));
		}

		/// <summary>
		/// Matches on source text instead of id, delegating to the collection's FindString.
		/// </summary>
		public static XliffTranslationUnitElement FindTranslationUnitBySource(this XliffDocument document, string sourceTranslation)
		{
			return document.File.Body.TranslationUnits.FindString(sourceTranslation);
		}

		public static bool RemoveTranslationUnit(this XliffDocument document, string id)
		{
			return document.File.Body.TranslationUnits.Remove(id);
		}
	}
}
