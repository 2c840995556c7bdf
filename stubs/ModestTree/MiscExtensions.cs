// Stand-in for Zenject's ModestTree.MiscExtensions: removes that must succeed (they throw when the item or key is not there).
using System;
using System.Collections.Generic;

namespace ModestTree
{
    public static class MiscExtensions
    {
        public static void RemoveWithConfirm<T>(this IList<T> list, T item)
        {
            if (!list.Remove(item))
            {
                throw new InvalidOperationException($"Item '{item}' was not in the list.");
            }
        }

        public static void RemoveWithConfirm<TKey, TVal>(this IDictionary<TKey, TVal> dictionary, TKey key)
        {
            if (!dictionary.Remove(key))
            {
                throw new InvalidOperationException($"Key '{key}' was not in the dictionary.");
            }
        }
    }
}
