/*
 * Returns the element whose selector key is largest, scanning once and calling the selector once
 * per element. A null source or an empty sequence throws.
 */
using System;
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    public static class EnumerableExtensions
    {
        public static T MaxObject<T, U>(this IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U> {
            if (source == null) throw new ArgumentNullException("source");
            bool first = true;
            T maxObj = default(T);
            U maxKey = default(U);
            foreach (var item in source) {
                if (first) {
                    maxObj = item;
                    maxKey = selector(maxObj);
                    first = false;
                } else {
                    U currentKey = selector(item);
                    // Only a strictly greater key replaces the current best, so ties keep the
                    // earliest: keys 3, 5, 5 return the first item with key 5.
                    if (currentKey.CompareTo(maxKey) > 0) {
                        maxKey = currentKey;
                        maxObj = item;
                    }
                }
            }
            if (first) throw new InvalidOperationException("Sequence is empty.");
            return maxObj;
        }
    }
}
