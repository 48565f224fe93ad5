/*
 * Treats two values as equal when the keys a selector takes from them are equal under the key
 * comparer. Equals and GetHashCode both go through the same selector and comparer, so values that
 * compare equal also hash alike, as hashing operations such as Union need.
 */
using System;
using System.Collections.Generic;

namespace Fax.Linq
{
    public class SelectableEqualityComparer<T, TKey> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> selector;
        private readonly IEqualityComparer<TKey> keyComparer;

        public SelectableEqualityComparer(Func<T, TKey> selector)
            : this(selector, EqualityComparer<TKey>.Default)
        {
        }

        public SelectableEqualityComparer(Func<T, TKey> selector, IEqualityComparer<TKey> keyComparer)
        {
            this.selector = selector;
            this.keyComparer = keyComparer;
        }

        public bool Equals(T x, T y)
        {
            return keyComparer.Equals(selector(x), selector(y));
        }

        public int GetHashCode(T obj)
        {
            return keyComparer.GetHashCode(selector(obj));
        }
    }
}
