/*
 * Lazily yields each element whose key from keySelector has not been seen earlier, so the first
 * element for each key wins and order is kept.
 */
using System;
using System.Collections.Generic;

namespace AddonFramework.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> knownKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (knownKeys.Add(keySelector(element)))
                    yield return element;
            }
        }
    }
}
