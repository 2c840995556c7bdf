using System.Collections;
using System.Collections.Generic;
using ZLinq;
namespace _Absorber.Core.Utility.ZLinq
{
    public static class ZLinqExtensions
    {
        /// <summary>
        /// Allows consumption of ZLinq as a IEnumerable besides .AsEnumerable(). More suited for unity use case
        /// </summary>
        public static IEnumerable<T> AsEnumerable<TEnumerator, T>(this ValueEnumerable<TEnumerator, T> valueEnumerable)
            where TEnumerator : struct, IValueEnumerator<T>
        {
            // On .NET, ZLinq's ValueEnumerable is a ref struct, which an iterator cannot hold, so
            // its enumerator is taken out here and iterated below.
            return Iterate<TEnumerator, T>(valueEnumerable.Enumerator);
        }

        private static IEnumerable<T> Iterate<TEnumerator, T>(TEnumerator enumerator)
            where TEnumerator : struct, IValueEnumerator<T>
        {
            // Lazy and allocation-free until iterated; each yield hands one element to Unity-style
            // IEnumerable consumers.
            // Copies the struct enumerator into a local so TryGetNext advances this copy rather
            // than a temporary.
            while (enumerator.TryGetNext(out var current))
            {
                yield return current;
            }
        }
    }
}
