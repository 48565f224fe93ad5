/*
 * Mirrors each insert, removal, replacement, move and clear made on this observable collection
 * onto a backing List, converting items with convertToOther so both keep the same order and
 * length. Each override updates the base collection first, then the list at the same index.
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

      public SyncingObservableCollection(List<TOtherItem> collection, Func<TItem, TOtherItem> convertToOther, Func<TOtherItem, TItem> convertFromOther)
      {
         this.convertToOther = convertToOther;

         foreach (var item in collection)
         {
            Add(convertFromOther(item));
         }

         // The list is assigned only after the copy loop, so the InsertItem calls made by Add see
         // a null list and do not push the existing items back into it.
         this.collection = collection;
      }

      protected override void InsertItem(int index, TItem item)
      {
         base.InsertItem(index, item);
         var otherItem = convertToOther(item);

         if (collection != null)
         {
            collection.Insert(index, otherItem);
         }
      }

      protected override void RemoveItem(int index)
      {
         base.RemoveItem(index);

         if (collection != null)
         {
            collection.RemoveAt(index);
         }
      }

      protected override void ClearItems()
      {
         base.ClearItems();

         if (collection != null)
         {
            collection.Clear();
         }
      }

      protected override void SetItem(int index, TItem item)
      {
         base.SetItem(index, item);

         if (collection != null)
         {
            collection[index] = convertToOther(item);
         }
      }

      protected override void MoveItem(int oldIndex, int newIndex)
      {
         base.MoveItem(oldIndex, newIndex);

         if (collection != null)
         {
            // The already converted item is moved rather than converted again.
            var otherItem = collection[oldIndex];
            collection.RemoveAt(oldIndex);
            collection.Insert(newIndex, otherItem);
         }
      }
   }
}
