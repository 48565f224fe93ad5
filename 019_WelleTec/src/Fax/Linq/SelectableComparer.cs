/*
 * Orders items by comparing keys taken from them by the selector, using the given key comparer or
 * Comparer<TKey>.Default. Example: with a string-length selector, "ab" sorts before "abc".
 */
using System;
using System.Collections.Generic;

namespace Fax.Linq
{
   public class SelectableComparer<T, TKey> : IComparer<T>
   {
      private readonly Func<T, TKey> selector;
      private readonly IComparer<TKey> keyComparer;

      public SelectableComparer(Func<T, TKey> selector, IComparer<TKey> keyComparer)
      {
         this.selector = selector;
         this.keyComparer = keyComparer;
      }

      public SelectableComparer(Func<T, TKey> selector) : this(selector, Comparer<TKey>.Default)
      {
      }

      public int Compare(T x, T y)
      {
         return keyComparer.Compare(selector(x), selector(y));
      }
   }
}
