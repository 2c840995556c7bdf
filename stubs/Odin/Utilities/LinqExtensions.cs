// Stand-in for Odin's Sirenix.Utilities.LinqExtensions: ForEach, IsNullOrEmpty, AddRange and friends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>Calls the action on every item (at once) and returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source) action(item, index++);
            return source;
        }

        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;

        public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> range)
        {
            foreach (var item in range) hashSet.Add(item);
        }

        public static IEnumerable<T> Convert<T>(this IEnumerable source, Func<object, T> selector)
        {
            foreach (var item in source) yield return selector(item);
        }

        public static void RemoveWhere<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (predicate(list[i])) list.RemoveAt(i);
            }
        }
    }
}
