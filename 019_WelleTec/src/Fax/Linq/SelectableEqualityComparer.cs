using System;
using System.Collections.Generic;

namespace Fax.Linq
{
    /// <example>
    ///   var dictionary = new Dictionary&lt;Item, int&gt;(new SelectableEqualityComparer&lt;Item, string&gt;(i => i.Name));
    ///   dictionary.Add(new Item(1, "One"), 1);
    ///   dictionary[new Item(2, "One")] //returns 1 since the item names are considered equal
    /// </example>
    public class SelectableEqualityComparer<T, TKey> : IEqualityComparer<T>
    {
        /// <summary>
        /// Both values must be consistent with each other: two items that compare equal through the
        /// key comparer must also yield the same hash, or dictionary lookups will miss.
        /// </summary>
        private readonly Func<T, TKey> selector; // (i) => i.Name
        private readonly IEqualityComparer<TKey> keyComparer; //EqualityComparer<string>.Default

        public SelectableEqualityComparer(Func<T, TKey> selector)
            : this(selector, EqualityComparer<TKey>.Default)
        {
        }

        public SelectableEqualityComparer(Func<T, TKey> selector, IEqualityComparer<TKey> keyComparer)
        {
            // A null selector is stored as is and only fails on the first Equals or GetHashCode
            // call.
            this.selector = selector;
            this.keyComparer = keyComparer;
        }

        public bool Equals(T x, T y)
        {
            // The selector is invoked on both arguments, so it must tolerate whatever values the
            // collection passes, including null items.
            return keyComparer.Equals(selector.Invoke(x), selector.Invoke(y));
        }

        public int GetHashCode(T obj)
        {
            return keyComparer.GetHashCode(selector.Invoke(obj));
        }
    }
}
