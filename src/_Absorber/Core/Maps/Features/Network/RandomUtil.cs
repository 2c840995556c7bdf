/*
 * Builds a random long by filling eight bytes from one shared Random and reinterpreting them, so
 * negative values also occur.
 */
using System;

namespace _Absorber.Core.Maps.Features.Network
{
    internal static class RandomUtil
    {
        private static readonly Random Rnd = new Random();

        public static long GetNextLong()
        {
            var bytes = new byte[sizeof(long)];
            Rnd.NextBytes(bytes);

            return BitConverter.ToInt64(bytes, 0);
        }
    }
}
