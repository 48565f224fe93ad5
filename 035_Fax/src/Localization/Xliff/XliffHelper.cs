using System;

namespace Fax.Localization.Xliff {


  /// <summary>
  /// Helper methods to use XLIFF classes.
  /// </summary>
  public static class XliffHelper {


    /// <summary>
    /// Character used to separate the pool and key values when constructing a
    /// TranslationUnit element ID.
    /// </summary>
    public const char SeparatorCharacter = '|';


    /// <summary>
    /// Constructs a TranslationUnit element ID from a pool and key.
    /// </summary>
    /// <param name="pool">The pool value.</param>
    /// <param name="key">The key value.</param>
    /// <returns>The generated ID.</returns>
    public static string CreateTranslationUnitId(string pool, string key) {
      // The separator is hard-coded here rather than taken from SeparatorCharacter, so changing
      // that constant alone would not change the IDs this method builds. For example, pool "Main"
      // and key "Title" give "Main|Title".
      return pool + '|' + key;
    }
    /// <summary>
    /// Splits a translation unit ID string into the individual components.
    /// </summary>
    /// <param name="id">The ID string to split.</param>
    /// <param name="pool">The pool component value.</param>
    /// <param name="key">The key component value.</param>
    public static void SplitTranslationUnitId(string id, out string pool, out string key) {
      // The split happens at the first separator, so a pipe inside the key survives but a pipe
      // inside the pool would not. For example, "A|B|C" gives pool "A" and key "B|C".
      int separator = id.IndexOf('|');
      if (separator == -1) {
        throw new InvalidOperationException(string.Format("TranslationUnit ID '{0}' does not contain the expected separator character '{1}'", id, '|'));
      }
      pool = id.Substring(0, separator);
      // An ID that ends with the separator, such as "A|", gives pool "A" and an empty key.
      if (separator + 1 >= id.Length) {  // If we have nothing after the separator character, that is an empty string
        key = "";
      } else {
        key = id.Substring(separator + 1);
      }
    }


    /// <summary>
    /// Constructs a new trans-unit element and adds it to the <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to add the unit to.</param>
    /// <param name="pool">The pool component of the ID for this trans-unit element.</param>
    /// <param name="key">The key component of the ID for this trans-unit element.</param>
    /// <param name="source">The source text of this trans-unit element.</param>
    /// <param name="target">The initial translation of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <param name="toolSpecific">The content for the tool specific section of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <returns>The new translation unit.</returns>
    public static XliffTranslationUnitElement AddTranslationUnit(this XliffDocument document, string pool, string key, string source, string target, string toolSpecific) {
      return AddTranslationUnit(document, CreateTranslationUnitId(pool, key), source, target, toolSpecific);
    }
    /// <summary>
    /// Constructs a new trans-unit element and adds it to the <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to add the unit to.</param>
    /// <param name="id">The complete value for the ID attribute of this trans-unit element.</param>
    /// <param name="source">The source text of this trans-unit element.</param>
    /// <param name="target">The initial translation of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <param name="toolSpecific">The content for the tool specific section of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <returns>The new translation unit.</returns>
    public static XliffTranslationUnitElement AddTranslationUnit(this XliffDocument document, string id, string source, string target, string toolSpecific) {
      XliffTranslationUnitElement unit = CreateTranslationUnit(id, source, target, toolSpecific);
      return AddTranslationUnit(document, unit);
    }
    /// <summary>
    /// Adds a new trans-unit element to the <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to add the unit to.</param>
    /// <param name="unit">The trans-unit object to add to the document.</param>
    /// <returns>The new translation unit.</returns>
    public static XliffTranslationUnitElement AddTranslationUnit(this XliffDocument document, XliffTranslationUnitElement unit) {
      // Units are only appended; nothing checks whether the ID already exists, so a duplicate ID
      // can be added.
      document.File.Body.TranslationUnits.Add(unit);
      return unit;
    }


