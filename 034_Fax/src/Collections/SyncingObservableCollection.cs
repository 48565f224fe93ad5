/*
 * Mirrors every change to an observable collection onto a plain List of another item type,
 * converting items with a supplied function. Each override lets the base collection change first,
 * then applies the same index-based change to the list, so both stay the same length and order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fax.Collections
{
    public class SyncingObservableCollection<TItem, TOtherItem> : ObservableCollection<TItem>
    {
        private readonly List<TOtherItem> collection;
        private readonly Func<TItem, TOtherItem> convertToOther;

        /// <summary>
        /// The list field is assigned only after filling, because base.Add runs InsertItem; with
        /// the field still null, those calls don't write back into the list being enumerated.
        /// convertFromOther is used only here and isn't kept.
        /// </summary>
        public SyncingObservableCollection(List<TOtherItem> collection, 
            Func<TItem, TOtherItem> convertToOther, Func<TOtherItem, TItem> convertFromOther)
        {
            this.convertToOther = convertToOther;

            foreach (var item in collection)
                base.Add(convertFromOther(item));

            this.collection = collection;
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);

            // Runs even while collection is still null during construction, where its result is
            // discarded.
            var otherItem = convertToOther(item);

            if (collection != null)
                collection.Insert(index, otherItem);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            if (collection != null)
                collection.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            if (collection != null)
                collection.Clear();
        }

        protected override void SetItem(int index, TItem item)
        {
            base.SetItem(index, item);

            if (collection != null)
                collection[index] = convertToOther(item);
        }

        /// <summary>
        /// Moves the already converted item rather than converting it again.
        /// </summary>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);

            if (collection != null)
            {
                var otherItem = collection[oldIndex];
                collection.RemoveAt(oldIndex);
                collection.Insert(newIndex, otherItem);
            }
        }
    }
}
