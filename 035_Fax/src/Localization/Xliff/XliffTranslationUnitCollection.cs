using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Localization.Xliff
{
    /// <summary>
    /// Represents a collection of translation units.
    /// </summary>
    public class XliffTranslationUnitCollection : ICollection<XliffTranslationUnitElement>, IComparer<string>
    {
        /// <summary>
        /// The units in this collection.
        /// </summary>
        private readonly SortedList<string, XliffTranslationUnitElement> units;

        /// <summary>
        /// The collection passes itself as comparer, so ids are ordered and matched by
        /// invariant-culture, case-insensitive comparison. "Abc" and "abc" are the same key.
        /// </summary>
        public XliffTranslationUnitCollection()
        {
            units = new SortedList<string, XliffTranslationUnitElement>(this);
        }

        /// <summary>
        /// Gets the <see cref="XliffTranslationUnitElement"/> at the specified internal id.
        /// </summary>
        /// <param name="id">The id of the unit.</param>
        /// <value>The XliffTranslationUnitElement.</value>
        public XliffTranslationUnitElement this[string id]
        {
            // Throws KeyNotFoundException for an unknown id. Use Find to get null instead.
            get { return units[id]; }
        }

        /// <summary>
        /// Finds the XliffTranslationUnitElement whose id matches the specified. 
        /// </summary>
        /// <param name="id">The id of the element to search for.</param>
        /// <returns>The element on success, null otherwise.</returns>
        public XliffTranslationUnitElement Find(string id)
        {
            XliffTranslationUnitElement result;
            // A null id throws ArgumentNullException from SortedList rather than returning null.
            units.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Finds the <see cref="XliffTranslationUnitElement"/> whose source text matches the specified.
        /// </summary>
        /// <remarks>Use this method with care as the entire collection must be iterated.</remarks>
        /// <param name="sourceText">The source text of the element to search for.</param>
        /// <returns>The element on success, null otherwise.</returns>
        public XliffTranslationUnitElement FindString(string sourceText)
        {
            IList<XliffTranslationUnitElement> unitValues = units.Values;
            // This is a linear scan over units in id order. The first unit whose source text
            // matches exactly, with case counted, is returned.
            return unitValues.FirstOrDefault(x => x.Source.Text == sourceText);
        }

        /// <summary>
        /// Adds the specified <see cref="XliffTranslationUnitElement"/> to this collection.
        /// </summary>
        /// <param name="unit">The unit to add.</param>
        public void Add(XliffTranslationUnitElement unit)
        {
            // A duplicate id, ignoring case, throws ArgumentException. A null id throws
            // ArgumentNullException.
            units.Add(unit.Id, unit);
        }

        /// <summary>
        /// Removes all entries from this collection.
        /// </summary>
        public void Clear()
        {
            units.Clear();
        }

        /// <summary>
        /// Determines whether this collection contains an entry for the specified identifier.
        /// </summary>
        /// <param name="id">The identifier of the unit.</param>
        /// <returns>Value indicating whether the element was found.</returns>
        public bool Contains(string id)
        {
            return units.ContainsKey(id);
        }

        /// <summary>
        /// Determines whether this collection contains the specified unit.
        /// </summary>
        /// <param name="item">The item to find.</param>
        /// <returns>Value indicating whether the element was found.</returns>
        public bool Contains(XliffTranslationUnitElement item)
        {
            // Searches values one by one using the element's own equality, unlike the keyed
            // Contains(string).
            return units.ContainsValue(item);
        }

        /// <summary>
        /// Copies this array to the specified array, starting at the specified index.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(XliffTranslationUnitElement[] array, int arrayIndex)
        {
            // The copy follows id order. It throws if the array cannot hold Count elements from
            // arrayIndex on.
            units.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes an entry at the specified identifier.
        /// </summary>
        /// <param name="id">The identifier of the unit to remove.</param>
        /// <returns>Value indicating whether the element was found and removed.</returns>
        public bool Remove(string id)
        {
            return units.Remove(id);
        }

        /// <summary>
        /// Removes an entry matching the specified unit.
        /// </summary>
        /// <param name="item">The unit to remove.</param>
        /// <returns>Value indicating whether the element was found and removed.</returns>
        public bool Remove(XliffTranslationUnitElement item)
        {
            // Removes whatever unit holds an equal id, even if it is a different instance from
            // item.
            return units.Remove(item.Id);
        }

        /// <summary>
        /// Gets the number of entries in this collection.
        /// </summary>
        public int Count
        {
            get { return units.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether this collection is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<XliffTranslationUnitElement> GetEnumerator()
        {
            // Yields units in sorted id order. Changing the collection during enumeration
            // invalidates the enumerator.
            return units.Values.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Compares two strings.
        /// </summary>
        /// <param name="x">Left hand first.</param>
        /// <param name="y">Right hand operand.</param>
        /// <returns>Zero if the values are equal, less than zero if the left operand is less than the right operand, and greater than zero if the left operand is greater than the right operand.</returns>
        int IComparer<string>.Compare(string x, string y)
        {
            // The comparison is linguistic, not ordinal, so sort order is that of the invariant
            // culture.
            return String.Compare(x, y, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
