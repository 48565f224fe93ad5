using System;
using System.Collections.Generic;
using System.Threading;

namespace Fax.Collections
{
    /// <summary>
    /// Pool manager from where the clients can request and return objects of the same type.
    /// <para>Use this class when managing lifetime of objects is necessary to minimize programm
    /// overall memory footprint. This can be the case when lifetime of objects is significant
    /// in performance or connections cannot be opened multiple times. The pool can in that case
    /// maintain a maximal number of objects that may be obtained from the pool at the same time
    /// while tracking lifetime of the objects.</para>
    /// </summary>
    public abstract class ItemsPool<TItem>
    {
        /// <summary>
        /// Get an instance of the pooled object. When clients do not need
        /// the object anymore, they should <c>Release</c> it. If no more object
        /// references are available, this method will attempt to create
        /// a new object if allocation hasn't reached resource limit
        /// (<c>null</c> returned when no more resources are available).
        /// </summary>
        public abstract TItem Get();

        /// <summary>
        /// Release an object that has been obtained from the pool.
        /// </summary>
        /// <param name="item">Item to return to the pool, must
        /// have been obtained with <see cref="Get"/> method.</param>
        public abstract void Release(TItem item);

        /// <summary>
        /// Protected, so only derived pools can be created.
        /// </summary>
        protected ItemsPool()
        {
        }
    }

    public class ItemsPool<TItem, TItemFactory> : ItemsPool<TItem>
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly object lockFreeItems = new object();
        private readonly Queue<TItem> freeItems = new Queue<TItem>();

        /// <summary>
        /// Construct a new items pool.
        /// </summary>
        /// <param name="numItems">Number of items to create at the initialization so that they
        /// can be later provided on request.</param>
        /// <param name="factory">Factory for pooled items construction.</param>
        public ItemsPool(int numItems, TItemFactory factory)
        {
            // factory.Create runs numItems times. Zero or negative creates nothing. A throwing
            // factory aborts construction.
            while(numItems-- > 0)
                lock(this.lockFreeItems)
                    this.freeItems.Enqueue(factory.Create());
        }

        public override TItem Get()
        {
            // Returns default(TItem) when empty, which is null for the reference-type pools below.
            lock(this.lockFreeItems)
                if(this.freeItems.Count > 0)
                    return this.freeItems.Dequeue();
            return default(TItem);
        }

        public override void Release(TItem item)
        {
            // Origin and duplicates are not checked. Releasing an item twice queues it twice, so
            // two callers can get the same object.
            lock(this.lockFreeItems)
                this.freeItems.Enqueue(item);
        }
    }

    public class InfiniteItemsPool<TItem, TItemFactory> : ItemsPool<TItem, TItemFactory>
        where TItem : class
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly TItemFactory factory;

        public InfiniteItemsPool(int initialItems, TItemFactory factory)
            : base(initialItems, factory)
        {
            // The base constructor does not keep the factory, so it is stored here.
            this.factory = factory;
        }

        public override TItem Get()
        {
            var fromThePool = base.Get();
            // When the queue is empty every Get creates a new item. Releasing those grows the
            // queue without limit.
            if(fromThePool != null)
                return fromThePool;
            else
                return factory.Create();
        }
    }

    public class NotifierEventArgs<T> : EventArgs
    {
        private T item;
        public NotifierEventArgs(T item)
            : base()
        {
            this.item = item;
        }

        public T Item {
            get { return this.item; }
        }
    }

    public class NotifierCancelableEventArgs<T> : NotifierEventArgs<T>
    {
        private bool cancel;
        public NotifierCancelableEventArgs(T item)
            : base(item)
        {
        }

        public bool Cancel {
            get { return this.cancel; }
            set { this.cancel = value; }
        }
    }

    public class ItemsPoolPatron<TPool,TItemType> : IDisposable
        where TPool : ItemsPool<TItemType>
    {
        private readonly TPool pool;
        private readonly TItemType item;
        public ItemsPoolPatron(TPool pool)
        {
            this.pool = pool;
            // The item is taken at construction. For a LimitedItemsPool this blocks until one is
            // free.
            this.item = pool.Get();
        }

        public TItemType Item {
            get { return this.item; }
        }

        public void Dispose()
        {
            var p = this.pool;
            // Each Dispose call releases again, so a second Dispose returns the item twice.
            p.Release(item);
        }
    }

    public class LimitedItemsPool<TItem, TItemFactory> : ItemsPool<TItem, TItemFactory>
        where TItem : class
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly Queue<AutoResetEvent> callers = new Queue<AutoResetEvent>();
        private readonly object lockCallers = new object();
        
        public LimitedItemsPool(int totalItems, TItemFactory factory)
            : base(totalItems, factory)
        {
            // Checked after the base constructor has already run. With zero or less no items were
            // created.
            if(totalItems < 1)
                throw new ArgumentException("totalItems must be 1 or more", "totalItems");
        }

        public override TItem Get()
        {
            // Retries until an item is obtained, with no overall limit.
            while(true) {
                var fromThePool = base.Get();
                if(fromThePool != null)
                    return fromThePool;

                // Release signals the oldest queued event. The 100 ms wait makes a caller retry
                // even without a signal. A woken caller still competes with others in base.Get, so
                // service order is not strict.
                var caller = new AutoResetEvent(false);
                lock(lockCallers)
                    this.callers.Enqueue(caller);

                // wait with timeout - in case some client does not return his instance back to the pool
                if(!caller.WaitOne(100)) {
                    lock(lockCallers) {
                        var count = this.callers.Count;
                        while(count-- > 0) {
                            var queued = this.callers.Dequeue();
                            if(queued != caller)
                                this.callers.Enqueue(queued);
                        }
                    }
                }
                caller.Close();
            }
        }

        public override void Release(TItem item)
        {
            // The item is queued before a waiter is woken, so the woken caller can find it.
            base.Release(item);

            lock(this.lockCallers) {
                // One waiter is woken per Release.
                if(this.callers.Count > 0)
                    this.callers.Dequeue().Set();
            }
        }
    }
}
