// Stand-in for Unity.Collections.ListExtensions (com.unity.collections): swap-back removal on managed lists.
using System.Collections.Generic;

namespace Unity.Collections
{
    public static class ListExtensions
    {
        public static void RemoveAtSwapBack<T>(this List<T> list, int index)
        {
            var last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
        }

        public static bool RemoveSwapBack<T>(this List<T> list, T value)
        {
            var index = list.IndexOf(value);
            if (index < 0)
                return false;
            RemoveAtSwapBack(list, index);
            return true;
        }
    }
}
