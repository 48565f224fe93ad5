using System;

namespace Fax.Collections
{
    /// <summary>
    /// Simple item of the cache without its own key. Used by the implementation
    /// of the default <see cref="Cache{TKey,TValue}"/> class.
    /// </summary>
    /// <seealso cref="Cache{TKey,TValue}"/>
    public abstract class CacheItem
    {
        /// <summary>
        /// Fixed at construction. Also supplies the clock for InitialAdd and LastAccess.
        /// </summary>
        private readonly ICachePolicy policy;
        private readonly System.DateTime initialAdd;
        private int accessCount = 0;
        /// <summary>
        /// Null until the first Access. LastAccess falls back to InitialAdd.
        /// </summary>
        private System.DateTime? lastAccess = null;

        protected CacheItem(ICachePolicy policy)
        {
            this.policy = policy;
            // policy must not be null, because Now is read here.
            this.initialAdd = policy.Now;
        }

        /// <summary>
        /// Date when the item has been added to the cache.
        /// </summary>
        public DateTime InitialAdd {
            get { return this.initialAdd; }
        }

        /// <summary>
        /// Date when the item has been last accessed in the cache.
        /// </summary>
        public DateTime LastAccess {
            // A never-accessed item ranks by its add time in eviction order.
            get { return this.lastAccess ?? this.initialAdd; }
        }

        /// <summary>
        /// Number of times the item has been accessed.
        /// </summary>
        public int AccessCount {
            get { return this.accessCount; }
        }

        /// <summary>
        /// Access the value, i.e. increase the access count and set <see cref="LastAccess"/>
        /// property to the moment when the value has been accessed.
        /// </summary>
        public void Access()
        {
            // Not atomic on its own; Cache calls it under its lock. In an unchecked context the
            // count wraps at int.MaxValue.
            this.accessCount++;
            this.lastAccess = policy.Now;
        }

        /// <summary>
        /// Policy that determines cache item lifetime and eviction from the cache.
        /// </summary>
        public ICachePolicy Policy {
            get { return policy; }
        }
    }

    /// <summary>
    /// Item of the cache with its key.
    /// </summary>
    public class CacheItem<TKey,TValue> : CacheItem
    {
        private readonly TKey key;
        private readonly TValue value;

        public CacheItem(TKey key, TValue value, ICachePolicy policy)
            : base(policy)
        {
            this.key = key;
            this.value = value;
        }

        /// <summary>
        /// Key that identifies this item in the cache.
        /// </summary>
        public TKey Key {
            get { return this.key; }
        }

        /// <summary>
        /// Value stored in this cache item.
        /// </summary>
        public TValue Value {
            get { return this.value; }
        }
    }
}
