/*
 * Holds translation units keyed by their Id in a sorted list that uses the collection itself as
 * the key comparer. Ids are therefore ordered and matched case-insensitively under the invariant
 * culture, and enumeration follows that order. Lookups by id use binary search, while FindString
 * and Contains of a unit scan every value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Localization.Xliff
{
    public class XliffTranslationUnitCollection : ICollection<XliffTranslationUnitElement>, IComparer<string>
    {
        private readonly SortedList<string, XliffTranslationUnitElement> units;

        public XliffTranslationUnitCollection()
        {
            units = new SortedList<string, XliffTranslationUnitElement>(this);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id, whereas Find returns null.
        /// </summary>
        public XliffTranslationUnitElement this[string id]
        {
            get { return units[id]; }
        }

        public XliffTranslationUnitElement Find(string id)
        {
            XliffTranslationUnitElement result;
            units.TryGetValue(id, out result);
            return result;
        }

        public XliffTranslationUnitElement FindString(string sourceText)
        {
            IList<XliffTranslationUnitElement> x = units.Values;
            // Compares source text with ==, which is exact and case-sensitive, unlike id matching;
            // returns the first match in id order, or null.
            return x.FirstOrDefault(translationUnit => translationUnit.Source.Text == sourceText);
        }

        #region ICollection<XliffTranslationUnitElement> Members

        public void Add(XliffTranslationUnitElement unit)
        {
            // A second unit whose Id differs only in case, such as "A1" after "a1", counts as a
            // duplicate and makes the sorted list throw ArgumentException.
            units.Add(unit.Id, unit);
        }

        public void Clear()
        {
            units.Clear();
        }

        public bool Contains(string id)
        {
            return units.ContainsKey(id);
        }

        public bool Contains(XliffTranslationUnitElement item)
        {
            return units.ContainsValue(item);
        }

        public void CopyTo(XliffTranslationUnitElement[] array, int arrayIndex)
        {
            units.Values.CopyTo(array, arrayIndex);
        }

        public bool Remove(string id)
        {
            return units.Remove(id);
        }

        public bool Remove(XliffTranslationUnitElement item)
        {
            // Removes by the item's Id, so it removes whichever stored unit has that id, even a
            // different instance.
            return units.Remove(item.Id);
        }

        public int Count
        {
            get { return units.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<XliffTranslationUnitElement> Members

        public IEnumerator<XliffTranslationUnitElement> GetEnumerator()
        {
            return units.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IComparer<string> Members

        int IComparer<string>.Compare(string x, string y)
        {
            return string.Compare(x, y, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion
    }
}
