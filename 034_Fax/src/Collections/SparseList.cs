/*
 * Presents a list of Count positions while storing only the non-default items, each as an island
 * holding its index and value, in a linked list sorted by index. Indexed reads and writes first
 * find the first island at or after the requested index, then use it if its index matches or treat
 * the position as an empty default. Writing a default removes the island, writing any other value
 * adds or updates one, and lowering Count drops islands past the new end. When aggressive disposal
 * is on, items dropped by Clear, by lowering Count or by writing a default through the indexer are
 * disposed. Add, Insert, Remove and RemoveAt throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Collections
{
    public class SparseList<T> : IList<T>
    {
        private int count;
        private readonly LinkedList<Island> islands = new LinkedList<Island>();

        /// <summary>
        /// Disposal is switched on only when it is requested and T itself implements IDisposable,
        /// so Dispose casts only when T is assignable to IDisposable.
        /// </summary>
        public SparseList(bool aggressivelyDispose)
        {
            AggressivelyDispose = aggressivelyDispose && typeof(IDisposable).IsAssignableFrom(typeof(T));
        }

        public bool AggressivelyDispose { get; private set; }

        public int RealCount
        {
            get { return islands.Count; }
        }

        /// <summary>
        /// Yields the stored islands only, in index order, each an Island with its Index and Item.
        /// </summary>
        public IEnumerable<ISparseListItem<T>> RealItems
        {
            get { return islands; }
        }

        /// <summary>
        /// Walks the islands in step with the position. Example: Count 4 with islands at 1 and 3
        /// gives default, item, default, item. At position 2 the cursor moves to the island at 3
        /// and, since 2 is below it, yields default.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            var node = islands.First;
            for (var i = 0; i < Count; i++)
            {
                if (node != null && i > node.Value.Index)
                    node = node.Next;
                if (node == null || i < node.Value.Index)
                    yield return default(T);
                else
                    yield return node.Value.Item;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            throw new NotSupportedException("Add doesn't seem particularly useful with a sparse list.");
        }

        /// <summary>
        /// Disposes stored items before dropping them when disposal is on, then sets Count to 0
        /// through the property.
        /// </summary>
        public void Clear()
        {
            if (AggressivelyDispose)
                foreach (var island in islands)
                    Dispose(island.Item);
            islands.Clear();
            Count = 0;
        }

        /// <summary>
        /// Only islands are searched, and islands never hold a default value, so Contains(default)
        /// is false even where gaps exist.
        /// </summary>
        public bool Contains(T item)
        {
            return islands.Any(island => IsSame(island.Item, item));
        }

        /// <summary>
        /// Copies Count values, with gaps as defaults, so the array needs Count free slots starting
        /// at arrayIndex.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException("Remove doesn't seem particularly useful with a sparse list.");
        }

        /// <summary>
        /// Setting Count adds no islands. Lowering it removes, from the end, every island whose
        /// index is now out of range, disposing each when disposal is on. The indexer rejects
        /// positions at or beyond Count, so Count must be raised before writing there.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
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
            // A default item is found at the first gap and never among the islands. The method
            // returns -1 when the islands fill every index from 0 to Count - 1.
            if (IsDefault(item)) return IndexOfFirstVirtualItem();
            var node = islands.First;
            while (node != null && !IsSame(node.Value.Item, item))
                node = node.Next;
            return node == null ? -1 : node.Value.Index;
        }

        /// <summary>
        /// Tests islands only, in index order, so gaps are never passed to the predicate.
        /// </summary>
        public int IndexOfFirst(Predicate<T> predicate)
        {
            var node = islands.First;
            while (node != null && !predicate(node.Value.Item))
                node = node.Next;
            return node == null ? -1 : node.Value.Index;
        }

        /// <summary>
        /// Counts up while islands sit at consecutive indexes from 0; the first break, or the end
        /// of the islands, is the first gap. Islands at 0, 1 and 3 with Count 5 give 2; islands at
        /// 0 and 1 with Count 5 give 2; islands filling 0 to 2 with Count 3 give -1.
        /// </summary>
        private int IndexOfFirstVirtualItem()
        {
            var node = islands.First;
            // With no islands, index 0 is virtual unless Count is 0.
            if (node == null) return Count > 0 ? 0 : -1;
            var i = 0;
            while (node != null && node.Value.Index == i)
            {
                i++;
                node = node.Next;
            }
            return node == null && i >= Count ? -1 : i;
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

        /// <summary>
        /// Returns the stored item if there is one; otherwise calls the factory once, stores its
        /// result and returns it. A default result stores nothing, so the next call runs the
        /// factory again.
        /// </summary>
        public T GetOrMakeReal(int index, Func<T> getRealFunc)
        {
            var node = FindNearestNode(index);

            var currentItem = GetItem(node, index);
            if (!IsDefault(currentItem)) return currentItem;
            var itemBecoming = getRealFunc();
            SetItem(node, index, itemBecoming);

            return itemBecoming;
        }

        /// <summary>
        /// Returns the previous value at index. Writing a non-default value, or a default where no
        /// island exists, goes through SetItem just as the indexer does.
        /// </summary>
        public T Swap(int index, T value)
        {
            var node = FindNearestNode(index);
            var currentItem = GetItem(node, index);
            if (IsDefault(value) && node != null && index == node.Value.Index)
            {
                // the old item goes back to the caller, so it is removed without disposal
                islands.Remove(node);
                return currentItem;
            }
            SetItem(node, index, value);
            return currentItem;
        }

        /// <summary>
        /// node is the first island at or after index; only an exact index match holds a value.
        /// </summary>
        private static T GetItem(LinkedListNode<Island> node, int index)
        {
            if (node == null) return default(T);
            return index == node.Value.Index ? node.Value.Item : default(T);
        }

        /// <summary>
        /// Keeps the islands sorted. With no later island the new one is appended, a matching
        /// island is updated or removed, and otherwise the new island goes just before node. A
        /// default value at a gap changes nothing.
        /// </summary>
        private void SetItem(LinkedListNode<Island> node, int index, T value)
        {
            if (node == null)
            {
                if (!IsDefault(value))
                    islands.AddLast(new Island(index, value));
                return;
            }

            if (index == node.Value.Index)
            {
                if (!IsDefault(value))
                    node.Value.Item = value;
                else
                {
                    Dispose(node.Value.Item);
                    islands.Remove(node);
                }
                return;
            }

            if (!IsDefault(value))
            {
                var island = new Island(index, value);
                if (node.Previous == null)
                    islands.AddFirst(island);
                else
                    islands.AddAfter(node.Previous, island);
            }
        }

        /// <summary>
        /// Scans linearly from the front and returns null when every island lies before index.
        /// </summary>
        private LinkedListNode<Island> FindNearestNode(int index)
        {
            ValidateIndex(index);
            var node = islands.First;
            while (node != null && index > node.Value.Index)
                node = node.Next;
            return node;
        }

        private void Dispose(T value)
        {
            if (AggressivelyDispose) ((IDisposable)value).Dispose();
        }

        private void ValidateIndex(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index", "Index cannot be negative.");
            if (index >= Count)
                throw new ArgumentOutOfRangeException("index", "Index must be less than count.");
        }

        private static bool IsDefault(T a)
        {
            return Equals(a, default(T));
        }

        private static bool IsSame(T a, T b)
        {
            return EqualityComparer<T>.Default.Equals(a, b);
        }

        /// <summary>
        /// Index is fixed after creation and only Item changes, so updates never disturb the list's
        /// ordering.
        /// </summary>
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
    }
}
