using System;
using System.Collections.Generic;

namespace Fax.Collections
{
    /// <summary>
    /// <para>List that raises the events when items are added and removed from it.
    /// For an item to receive notifications when it is added or removed from a notifying list,
    /// it must implement the <see cref="INotifyee{T}"/> interface.</para>
    /// </summary>
    public class NotifyingList<T> : List<T>, INotifier<T>, System.Collections.IList
    {
        /// <see cref="INotifyee{T}.Adding"/>
        public event NotifierEventHandler<T> Adding;
        /// <see cref="INotifyee{T}.Added"/>
        public event NotifierEventHandler<T> Added;

        /// <see cref="INotifyee{T}.Removing"/>
        public event NotifierCancelableEventHandler<T> Removing;
        /// <see cref="INotifyee{T}.Removed"/>
        public event NotifierEventHandler<T> Removed;

        /// <summary>
        /// Creates a new notifying list.
        /// </summary>
        public NotifyingList()
            : base() { }

        /// <summary>
        /// Creates a new notifying list with values from the collection.
        /// </summary>
        public NotifyingList(IEnumerable<T> collection)
            : base(collection) { }

        /// <summary>
        /// Overridable hook that does the actual storage change, run between the notifications.
        /// </summary>
        protected virtual void OnInsert(int index, T item)
        {
            base.Insert(index, item);
        }

        protected virtual void OnRemove(T item)
        {
            if(this.removeAtIndex < 0)
                base.Remove(item);
            else
                base.RemoveAt(this.removeAtIndex);
        }

        /// <summary>
        /// Index of the element that RemoveAt takes out, or -1 while Remove goes by value.
        /// </summary>
        private int removeAtIndex = -1;

        /// <summary>
        /// These members hide rather than override List&lt;T&gt;. Calls made through a
        /// List&lt;T&gt; or IList&lt;T&gt; reference skip the notifications. Only the non-generic
        /// IList Add, Insert and Remove are redirected.
        /// </summary>
        new public void Add(T item)
        {
            // Routed through Insert so adding raises the same event sequence.
            this.Insert(this.Count, item);
        }

        new public void AddRange(IEnumerable<T> collection)
        {
            foreach(var item in collection)
                this.Add(item);
        }

        /// <summary>
        /// <para>Remove all items in the list.</para>
        /// <para>Every removed item will receive notifications.</para>
        /// </summary>
        new public void Clear()
        {
            // Removes one item at a time, so each item gets Removing and Removed; an item whose
            // removal a handler cancels stays in the list.
            foreach(var item in new List<T>(this))
                this.Remove(item);
        }

        new public void Insert(int index, T item)
        {
            var ea = new NotifierEventArgs<T>(item);
            // Order: list Adding, item FireAdding, insert, item FireAdded, list Added. One args
            // object is shared, and adding cannot be canceled.
            this.OnAdding(ea);
            var itemAsNotifyee = item as INotifyee<T>;
            if(itemAsNotifyee != null)
                itemAsNotifyee.FireAdding(ea);
            this.OnInsert(index, item);
            if(itemAsNotifyee != null)
                itemAsNotifyee.FireAdded(ea);
            this.OnAdded(ea);
        }

        new public void InsertRange(int index, IEnumerable<T> collection)
        {
            foreach(var item in collection)
                this.Insert(index++, item);
        }

        new public int RemoveAll(Predicate<T> match)
        {
            // Matches are collected first, because removing while enumerating this would throw.
            var list = new List<T>();
            foreach(var item in this) {
                if(match(item))
                    list.Add(item);
            }

            foreach(var item in list)
                this.Remove(item);

            // The number matched, counting items whose removal a handler canceled.
            return list.Count;
        }

        new public bool Remove(T item)
        {
            bool removed = false;
            // Removes the first equal element. Nothing is raised for an absent item.
            if(this.Contains(item)) {
                var ea = new NotifierCancelableEventArgs<T>(item);
                this.OnRemoving(ea);
                // Two cancel points share one args object: the list's Removing handlers first,
                // then the item's own FireRemoving.
                if(!ea.Cancel) {
                    var itemAsNotifyee = item as INotifyee<T>;
                    if(itemAsNotifyee != null)
                        itemAsNotifyee.FireRemoving(ea);
                    if(!ea.Cancel) {
                        this.OnRemove(item);
                        if(itemAsNotifyee != null)
                            itemAsNotifyee.FireRemoved(ea);
                        this.OnRemoved(ea);
                        removed = true;
                    }
                }
            }

            return removed;
        }

        new public void RemoveAt(int index)
        {
            // Remove raises the notifications, and OnRemove then takes out the element at index
            // rather than an earlier equal one.
            this.removeAtIndex = index;
            try {
                this.Remove(this[index]);
            } finally {
                this.removeAtIndex = -1;
            }
        }

        new public void RemoveRange(int index, int count)
        {
            if(index < 0)
                throw new ArgumentOutOfRangeException("index");
            if(count < 0)
                throw new ArgumentOutOfRangeException("count");
            // All checks run before anything is removed.
            if(index + count > this.Count)
                throw new ArgumentException("Combined index and count are out of range.");

            // Later items shift down, so the same index is removed repeatedly. Example: [a,b,c,d]
            // with index 1, count 2 removes b then c.
            while(count-- > 0)
                this.RemoveAt(index);
        }

        int System.Collections.IList.Add(object item)
        {
            // A value not of type T throws InvalidCastException.
            this.Add((T)item);
            // Count - 1 is the index of the item just appended.
            return this.Count - 1;
        }

        void System.Collections.IList.Insert(int index, object item)
        {
            this.Insert(index, (T)item);
        }

        void System.Collections.IList.Remove(object item)
        {
            this.Remove((T)item);
        }

        protected virtual void OnAdding(NotifierEventArgs<T> e)
        {
            if(Adding != null)
                Adding(this, e);
        }

        protected virtual void OnAdded(NotifierEventArgs<T> e)
        {
            if(Added != null)
                Added(this, e);
        }

        protected virtual void OnRemoving(NotifierCancelableEventArgs<T> e)
        {
            if(Removing != null)
                Removing(this, e);
        }

        protected virtual void OnRemoved(NotifierEventArgs<T> e)
        {
            if(Removed != null)
                Removed(this, e);
        }
    }
}
