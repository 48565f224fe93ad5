/*
 * Adds key-based versions of LINQ's Distinct and Union, plus a rotation and an exact-type filter
 * over sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Linq
{
    public static class Enumerable
    {
        /// <summary>
        /// Arguments are checked here, outside the iterator, so a bad argument throws at call time
        /// rather than at the first enumeration.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (selector == null)
                throw new ArgumentNullException("selector");
            if (keyComparer == null)
                throw new ArgumentNullException("keyComparer");

            return DoDistinctBy(source, selector, keyComparer);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return DistinctBy(source, selector, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// HashSet.Add returns false for a key already seen, so the first element for each key is
        /// kept, in source order.
        /// </summary>
        private static IEnumerable<TSource> DoDistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
        {
            var keysEncountered = new HashSet<TKey>(keyComparer);
            foreach (var element in source)
                if (keysEncountered.Add(selector(element)))
                    yield return element;
        }

        /// <summary>
        /// Union compares through the key, so of two elements with equal keys only the first met is
        /// kept, reading first and then second.
        /// </summary>
        public static IEnumerable<TSource> UnionBy<TSource, TKey>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TKey> selector, IEqualityComparer<TKey> keyComparer)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            if (second == null)
                throw new ArgumentNullException("second");
            if (selector == null)
                throw new ArgumentNullException("selector");
            if (keyComparer == null)
                throw new ArgumentNullException("keyComparer");

            return first.Union(second, new SelectableEqualityComparer<TSource, TKey>(selector, keyComparer));
        }

        public static IEnumerable<TSource> UnionBy<TSource, TKey>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TKey> selector)
        {
            return first.UnionBy(second, selector, EqualityComparer<TKey>.Default);
        }

        /// <summary>
        /// Rotates the sequence: source [a, b, c, d] with startIndex 1 yields b, c, d, a. A
        /// startIndex at or past the end yields the source unchanged. The source is enumerated
        /// twice.
        /// </summary>
        public static IEnumerable<TSource> Renumerate<TSource>(this IEnumerable<TSource> source, int startIndex)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex");
            return source.Skip(startIndex).Concat(source.Take(startIndex));
        }

        /// <summary>
        /// Drops nulls and any item whose runtime type is a subclass of TResult.
        /// </summary>
        public static IEnumerable<TResult> OfExactlyType<TResult>(this IEnumerable<TResult> source)
        {
            return source.Where(item => item != null && item.GetType() == typeof(TResult));
        }
    }
}