    /// <summary>
    /// Creates a new trans-unit element, but does not do anything more with it.
    /// </summary>
    /// <param name="pool">The pool component of the ID for this trans-unit element.</param>
    /// <param name="key">The key component of the ID for this trans-unit element.</param>
    /// <param name="source">The source text of this trans-unit element.</param>
    /// <param name="target">The initial translation of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <param name="toolSpecific">The content for the tool specific section of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <returns>A new unit object.</returns>
    public static XliffTranslationUnitElement CreateTranslationUnit(string pool, string key, string source, string target, string toolSpecific) {
      return CreateTranslationUnit(CreateTranslationUnitId(pool, key), source, target, toolSpecific);
    }
    /// <summary>
    /// Creates a new trans-unit element, but does not do anything more with it.
    /// </summary>
    /// <param name="id">The complete value for the ID attribute of this trans-unit element.</param>
    /// <param name="source">The source text of this trans-unit element.</param>
    /// <param name="target">The initial translation of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <param name="toolSpecific">The content for the tool specific section of this trans-unit element. Should be <c>null</c> if not available.</param>
    /// <returns>A new unit object.</returns>
    public static XliffTranslationUnitElement CreateTranslationUnit(string id, string source, string target, string toolSpecific) {
      XliffTranslationUnitElement unit = new XliffTranslationUnitElement(id) {
        Source = new XliffSourceElement() {
          Text = source
        },
      };
      // A null toolSpecific leaves the property unset, and a null or empty value means no ts
      // attribute is written.
      if (toolSpecific != null) {
        unit.ToolSpecific = toolSpecific;
      }
      // The target element is created only for a non-null target, so a missing translation differs
      // from an empty one.
      if (target != null) {
        unit.Target = new XliffTargetElement() {
          Text = target
        };
      }
      return unit;
    }


    /// <summary>
    /// Locates a trans-unit entry in a <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to search for the unit.</param>
    /// <param name="id">The ID of the unit to find.</param>
    /// <returns>A unit with the specified value for ID, or <c>null</c> if one was not found.</returns>
    public static XliffTranslationUnitElement FindTranslationUnit(this XliffDocument document, string id) {
      return document.File.Body.TranslationUnits.Find(id);
    }
    /// <summary>
    /// Locates a trans-unit entry in a <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to search for the unit.</param>
    /// <param name="pool">The pool value of the ID of the unit to find.</param>
    /// <param name="key">The key value of the ID of the unit to find.</param>
    /// <returns>A unit with the specified value for the combination of pool and key (as the ID attribute), or <c>null</c> if one was not found.</returns>
    public static XliffTranslationUnitElement FindTranslationUnit(this XliffDocument document, string pool, string key) {
      return document.File.Body.TranslationUnits.Find(CreateTranslationUnitId(pool, key));
    }
    /// <summary>
    /// Searches for a <c>trans-unit</c> element with the specified source text.
    /// </summary>
    /// <param name="document">The document containing the entries to search.</param>
    /// <param name="sourceTranslation">The source text of the translation to search for.</param>
    /// <returns>The trans-unit element that has matches the source text, or null if one was not found.</returns>
    public static XliffTranslationUnitElement FindTranslationUnitBySource(this XliffDocument document, string sourceTranslation) {
      return document.File.Body.TranslationUnits.FindString(sourceTranslation);
    }

    
    /// <summary>
    /// Removes a trans-unit entry from a <see cref="XliffDocument" />.
    /// </summary>
    /// <param name="document">The document to remove the unit from.</param>
    /// <param name="id">The ID of the unit to remove.</param>
    /// <returns><c>true</c> if the specified unit was removed; otherwise, <c>false</c>.</returns>
    public static bool RemoveTranslationUnit(this XliffDocument document, string id) {
      return document.File.Body.TranslationUnits.Remove(id);
    }


  }
}
