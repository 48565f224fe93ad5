/*
 * LINQ helpers that compare items by a selected key, rotate a sequence, and filter by exact
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Linq
{
   public static class Enumerable
   {
      public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
      {
         if (source == null)
         {
            throw new ArgumentNullException("source");
         }
         if (selector == null)
         {
            throw new ArgumentNullException("selector");
         }
         if (keyComparer == null)
         {
            throw new ArgumentNullException("keyComparer");
         }
         // Checking arguments here, outside the iterator, makes bad arguments throw at the call
         // instead of on first enumeration.
         return DoDistinctBy(source, selector, keyComparer);
      }

      public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
      {
         return source.DistinctBy(selector, EqualityComparer<TKey>.Default);
      }

      private static IEnumerable<TSource> DoDistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
      {
         var keys = new HashSet<TKey>(keyComparer);
         foreach (var item in source)
         {
            // HashSet.Add returns false for a key already seen, so only the first item with each
            // key is yielded, in source order.
            if (keys.Add(selector(item)))
            {
               yield return item;
            }
         }
      }

      public static IEnumerable<TSource> UnionBy<TSource, TKey>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
      {
         if (first == null)
         {
            throw new ArgumentNullException("first");
         }
         if (second == null)
         {
            throw new ArgumentNullException("second");
         }
         if (selector == null)
         {
            throw new ArgumentNullException("selector");
         }
         if (keyComparer == null)
         {
            throw new ArgumentNullException("keyComparer");
         }
         // Key comparison is handed to Union through a SelectableEqualityComparer built from the
         // selector and key comparer.
         return first.Union(second, new SelectableEqualityComparer<TSource, TKey>(selector, keyComparer));
      }

      public static IEnumerable<TSource> UnionBy<TSource, TKey>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TKey> selector)
      {
         return first.UnionBy(second, selector, EqualityComparer<TKey>.Default);
      }

      public static IEnumerable<TSource> Renumerate<TSource>(this IEnumerable<TSource> source, int startIndex)
      {
         if (startIndex < 0)
         {
            throw new ArgumentOutOfRangeException("startIndex");
         }
         // Rotates the sequence, enumerating source twice. Example: a, b, c, d with startIndex 1
         // gives b, c, d, a; a startIndex at or past the length gives the original order.
         return source.Skip(startIndex).Concat(source.Take(startIndex));
      }

      public static IEnumerable<TResult> OfExactlyType<TResult>(this IEnumerable<TResult> source)
      {
         // Keeps only non-null items whose runtime type is exactly TResult, dropping instances of
         // derived types.
         return source.Where(item => item != null && item.GetType() == typeof(TResult));
      }
   }
}
