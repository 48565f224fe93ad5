/*
 * Presents a list of Count virtual slots but stores only non-default values, each as an Island
 * holding its index, in a linked list kept in ascending index order with at most one island per
 * index. Reading a slot without an island gives default(T), and writing default(T) removes the
 * island instead of storing it. Index lookups walk the islands from the first through
 * FindNearestNode, which also rejects indexes outside 0 to Count - 1. Lowering Count drops islands
 * past the new end; Add, Insert, Remove and RemoveAt throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Collections
{
   public class SparseList<T> : IList<T>
   {
      private class Island : ISparseListItem<T>
      {
         public T Item { get; set; }
         public int Index { get; private set; }
         public Island(int index, T value)
         {
            Index = index;
            Item = value;
         }
      }

      int count;
      readonly LinkedList<Island> islands = new LinkedList<Island>();

      public SparseList(bool aggressivelyDispose)
      {
         // Disposal is switched on only when T itself is assignable to IDisposable, which is what
         // makes the cast in Dispose valid.
         AggressivelyDispose = aggressivelyDispose && typeof(IDisposable).IsAssignableFrom(typeof(T));
      }

      public bool AggressivelyDispose { get; private set; }

      public int RealCount
      {
         get { return islands.Count; }
      }

      public IEnumerable<ISparseListItem<T>> RealItems
      {
         get { return islands; }
      }

      public IEnumerator<T> GetEnumerator()
      {
         var node = islands.First;
         for (int index = 0; index < Count; index++)
         {
            // Islands are sorted and unique and index rises by one, so a single step past an
            // island already yielded keeps node on the first island at or after index. Example:
            // islands at 1 and 3 with Count 4 yield default, item 1, default, item 3.
            if (node != null && index > node.Value.Index)
            {
               node = node.Next;
            }
            if (node == null || index < node.Value.Index)
            {
               // not found,
               yield return default(T);
            }
            else
            {
               yield return node.Value.Item;
            }
         }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      public void Add(T item)
      {
         throw new NotSupportedException("Add doesn't seem particularly useful with a sparse list.");
      }

      public void Clear()
      {
         if (AggressivelyDispose)
         {
            foreach (var island in islands)
            {
               Dispose(island.Item);
            }
         }

         islands.Clear();
         // The islands are already gone, so the Count setter has nothing left to drop or dispose.
         Count = 0;
      }

      public bool Contains(T item)
      {
         // Only stored items are searched, and none of them is default(T), so asking for
         // default(T) returns false.
         return islands.Any(island => IsSame(island.Item, item));
      }

      public void CopyTo(T[] array, int arrayIndex)
      {
         foreach (var item in this)
         {
            array[arrayIndex++] = item;
         }
      }

      public bool Remove(T item)
      {
         throw new NotSupportedException("Remove doesn't seem particularly useful with a sparse list.");
      }

      public int Count
      {
         get { return count; }
         set
         {
            count = value;
            // Shrinking removes islands from the end down to the new Count, disposing each when
            // AggressivelyDispose is on. Example: islands at 2 and 5 with Count set to 3 lose the
            // island at 5. Growing adds no islands.
            while (islands.Last != null && islands.Last.Value.Index >= count)
            {
               Dispose(islands.Last.Value.Item);
               islands.RemoveLast();
            }
         }
      }

      public bool IsReadOnly
      {
         get { return false; }
      }

      public int IndexOf(T item)
      {
         // Default values are not stored, so their index is the first slot that has no island.
         if (IsDefault(item))
         {
            return IndexOfFirstVirtualItem();
         }
         var node = islands.First;
         while (node != null && !IsSame(node.Value.Item, item))
         {
            node = node.Next;
         }
         if (node == null)
         {
            return -1;
         }
         return node.Value.Index;
      }

      public int IndexOfFirst(Predicate<T> predicate)
      {
         var node = islands.First;
         while (node != null && !predicate(node.Value.Item))
         {
            node = node.Next;
         }
         if (node == null)
         {
            return -1;
         }
         return node.Value.Index;
      }

      private int IndexOfFirstVirtualItem()
      {
         var node = islands.First;
         if (node == null)
         {
            // With no islands every slot is virtual, so index 0 qualifies unless the list is
            // empty.
            return Count > 0 ? 0 : -1;
         }
         int result = 0;
         // Counts the islands sitting at 0, 1, 2 and so on without a gap; the first missing index
         // is the answer. Example: islands at 0, 1 and 3 give 2.
         while (node != null && node.Value.Index == result)
         {
            result++;
            node = node.Next;
         }
         // Returns -1 when the islands cover every index from 0 to Count - 1 without a gap.
         if (node == null && result >= Count)
         {
            return -1;
         }
         return result;
      }

      public void Insert(int index, T item)
      {
         throw new NotSupportedException("Insert doesn't seem particularly useful with a sparse list.");
      }

      public void RemoveAt(int index)
      {
         throw new NotSupportedException("RemoveAt doesn't seem particularly useful with a sparse list.");
      }

      public T this[int index]
      {
         get
         {
            var node = FindNearestNode(index);
            return GetItem(node, index);
         }
         set
         {
            var node = FindNearestNode(index);
            SetItem(node, index, value);
         }
      }

      public T GetOrMakeReal(int index, Func<T> getRealFunc)
      {
         var node = FindNearestNode(index);
         var old = GetItem(node, index);
         // If getRealFunc returns default(T), SetItem stores nothing, so the next call runs the
         // factory again.
         if (!IsDefault(old))
         {
            return old;
         }
         var @new = getRealFunc();
         SetItem(node, index, @new);
         return @new;
      }

      public T Swap(int index, T value)
      {
         var node = FindNearestNode(index);
         var old = GetItem(node, index);
         if (IsDefault(value) && node != null && index == node.Value.Index)
         {
            // the old item goes back to the caller, so it is removed without disposal
            islands.Remove(node);
            return old;
         }
         // Overwriting in SetItem does not dispose the replaced item, so old is handed back
         // intact; a default value where no island exists stores nothing.
         SetItem(node, index, value);
         return old;
      }

      static T GetItem(LinkedListNode<Island> node, int index)
      {
         if (node == null)
         {
            // special case: last item in list is null
            return default(T);
         }

         // found by item in-list
         if (index == node.Value.Index)
         {
            return node.Value.Item;
         }

         // not found, 
         return default(T);
      }

      void SetItem(LinkedListNode<Island> node, int index, T value)
      {
         // FindNearestNode returns null only when every island lies before index, so appending
         // keeps the ascending order.
         if (node == null)
         {
            if (!IsDefault(value))
            {
               // only add a new record when value is not
               // its default value
               islands.AddLast(new Island(index, value));
            }
            return;
         }

         if (index == node.Value.Index)
         {
            if (!IsDefault(value))
            {
               // found by item (overwrite)
               node.Value.Item = value;
            }
            else
            {
               // set default value (remove node)
               Dispose(node.Value.Item);
               islands.Remove(node);
            }
            return;
         }

         // Here node is the first island past index, so the new island goes directly before it.
         if (!IsDefault(value))
         {
            // add the new element
            var island = new Island(index, value);
            if (node.Previous == null)
            {
               islands.AddFirst(island);
            }
            else
            {
               islands.AddAfter(node.Previous, island);
            }
         }
      }

      LinkedListNode<Island> FindNearestNode(int index)
      {
         ValidateIndex(index);
         var node = islands.First;
         while (node != null && index > node.Value.Index)
         {
            node = node.Next;
         }
         return node;
      }

      void Dispose(T value)
      {
         if (AggressivelyDispose)
         {
            ((IDisposable)value).Dispose();
         }
      }

      void ValidateIndex(int index)
      {
         if (index < 0)
         {
            throw new ArgumentOutOfRangeException("index", "Index cannot be negative.");
         }
         if (index >= Count)
         {
            throw new ArgumentOutOfRangeException("index", "Index must be less than count.");
         }
      }

      private static bool IsDefault(T a)
      {
         return Equals(a, default(T));
      }

      private static bool IsSame(T a, T b)
      {
         return EqualityComparer<T>.Default.Equals(a, b);
      }
   }
}
