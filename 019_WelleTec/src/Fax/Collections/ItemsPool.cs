/*
 * Pools of reusable items held in a locked queue that a factory fills up front. The base pool
 * returns default when empty, and the infinite pool creates a new item instead. The limited pool
 * blocks callers on per-call events, and Release signals the oldest one. ItemsPoolPatron takes an
 * item when constructed and hands it back on Dispose, for use in a using block.
 */
using System.Collections.Generic;
using System.Threading;

namespace Fax.Collections
{
    public abstract class ItemsPool<TItem>
    {
        public abstract TItem Get();
        public abstract void Release( TItem item );
    }

    public class ItemsPool<TItem, TItemFactory> : ItemsPool<TItem>
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly object lockFreeItems = new object();
        private readonly Queue<TItem> freeItems = new Queue<TItem>();

        /// <summary>
        /// Creates numItems items through the factory; zero or a negative count creates none.
        /// </summary>
        public ItemsPool(int numItems, TItemFactory factory)
        {
            for (; numItems > 0; --numItems)
            {
                lock (lockFreeItems)
                {
                    freeItems.Enqueue(factory.Create());
                }
            }
        }

        public override TItem Get()
        {
            lock (lockFreeItems)
            {
                if (freeItems.Count > 0)
                {
                    return freeItems.Dequeue();
                }
            }

            // An empty queue yields default(TItem) instead of waiting or creating.
            return default(TItem);
        }

        public override void Release(TItem item)
        {
            lock (lockFreeItems)
            {
                // Enqueues whatever is passed, so the free queue can grow past its starting size.
                freeItems.Enqueue(item);
            }
        }
    }

    public class InfiniteItemsPool<TItem, TItemFactory> : ItemsPool<TItem, TItemFactory>
        where TItem : class
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly TItemFactory factory;

        public InfiniteItemsPool( int initialItems, TItemFactory factory )
            : base( initialItems, factory )
        {
            this.factory = factory;
        }

        public override TItem Get()
        {
            TItem item = base.Get();
            // TItem is a class, so null from the base means the queue was empty; the new item
            // joins the pool only once released.
            return item ?? factory.Create();
        }
    }

    public class ItemsPoolPatron<TPool, TItemType> : System.IDisposable
        where TPool : ItemsPool<TItemType>
    {
        private readonly TPool pool;
        private readonly TItemType item;

        public ItemsPoolPatron( TPool pool )
        {
            this.pool = pool;
            // With the base pool this can be default when the pool is empty; with the limited pool
            // it blocks until an item frees up.
            this.item = pool.Get();
        }

        public TItemType Item
        {
            get { return item; }
        }

        public void Dispose()
        {
            pool.Release( item );
        }
    }

    public class LimitedItemsPool<TItem, TItemFactory> : ItemsPool<TItem, TItemFactory>
        where TItem : class
        where TItemFactory : IPoolFactory<TItem>
    {
        private readonly Queue<AutoResetEvent> callers = new Queue<AutoResetEvent>();
        private readonly object lockCallers = new object();

        public LimitedItemsPool(int totalItems, TItemFactory factory)
            : base( totalItems, factory )
        {
            // The base constructor has already run, so a totalItems below 1 throws after creating
            // no items.
            if (totalItems < 1)
            {
                throw new System.ArgumentException("totalItems must be 1 or more", "totalItems");
            }
        }

        /// <summary>
        /// Loops until an item is dequeued. Each empty attempt registers a fresh event and waits
        /// for a signal or the timeout, then retries, because another caller can take a signalled
        /// item first.
        /// </summary>
        public override TItem Get()
        {
            while (true)
            {
                var x = base.Get();
                if (x != null)
                {
                    return x;
                }
                var b = new AutoResetEvent(false);
                lock (lockCallers)
                {
                    callers.Enqueue(b);
                }
                // The timeout bounds the wait when a Release comes between the empty check and the
                // Enqueue; a timed-out event leaves the queue, so no Release signals it.
                if (!b.WaitOne(100))
                {
                    lock (lockCallers)
                    {
                        // Rotates the queue once, re-enqueueing every event except this call's own
                        // so the others keep their order: [e1, b, e2] becomes [e1, e2].
                        var count = callers.Count;
                        while (count-- > 0)
                        {
                            var queued = callers.Dequeue();
                            if (queued != b)
                            {
                                callers.Enqueue(queued);
                            }
                        }
                    }
                }
                b.Close();
            }
        }

        public override void Release(TItem item)
        {
            // The item goes back before signalling, so the woken caller's retry can find it.
            base.Release(item);
            lock (lockCallers)
            {
                if (callers.Count > 0)
                {
                    callers.Dequeue().Set();
                }
            }
        }
    }
}
