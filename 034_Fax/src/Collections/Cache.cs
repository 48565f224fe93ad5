using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Collections
{
    /// <summary>
    /// Cache that is easy to work with and consumes very little memory.
    /// <para>The cache items validity and optimum memory consumption is controlled by an
    /// <see cref="ICachePolicy"/> object, which is default for this cache object unless otherwise
    /// specified in the arguments of a particular operation.</para>
    /// </summary>
    /// <remarks>
    /// This cache class is thread safe, so no locks are needed when using the class from
    /// multiple threads.
    /// </remarks>
    public class Cache<TKey, TValue>
    {
        /// <summary>
        /// Used whenever an operation passes no policy of its own.
        /// </summary>
        private readonly ICachePolicy defaultPolicy;
        /// <summary>
        /// Compared with Count before each add. Zero or less means nothing is ever stored.
        /// </summary>
        private readonly int capacity;
        private readonly bool disposeWhenRemoved;

        /// <summary>
        /// Also the lock object for every public member. Its comparer decides which keys are equal.
        /// </summary>
        private readonly Dictionary<TKey, CacheItem<TKey, TValue>> dictionary;

        /// <summary>
        /// <para>Create a new cache.</para>
        /// </summary>
        /// <param name="policy">Policy that determines cache lifetime, validity of items and
        /// their removal. If null, no item additions are allowed for values that do not specify
        /// a policy of their own when they are being added.</param>
        /// <param name="capacity">Capacity (number of items) of the cache. A positive non-zero
        /// value is required.</param>
        /// <param name="comparer">Comparerer used to compare the keys.</param>
        /// <param name="disposeWhenRemoved">Determines wether cache should call Dispose method
        /// of the items when they are removed from the cache. If 'true' items implementing
        /// IDisposable interface will be disposed when Remove method is called either for
        /// the particular item or when the cache is being cleared.</param>
        public Cache(ICachePolicy policy, int capacity, IEqualityComparer<TKey> comparer, bool disposeWhenRemoved = true)
        {
            this.defaultPolicy = policy;
            this.capacity = capacity;
            this.disposeWhenRemoved = disposeWhenRemoved;

            this.dictionary = new Dictionary<TKey, CacheItem<TKey, TValue>>(comparer);
        }

        /// <summary>
        /// <para>Get the value from the cache or calculate a new value if the cached value is not available
        /// (not in the cache or has expired).
        /// The calculated value will be added to the cache.</para>
        /// <para>Note that this method is not thread safe with respect to calculating the value, i.e. the
        /// calculation may occur several times. If this is undesirable, just use your own lock tfor this
        /// section of code or use a higher-level cache constructs (read about algorithms for
        /// cache stampede prevention).</para>
        /// </summary>
        /// <param name="key">Key to look for in the cache.</param>
        /// <param name="getValue"><c>Func</c> to calculate the value when it is not currently
        /// available in the cache (either missing or expired).</param>
        /// <param name="policy">Cache policy determining lifetime etc. If specified, overrides
        /// default policy for this cache.</param>
        /// <returns>The cached or calculated value.</returns>
        public TValue GetOrAdd(TKey key, Func<TValue> getValue, ICachePolicy policy = null)
        {
            // getValue runs while the lock is held, so other threads' cache calls wait for it.
            // Monitor is reentrant, so a getValue that calls back into this cache on the same
            // thread does not deadlock.
            lock(dictionary) {
                TValue value;
                // An expired entry is dropped by this lookup and then recomputed.
                if(this.InternalTryGetValue(key, true, out value))
                    return value;
                else {
                    // If getValue throws, nothing is added and the exception propagates out of the
                    // lock.
                    value = getValue();
                    // The add can be refused when a full cache holds only protected items. The
                    // computed value is still returned.
                    InternalAdd(key, value, policy);
                    return value;
                }
            }
        }

        /// <summary>
        /// <para>Add new cache item or replace an existing one.</para>
        /// <para>If no default policy is specified for the cache and the value does not
        /// specify a policy either, the value is not added to the cache. In that sense,
        /// the cache is similar to a dictionary when no policy is specified, i.e. a place
        /// where the values are stored for the lifetime of the cache, unless explicitly removed.</para>
        /// </summary>
        /// <param name="key">Key to uniquely identify the value in the cache.</param>
        /// <param name="value">The value.</param>
        /// <param name="policy">Cache policy determining lifetime etc. If specified, overrides
        /// default policy for this cache.</param>
        public void AddOrReplace(TKey key, TValue value, ICachePolicy policy = null)
        {
            lock(dictionary) {
                InternalAdd(key, value, policy);
            }
        }

        /// <summary>
        /// Remove an item at a particular key.
        /// </summary>
        /// <returns>'true' if the item at the key has been removed, 'false' otherwise.</returns>
        public bool Remove(TKey key)
        {
            lock(dictionary) {
                CacheItem<TKey, TValue> item;
                if(!dictionary.TryGetValue(key, out item))
                    return false;
                InternalRemove(item);
                return true;
            }
        }

        /// <summary>
        /// Remove items with a specified value.
        /// </summary>
        /// <param name="value">Remove existing item that equals this value according to its
        /// Equals method.</param>
        /// <returns><c>true</c> if the item at the value has been removed, <c>false</c> otherwise.</returns>
        public bool RemoveByValue(TValue value)
        {
            lock(dictionary) {
                // Every stored value that equals the argument is removed. A null stored value
                // is matched only by a null argument. Expired items are matched too.
                var itemsToRemove = dictionary.Values.Where(item => object.Equals(item.Value, value)).ToArray();
                foreach(var itemToRemove in itemsToRemove)
                    InternalRemove(itemToRemove);
                return itemsToRemove.Length > 0;
            }
        }

        /// <summary>
        /// Try to get the value at a particular position. The value is returned only if
        /// it has not expired.
        /// </summary>
        /// <param name="key">Key that identifies the value in the cache.</param>
        /// <param name="value">The retrieved value.</param>
        /// <returns>'true' when the value is valid and has been retrieved.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock(dictionary) {
                return this.InternalTryGetValue(key, true, out value);
            }
        }

        /// <summary>
        /// Find the not-expired valid items that satisfy the predicate.
        /// </summary>
        /// <param name="predicate">Predicate that must be satisfied.</param>
        /// <returns>List of found items.</returns>
        public List<TValue> Find(Predicate<TValue> predicate)
        {
            lock(dictionary) {
                var result = new List<TValue>();

                foreach(var item in dictionary.Values) {
                    // Expired items are skipped but left in place. Every match counts as an access
                    // and updates its LastAccess.
                    if(!item.Policy.IsExpired(item) && predicate(item.Value)) {
                        item.Access();
                        result.Add(item.Value);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Access the item, i.e. increase its access count and (implementation
        /// dependent) update its access times that influence its eviction from
        /// the cache when it is full. This method is equivalent to getting
        /// the item with <see cref="TryGetValue"/> (which when successful
        /// accesses the item), but does not return anything. This method will
        /// silently do nothing when the item is not in the cache.
        /// </summary>
        /// <param name="key">The key to identify the item in the cache.</param>
        public void Access(TKey key)
        {
            TValue not_used;

            lock(dictionary) {
                this.InternalTryGetValue(key, true, out not_used);
            }
        }
 
        /// <summary>
        /// Determines wether the cache contains a valid item at the specified key without
        /// accessing it.
        /// </summary>
        /// <param name="key">The key at which the item is located.</param>
        /// <returns>'true' if the valid item is found, 'false' otherwise.</returns>
        public bool ContainsKey(TKey key)
        {
            lock(dictionary) {
                TValue notused;
                // access is false, so AccessCount and LastAccess stay unchanged. An expired entry
                // is still dropped.
                return this.InternalTryGetValue(key, false, out notused);
            }
        }

        /// <summary>
        /// Remove expired items from the cache.
        /// </summary>
        /// <returns>Number of expired items removed.</returns>
        public int RemoveExpired()
        {
            lock(dictionary) {
                // ToArray takes a snapshot first, because removing from the dictionary while
                // enumerating Values throws.
                var expiredItems = dictionary.Values.Where(item => item.Policy.IsExpired(item)).ToArray();
                foreach(var item in expiredItems)
                    InternalRemove(item);
                return expiredItems.Length;
            }
        }

        /// <summary>
        /// Remove least important item from the cache.
        /// </summary>
        /// <param name="incomingItemPolicy">Policy of the to-be-inserted item, prepared for removal
        /// checks <see cref="ICachePolicy.AvoidEarlyRemoval"/>.</param>
        /// <returns><c>true</c> when the item has been removed, <c>false</c> when cache
        /// is empty or incoming item has strong removal protection.</returns>
        private bool RemoveLeastImportant(ICachePolicy incomingItemPolicy)
        {
            // Candidates are ordered oldest LastAccess first. The first expired item is evicted.
            // Failing that, the first unprotected one. Failing that, the oldest protected item,
            // but only for a protected incoming item.
            var items = dictionary.Values.OrderBy(item => item.LastAccess).ToArray();
            var item_to_remove = items.FirstOrDefault(item => item.Policy.IsExpired(item));
            if(item_to_remove == null) {
                item_to_remove = items.FirstOrDefault(item => !item.Policy.AvoidEarlyRemoval);
                if(item_to_remove == null) {
                    // An unprotected incoming item never displaces a protected one. false means
                    // the new item is not stored.
                    if(!incomingItemPolicy.AvoidEarlyRemoval)
                        return false;

                    // Null only when the cache is empty.
                    item_to_remove = items.FirstOrDefault();
                }
            }

            if(item_to_remove != null) {
                InternalRemove(item_to_remove);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// value is default(TValue) on every false return.
        /// </summary>
        private bool InternalTryGetValue(TKey key, bool access, out TValue value)
        {
            value = default(TValue);

            CacheItem<TKey, TValue> item;
            if(!dictionary.TryGetValue(key, out item))
                return false;
            else if(item.Policy.IsExpired(item)) {
                // Expired entries leave on lookup (disposed as in RemoveExpired), so a read can lower Count.
                InternalRemove(item);
                return false;
            }
            else {
                if(access)
                    item.Access();
                value = item.Value;
                return true;
            }
        }

        private void InternalAdd(TKey key, TValue value, ICachePolicy policy)
        {
            // A per-call policy wins over the default one.
            policy = policy ?? defaultPolicy;
            if(policy == null)
                return;
            // The item's InitialAdd is read from its policy's clock, even if the item ends up not
            // stored.
            CacheItem<TKey, TValue> newItem = new CacheItem<TKey, TValue>(key, value, policy);
            // Not storing the value if the cache has no capacity - will not throw (may be
            //  easier for the cache client/consumer).
            if(dictionary.ContainsKey(key) || dictionary.Count < this.capacity || this.RemoveLeastImportant(newItem.Policy)) {
                // The dictionary inserts or overwrites the value if it has that key; a replaced
                // value other than the new one is disposed.
                CacheItem<TKey, TValue> oldItem;
                if(disposeWhenRemoved && dictionary.TryGetValue(key, out oldItem) && !ReferenceEquals(oldItem.Value, value) && oldItem.Value is IDisposable)
                    ((IDisposable)oldItem.Value).Dispose();
                dictionary[key] = newItem;
            }
        }

        /// <summary>
        /// Dispose runs before the entry leaves the dictionary. If Dispose throws, the entry stays.
        /// </summary>
        private void InternalRemove(CacheItem<TKey, TValue> item)
        {
            if(disposeWhenRemoved) {
                // Only values that implement IDisposable are disposed. A value-type TValue is
                // boxed for the test.
                var disposable = item.Value as IDisposable;
                if(disposable != null)
                    disposable.Dispose();
            }
            dictionary.Remove(item.Key);
        }

        /// <summary>
        /// Capacity of the cache, i.e. the limit to how many items it can accomodate.
        /// </summary>
        public int Capacity {
            get { return this.capacity; }
        }

        /// <summary>
        /// Number of items in the cache, not accounting for the item validity.
        /// </summary>
        public int Count {
            // Includes expired entries until a lookup or RemoveExpired drops them.
            get { return dictionary.Count; }
        }

        /// <summary>
        /// Direct access to the storage, where all objects are managed throught
        /// cache items. Use this only for advanced operations on storage when you
        /// fully understand the cache policies and cache item properties - and you
        /// know what you are doing - as it is very easy to break the functionality
        /// of the cache (e.g. by changing the policy or replacing a policy with
        /// modified access time).
        /// <para>There is no encapsulation across the whole cache solution, be careful.</para>
        /// </summary>
        public System.Collections.Generic.ICollection<KeyValuePair<TKey, CacheItem<TKey, TValue>>> Contents {
            // Hands out the live dictionary. Reads and changes through it take no lock.
            get { return dictionary; }
        }
    }
}
