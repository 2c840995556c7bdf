/*
 * Provides three string comparers for sorting. One is case-insensitive ordinal. One puts strings
 * found in an excluded set ahead of all others and orders within each group with a wrapped
 * comparer. One puts a single fixed tileset name first and nulls last.
 */
using System;
using System.Collections.Generic;

namespace _Absorber.Core.Comparer
{
    public class AlphabeticalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class ExcluderComparer : IComparer<string>
    {
        private readonly IComparer<string> _defaultComparer;
        private readonly HashSet<string> _excludedItems;

        public ExcluderComparer(IComparer<string> defaultComparer, HashSet<string> excluded)
        {
            _defaultComparer = defaultComparer;
            _excludedItems = excluded;
        }
        public int Compare(string x, string y)
        {
            var isXExcluded = _excludedItems.Contains(x);
            var isYExcluded = _excludedItems.Contains(y);

            // When both strings are excluded, the wrapped comparer decides their order. With no
            // wrapped comparer they count as equal, and so do two non-excluded strings.
            if (isXExcluded && isYExcluded)
            {
                return _defaultComparer?.Compare(x, y) ?? 0;
            }

            // An excluded string sorts before any non-excluded one, so excluded "Z" precedes "A".
            if (isXExcluded)
            {
                return -1;
            }

            if (isYExcluded)
            {
                return 1;
            }

            return _defaultComparer?.Compare(x, y) ?? 0;
        }
    }

    public class TilesetComparer : IComparer<string>
    {
        private const string GoogleEarth = "Photorealistic 3D Tiles";

        public int Compare(string x, string y)
        {
            // Nulls sort after every non-null string.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }

            // The fixed name matches in any letter case and always sorts first; all other names
            // fall back to case-insensitive ordinal order.
            if (x.Equals(GoogleEarth,StringComparison.OrdinalIgnoreCase)
                && y.Equals(GoogleEarth, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }

            if (x.Equals(GoogleEarth, StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }

            if (y.Equals(GoogleEarth, StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }

            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
