using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace WelleTec.Tools.Collections
{
    /// <summary>
    /// Im a notifier. Woo hoo!
    /// </summary>
    public class NotifyingList<T> : List<T>, INotifier<T>, IList
    {
        #region Events

        /// <summary>
        ///     Supports the firing of <see cref="Adding"/>.
        /// </summary>
        private NotifierEventHandler<T> adding;

        /// <summary>
        ///     Supports the firing of <see cref="Added"/>.
        /// </summary>
        private NotifierEventHandler<T> added;

        /// <summary>
        ///     Supports the firing of <see cref="Removing"/>.
        /// </summary>
        private NotifierCancelableEventHandler<T> removing;

        /// <summary>
        ///     Supports the firing of <see cref="Removed"/>.
        /// </summary>
        private NotifierEventHandler<T> removed;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes an empty instance of the NotifyingList&lt;T&gt; class.
        /// </summary>
        public NotifyingList()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the NotifyingList&lt;T&gt; class that 
        ///     contains items copied from the specified collection and has sufficientprotected 
        ///     capacity to accommodate the number of elements copied.
        /// </summary>
        public NotifyingList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        #endregion

        #region Operations: Insert, Remove

        /// <summary>
        ///     Provides a point of customization for inserting an item.
        /// </summary>
        /// <param name="index">Suggested location in the list to insert the item.</param>
        /// <param name="item">Item being inserted.</param>
        protected virtual void OnInsert(int index, T item)
        {
            base.Insert(index, item);
        }

        /// <summary>
        ///     Provides a point of remove customization by defining how 
        ///     items are found and removed; the default implementation 
        ///     looks for the exact item to remove, or takes out the element
        ///     at the index that RemoveAt gives.
        /// </summary>
        /// <param name="item">Item that was found that should be removed.</param>
        protected virtual void OnRemove(T item)
        {
            if (removeAtIndex < 0)
                base.Remove(item);
            else
                base.RemoveAt(removeAtIndex);
        }

        /// <summary>
        ///     Index of the element that RemoveAt takes out, or -1 while Remove goes by value.
        /// </summary>
        private int removeAtIndex = -1;

        #endregion

        #region List &lt;T> Operations

        /// <summary>
        /// Hides List&lt;T&gt;.Add so every append goes through Insert and raises the
        /// notifications; a caller holding the list as List&lt;T&gt; reaches the base method and
        /// skips all events.
        /// </summary>
        public void Add(T item)
        {
            // Send to internal Insert method.
            Insert(this.Count, item);
        }
        
        /// <summary>
        /// Items are added one at a time, so each raises its own Adding and Added pair; an
        /// exception partway leaves the earlier items in the list.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
                Add(item);
        }

        /// <summary>
        /// Removes one at a time so each removal is notified; an item whose Removing handler
        /// cancels stays in the list.
        /// </summary>
        public void Clear()
        {
            foreach (T item in new List<T>(this))
                Remove(item);
        }

        /// <summary>
        /// Adding is raised on the list before the item hears of it, and Added on the item before
        /// the list, so list listeners bracket the item's own handlers.
        /// </summary>
        public void Insert(int index, T item)
        {
            NotifierEventArgs<T> e = new NotifierEventArgs<T>(item);

            // Fire onAdding and notify item, cancel if appropriate...
            OnAdding(e);
            // Items that implement INotifyee<T> get the same event args object as list listeners.
            INotifyee<T> notifyee = item as INotifyee<T>;
            if (notifyee != null)
                notifyee.FireAdding(e);

            // The argument carries no Cancel flag, so an add can only be stopped by throwing from
            // a handler or from OnInsert.
            OnInsert(index, item);
            
            // Fire onAdded and notify item...
            if (notifyee != null)
                notifyee.FireAdded(e);
            OnAdded(e);
        }

        /// <summary>
        /// The index is advanced after each insert so the items keep their source order; for index
        /// 2 and items a, b they land at 2 and 3.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            foreach (T item in collection)
                Insert(index++, item);
        }

        /// <summary>
        /// Matches are collected first because removing while iterating this list would invalidate
        /// the enumerator.
        /// </summary>
        public int RemoveAll(Predicate<T> match)
        {
            List<T> removing = new List<T>();

            foreach (T item in this)
                if (match(item))
                    removing.Add(item);

            foreach (T item in removing)
                Remove(item);

            // Counts matches, not removals; an item whose Removing handler cancels is still
            // counted.
            return removing.Count;
        }

        /// <summary>
        /// Removes only the first occurrence of an equal item, the same as List&lt;T&gt;.Remove.
        /// </summary>
        public bool Remove(T item)
        {
            // Most list impls just return false, we just skip the 
            // entire remove and notification process and return false.
            bool success = false;

            if (this.Contains(item))
            {
                NotifierCancelableEventArgs<T> e = new NotifierCancelableEventArgs<T>(item);

                // Fire onRemoving and notify the item if remove doesn't
                // get cancelled...
                OnRemoving(e);
                // List listeners can cancel before the item is told, and the item can still cancel
                // after them, since both see the same args.
                if (!e.Cancel)
                {
                    INotifyee<T> notifyee = item as INotifyee<T>;
                    if (notifyee != null)
                        notifyee.FireRemoving(e);

                    if (!e.Cancel)
                    {
                        // The element is taken out only after both Removing stages pass without
                        // cancel.
                        OnRemove(item);

                        // Fire onRemoved and notify the item...
                        if (notifyee != null)
                            notifyee.FireRemoved(e);
                        OnRemoved(e);
                        success = true;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Raises the notifications through Remove, and OnRemove then takes out the item at index
        /// rather than an earlier equal one.
        /// </summary>
        public void RemoveAt(int index)
        {
            removeAtIndex = index;
            try
            {
                Remove(this[index]);
            }
            finally
            {
                removeAtIndex = -1;
            }
        }

        public void RemoveRange(int index, int count)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index");

            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            // Checks the range up front so a bad count cannot remove part of the range before
            // failing.
            if (index + count > this.Count)
                throw new ArgumentException(
                    "Combined index and count are out of range.");

            // Removing at the same index each time because later items shift down after each
            // removal.
            while (count-- > 0)
                RemoveAt(index);
        }

        /// <summary>
        /// Method for <see cref="IList"/> interface ambiguity issue. Just
        /// implement the <see cref="IList"/> using explicit interface implemnentations.
        /// </summary>
        int IList.Add(object item)
        {
            // Don't break the current functionality, cast back to T and call Add...
            Add((T)item);
            // Assumes Add appended to the end; the base List<T> hides Add as non-virtual, so this
            // holds unless OnInsert places the item elsewhere.
            return this.Count - 1;
        }

        /// <summary>
        /// Method for <see cref="IList"/> interface ambiguity issue. Just
        /// implement the <see cref="IList"/> using explicit interface implemnentations.
        /// </summary>
        void IList.Insert(int index, object item)
        {
            // Don't break the current functionality, cast back to T and call Insert...
            Insert(index, (T)item);
        }

        /// <summary>
        /// Method for <see cref="IList"/> interface ambiguity issue. Just
        /// implement the <see cref="IList"/> using explicit interface implemnentations.
        /// </summary>
        void IList.Remove(object item)
        {
            // Don't break the current functionality, cast back to T and call Remove...
            Remove((T)item);
        }

        #endregion

        #region Events: Adding, Added, Removing, Removed

        public event NotifierEventHandler<T> Adding
        {
            // Synchronized locks on this instance, serializing handler subscription with other
            // synchronized members of the same object.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.adding += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.adding -= value; }
        }

        public event NotifierEventHandler<T> Added
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.added += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.added -= value; }
        }

        public event NotifierCancelableEventHandler<T> Removing
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.removing += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.removing -= value; }
        }

        public event NotifierEventHandler<T> Removed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.removed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.removed -= value; }
        }

        #endregion

        #region Event OnXXX

        /// <summary>
        ///     Raises the <see cref="Adding"/> event.
        /// </summary>
        protected virtual void OnAdding(NotifierEventArgs<T> e)
        {
            if (this.adding != null)
                this.adding(this, e);
        }

        /// <summary>
        ///     Raises the <see cref="Added"/> event.
        /// </summary>
        protected virtual void OnAdded(NotifierEventArgs<T> e)
        {
            if (this.added != null)
                this.added(this, e);
        }

        /// <summary>
        ///     Raises the <see cref="Removing"/> event.
        /// </summary>
        protected virtual void OnRemoving(NotifierCancelableEventArgs<T> e)
        {
            if (this.removing != null)
                this.removing(this, e);
        }

        /// <summary>
        ///     Raises the <see cref="Removed"/> event.
        /// </summary>
        protected virtual void OnRemoved(NotifierEventArgs<T> e)
        {
            if (this.removed != null)
                this.removed(this, e);
        }

        #endregion

    }

    /// <summary>
    /// A specialized <see cref="NotifyingList{T}"/>, within a <see cref="TreeNode"/>, 
    /// forwards events to the container.
    /// </summary>
    public class TreeNodeList : NotifyingList<TreeNode>
    {
        /// <summary>
        /// The tree node the list belongs to, each node can be a container 
        /// within itself. Each node has one owner, and zero to infinate 
        /// <see cref="TreeNode"/>s in the <see cref="TreeNodeList"/>.
        /// </summary>
        private TreeNode owner;

        /// <summary>
        /// The container interface this list forwards events too.
        /// </summary>
        private INotifyee<TreeNode> containerNotifyee;

        #region Constructors

        /// <summary>
        /// Default constructor for serialization.
        /// </summary>
        public TreeNodeList()
        {
        }

        /// <summary>
        /// Sets the owner, and forwards events to the container.
        /// </summary>
        /// <param name="owner"></param>
        public TreeNodeList(TreeNode owner)
        {
            // The container is captured once, so later changes to the owner's Container are not
            // seen by this list.
            this.owner = owner;
            containerNotifyee = owner.Container;
        }

        #endregion

        #region Block of Me

        /// <summary>
        /// Provides a mechanism for the class to notify external
        /// listeners that an object is about to be adding.
        /// </summary>
        protected override void OnAdding(NotifierEventArgs<TreeNode> e)
        {
            // Own listeners run first, then the container hears the same event for the whole
            // subtree.
            base.OnAdding(e);

            // Fire containers event if availible.
            if (containerNotifyee != null)
                containerNotifyee.FireAdding(e);
        }

        /// <summary>
        /// Provides a mechanism for the class to notify external
        /// listeners that an object is added.
        /// </summary>
        protected override void OnAdded(NotifierEventArgs<TreeNode> e)
        {
            base.OnAdded(e);

            // Fire containers event if availible.
            if (containerNotifyee != null)
                containerNotifyee.FireAdded(e);
        }

        /// <summary>
        /// Provides a mechanism for the class to notify external
        /// listeners that an object is about to be removed.
        /// </summary>
        protected override void OnRemoving(
            NotifierCancelableEventArgs<TreeNode> e)
        {
            base.OnRemoving(e);

            // A container handler can still set Cancel after the list listeners have passed it.
            if (containerNotifyee != null)
                containerNotifyee.FireRemoving(e);
        }

        /// <summary>
        /// Provides a mechanism for the class to notify external
        /// listeners that an object is removed.
        /// </summary>
        protected override void OnRemoved(NotifierEventArgs<TreeNode> e)
        {
            base.OnRemoved(e);

            if (containerNotifyee != null)
                containerNotifyee.FireRemoved(e);
        }

        /// <summary>
        /// Provides a point of customization for inserting an item.
        /// </summary>
        /// <param name="index">Suggested location in the list to insert the item.</param>
        /// <param name="item">Item being inserted.</param>
        protected override void OnInsert(int index, TreeNode item)
        {
            // A node belongs to at most one parent; detach it first, e.g. by setting Parent to
            // null.
            if (item.Parent != null)
                throw new ArgumentException(
                    "Item cannot be added because it already has a parent.", "item");

            if (Contains(item))
                throw new ArgumentException(
                    "The item was already added to the collection.", "item");
            
            // Parent is set only after the insert succeeds, so a failed insert leaves the node
            // detached.
            base.OnInsert(index, item);
            item.InternalSetParent(owner);
        }

        /// <summary>
        /// Provides a point of remove customization by defining how 
        /// items are found and removed; the default implementation 
        /// looks for the exact item to remove.
        /// </summary>
        /// <param name="item">Item that was found that should be removed.</param>
        protected override void OnRemove(TreeNode item)
        {
            if (!Contains(item))
                throw new ArgumentException(
                    "The item does not exist in the collection.", "item");

            base.OnRemove(item);
            // Clearing the parent also clears the node's container through InternalSetParent.
            item.InternalSetParent(null);
        }

        /// <summary>
        /// Searches for the specified object and returns a value based on whether
        /// the collection contains the node. Optionally searches the container and
        /// all children nodes recursivley.
        /// </summary>
        /// <param name="node">The node the search for.</param>
        /// <param name="searchChildren">Whether to search cildren or
        /// not.</param>
        /// <returns><c>true</c> if the container contains the node, <c>false</c>
        /// if the container does not containt he node.</returns>
        public bool Contains(TreeNode node, bool searchChildren)
        {
            // Searches this level first, then depth first through each child's subtree.
            bool found = this.Contains(node);

            if (!found)
                if (searchChildren)
                    foreach (TreeNode child in this)
                    {
                        found = child.Contains(node, searchChildren);
                        if (found)
                            break;
                    }

            return found;
        }

        /// <summary>
        /// Searches for an element that matches the conditions defined by the specified 
        /// predicate, and returns the first occurrence within the entire TreeNodeList.
        /// Optioanlly searches the children of the item.
        /// </summary>
        /// <param name="match">The System.Predicate&lt;T&gt; delegate that defines the conditions of the 
        /// element to search for.</param>
        /// <param name="searchChildren">Whether to search cildren or
        /// not.</param>
        /// <returns></returns>
        public TreeNode Find(Predicate<TreeNode> match, bool searchChildren)
        {
            // Direct children are checked before any grandchild, so a shallow match wins over a
            // deeper one.
            TreeNode found = base.Find(match);

            if (found == null)
                if (searchChildren)
                    foreach (TreeNode child in this)
                    {
                        found = child.Find(match, searchChildren);
                        if (found != null)
                            break;
                    }

            return found;
        }
        #endregion
    }
}
