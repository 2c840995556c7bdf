// Stand-in for Zenject's ModestTree.LinqExtensions: the small LINQ helpers of Zenject's utility library.
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable) => !enumerable.Any();

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}
