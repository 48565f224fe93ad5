/*
 * A list in which adds go through Insert and removals through Remove. These raise Adding and
 * Added, or the cancelable Removing and Removed, on the list and on the item when it implements
 * INotifyee<T>. Bulk members loop over single-item calls, so each element gets its own
 * notifications, and the OnInsert and OnRemove hooks do the storage. These members hide List<T>'s,
 * so calls through a List<T> or IList<T> reference raise nothing. The non-generic IList is
 * re-mapped to the notifying members.
 */
using System.Collections.Generic;

namespace Fax.Collections
{
    public class NotifyingList<T> : List<T>, INotifier<T>, System.Collections.IList
    {
        public NotifyingList()
        {
        }

        public NotifyingList( IEnumerable<T> collection ) : base( collection )
        {
        }

        /// <summary>
        /// This is where the item is actually stored, between the item's FireAdding and FireAdded.
        /// </summary>
        protected virtual void OnInsert( int index, T item )
        {
            base.Insert( index, item );
        }

        protected virtual void OnRemove( T item )
        {
            // base.Remove removes the first equal element, which need not be the same instance;
            // RemoveAt names the element to take out instead.
            if (removeAtIndex < 0)
            {
                base.Remove( item );
            }
            else
            {
                base.RemoveAt( removeAtIndex );
            }
        }

        // Index of the element that RemoveAt takes out, or -1 while Remove goes by value.
        private int removeAtIndex = -1;

        #region IList<T>

        public void Add( T item )
        {
            // Inserting at Count appends, so adds share Insert's notifications.
            Insert( Count, item );
        }

        public void AddRange( System.Collections.Generic.IEnumerable<T> collection )
        {
            foreach (var c in collection)
            {
                Add( c );
            }
        }

        /// <summary>
        /// Walks a copy because Remove changes the list; with duplicates, each entry in the copy
        /// removes one equal element.
        /// </summary>
        public void Clear()
        {
            // An item whose removal a Removing handler cancels stays in the list.
            foreach (var item in new List<T>( this ))
            {
                Remove( item );
            }
        }

        /// <summary>
        /// The order is list Adding, item FireAdding, store, item FireAdded, list Added, all
        /// sharing one args object. Adding cannot be cancelled, but a handler that throws before
        /// OnInsert leaves the list unchanged.
        /// </summary>
        public void Insert( int index, T item )
        {
            var argsAdding = new NotifierEventArgs<T>( item );
            OnAdding( argsAdding );
            var notifyee = item as INotifyee<T>;
            if (notifyee != null)
            {
                notifyee.FireAdding( argsAdding );
            }
            OnInsert( index, item );
            if (notifyee != null)
            {
                notifyee.FireAdded( argsAdding );
            }
            OnAdded( argsAdding );
        }

        public void InsertRange( int index, IEnumerable<T> collection )
        {
            foreach (var c in collection)
            {
                // index++ keeps the collection's order: inserting x, y at 1 puts x at 1 and y at
                // 2.
                Insert( index++, c );
            }
        }

        /// <summary>
        /// Matches are collected first because changing a List&lt;T&gt; while enumerating it
        /// throws. The returned count is of matches, including any whose removal a handler cancels.
        /// </summary>
        public int RemoveAll( System.Predicate<T> match )
        {
            var all = new List<T>();
            foreach (var item in this)
            {
                if (match( item ))
                {
                    all.Add( item );
                }
            }
            foreach (var item in all)
            {
                Remove( item );
            }

            return all.Count;
        }

        /// <summary>
        /// Returns false and raises nothing if the item is absent. The list's Removing handlers run
        /// first, then the item's FireRemoving on the same args, and either can set Cancel. The
        /// result is true only when the item was taken out.
        /// </summary>
        public bool Remove( T item )
        {
            var result = false;
            if (Contains( item ))
            {
                var argsRemoving = new NotifierCancelableEventArgs<T>( item );
                OnRemoving( argsRemoving );
                if (argsRemoving.Cancel == false)
                {
                    var itemNotifyee = item as INotifyee<T>;
                    if (itemNotifyee != null)
                    {
                        itemNotifyee.FireRemoving( argsRemoving );
                    }
                    if (argsRemoving.Cancel == false)
                    {
                        OnRemove( item );
                        if (itemNotifyee != null)
                        {
                            itemNotifyee.FireRemoved( argsRemoving );
                        }
                        OnRemoved( argsRemoving );
                        result = true;
                    }
                }
            }
            return result;
        }

        public void RemoveAt( int index )
        {
            // Remove raises the notifications, and OnRemove then takes out the element at this
            // index rather than an earlier equal one.
            removeAtIndex = index;
            try
            {
                // The indexer throws for an index out of range, and the finally block clears
                // removeAtIndex either way.
                Remove( this[index] );
            }
            finally
            {
                removeAtIndex = -1;
            }
        }

        public void RemoveRange( int index, int count )
        {
            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException( "index" );
            }
            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException( "count" );
            }
            if (index + count > Count)
            {
                throw new System.ArgumentException( "Combined index and count are out of range." );
            }
            // Removes from the highest index down so lower indices stay valid: index 2, count 3
            // removes 4, then 3, then 2.
            while (count-- > 0)
            {
                RemoveAt( index + count );
            }
        }

        int System.Collections.IList.Add( object item )
        {
            Add( (T)item );
            // Add appended at the end, so Count - 1 is its index.
            return Count - 1;
        }

        void System.Collections.IList.Insert( int index, object item )
        {
            Insert( index, (T)item );
        }

        void System.Collections.IList.Remove( object item )
        {
            Remove( (T)item );
        }

        #endregion // IList<T>

        #region INotifier<T>

        public event NotifierEventHandler<T> Adding;
        public event NotifierEventHandler<T> Added;
        public event NotifierCancelableEventHandler<T> Removing;
        public event NotifierEventHandler<T> Removed;

        /// <summary>
        /// Each event is raised only when it has subscribers; these are virtual so subclasses can
        /// act around the raising.
        /// </summary>
        protected virtual void OnAdding( NotifierEventArgs<T> e )
        {
            if (Adding != null)
            {
                Adding( this, e );
            }
        }

        protected virtual void OnAdded( NotifierEventArgs<T> e )
        {
            if (Added != null)
            {
                Added( this, e );
            }
        }

        protected virtual void OnRemoving( NotifierCancelableEventArgs<T> e )
        {
            if (Removing != null)
            {
                Removing( this, e );
            }
        }

        protected virtual void OnRemoved( NotifierEventArgs<T> e )
        {
            if (Removed != null)
            {
                Removed( this, e );
            }
        }

        #endregion // INotifier<T>
    }
}
