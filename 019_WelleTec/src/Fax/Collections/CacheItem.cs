using System;

namespace Fax.Collections
{
    /// <summary>
    /// Cache item base that supports polymorphic access to items in a <see cref="Cache{TKey, TValue}" /> instance.
    /// </summary>
    public abstract class CacheItem
    {
        private readonly ICachePolicy policy;
        private readonly DateTime initialAdd;
        private int accessCount;
        /// <summary>
        /// Null until the first Access. Until then LastAccess reports the add time.
        /// </summary>
        private DateTime? lastAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheItem"/> class.
        /// </summary>
        /// <param name="policy">The policy.</param>
        protected CacheItem(ICachePolicy policy)
        {
            this.policy = policy;
            // The item reads time from its policy, so a policy that overrides Now controls both
            // add and access times. The policy must not be null.
            this.initialAdd = policy.Now;
        }


        /// <summary>
        /// Gets the initial add.
        /// </summary>
        /// <value>The initial add.</value>
        public DateTime InitialAdd => initialAdd;

        /// <summary>
        /// Gets the last access.
        /// </summary>
        /// <value>The last access.</value>
        public DateTime LastAccess => lastAccess ?? initialAdd;

        /// <summary>
        /// Gets the access count.
        /// </summary>
        /// <value>The access count.</value>
        public int AccessCount => accessCount;

        /// <summary>
        /// Marks this instance as accessed and fresh.
        /// </summary>
        public void Access()
        {
            // No synchronization here; Cache calls this under its lock. The count wraps after
            // int.MaxValue in the default unchecked context.
            accessCount = AccessCount + 1;
            lastAccess = policy.Now;
        }

        /// <summary>
        /// Gets the policy that governs the item.
        /// </summary>
        /// <value>The policy.</value>
        public ICachePolicy Policy => policy;
    }

    /// <summary>
    /// Cache item that corresponds to a key/value pair and an <see cref="ICachePolicy"/>.
    /// </summary>
    /// <typeparam name="TKey">The item key type.</typeparam>
    /// <typeparam name="TValue">The item value type.</typeparam>
    public class CacheItem<TKey, TValue> : CacheItem
    {
        /// <summary>
        /// The same key as the dictionary entry, which InternalRemove uses to delete the entry.
        /// </summary>
        private readonly TKey key;
        private readonly TValue value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheItem{TKey, TValue}" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="policy">The policy.</param>
        public CacheItem(TKey key, TValue value, ICachePolicy policy)
            : base(policy)
        {
            this.key = key;
            this.value = value;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public TKey Key => key;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public TValue Value => value;
    }
}
