/*
 * Keeps items in a bounded regular buffer and, when items leave that buffer's tail, moves the ones
 * a predicate selects into a second bounded retention buffer. Reads treat the two buffers as one
 * sequence, with retention items first and regular items after, and indexing, enumeration and
 * IndexOf all use that order. Adds and removes go through the regular buffer only. The retention
 * buffer grows only through RemoveTail, which AddHead calls when the regular buffer is full and
 * AutomaticallyDropTail is on.
 */
using System.Collections;
using System.Collections.Generic;
namespace Fax.Collections
{
    public class RidicularBuffer<TItem> : IEnumerable<TItem>
    {
        private readonly System.Predicate<TItem> isRetentionItem;
        private readonly CircularBuffer<TItem> regular;
        private readonly CircularBuffer<TItem> retention;

        /// <summary>
        /// Passes a null predicate, so the base OnIsRetentionItem has no delegate to call; a
        /// subclass using this constructor supplies the test by overriding OnIsRetentionItem.
        /// </summary>
        protected RidicularBuffer(int regularCapacity, int retentativeCapacity) :
            this(regularCapacity, retentativeCapacity, null)
        {
        }

        public RidicularBuffer(int regularCapacity, int retentativeCapacity, System.Predicate<TItem> isRetentionItem)
        {
            this.isRetentionItem = isRetentionItem;
            regular = new CircularBuffer<TItem>(regularCapacity, true);
            retention = new CircularBuffer<TItem>(retentativeCapacity, true);
        }

        public int Count
        {
            get { return regular.Count + retention.Count; }
        }

        public int RegularCount
        {
            get { return regular.Count; }
        }

        public int RetentionCount
        {
            get { return retention.Count; }
        }

        public int RegularCapacity
        {
            get { return regular.Capacity; }
            set { regular.Capacity = value; }
        }

        public int RetentionCapacity
        {
            get { return retention.Capacity; }
            set { retention.Capacity = value; }
        }

        /// <summary>
        /// Reads the regular buffer's flag but writes both buffers, so they share one setting
        /// whenever it is set through here.
        /// </summary>
        public bool AutomaticallyDropTail
        {
            get { return regular.AutomaticallyDropTail; }
            set { regular.AutomaticallyDropTail = retention.AutomaticallyDropTail = value; }
        }


        /// <summary>
        /// When the buffer is full and auto-drop is on, the tail is removed first, which may carry
        /// it into retention; otherwise the call goes straight to the regular buffer's AddHead.
        /// </summary>
        public void AddHead(TItem item)
        {
            if (regular.Count == RegularCapacity)
                if (AutomaticallyDropTail)
                    RemoveTail();
            regular.AddHead(item);
        }

        private bool IsRetentionItem(TItem item)
        {
            return OnIsRetentionItem(item);
        }

        protected virtual bool OnIsRetentionItem(TItem item)
        {
            return isRetentionItem(item);
        }

        public void AddTail(TItem item)
        {
            regular.AddTail(item);
        }

        public TItem RemoveHead()
        {
            return regular.RemoveHead();
        }

        /// <summary>
        /// Every item leaving the regular tail is tested, and matching ones are added at the
        /// retention buffer's head; the item is returned either way.
        /// </summary>
        public TItem RemoveTail()
        {
            var item = regular.RemoveTail();
            if (IsRetentionItem(item)) retention.AddHead(item);
            return item;
        }

        public TItem this[int offset]
        {
            get { return GetAt(offset); }
        }

        /// <summary>
        /// Offsets below retention.Count read retention, and the rest are shifted down by that
        /// count: with 2 retained and 3 regular items, offset 3 reads regular offset 1.
        /// </summary>
        public TItem GetAt(int offset)
        {
            return offset < retention.Count
                ? retention.GetAt(offset)
                : regular.GetAt(offset - retention.Count);
        }

        public void Clear()
        {
            retention.Clear();
            regular.Clear();
        }


        public IEnumerator<TItem> GetEnumerator()
        {
            foreach (var item in retention) yield return item;
            foreach (var item in regular) yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Counts positions in the same retention-then-regular order, compares with
        /// current.Equals(item), and returns -1 if nothing matches.
        /// </summary>
        public int IndexOf(TItem item)
        {
            var i = 0;
            foreach (var current in this)
                if (current.Equals(item))
                    return i;
                else
                    i++;
            return -1;
        }
    }
}
