// Stand-in for Unity's UnityEngine.Pool collection pools (core module): CollectionPool, ListPool, HashSetPool, DictionaryPool, GenericPool, UnsafeGenericPool.
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        internal static readonly ObjectPool<TCollection> s_Pool = new ObjectPool<TCollection>(() => new TCollection(), null, l => l.Clear());

        public static TCollection Get() => s_Pool.Get();

        public static PooledObject<TCollection> Get(out TCollection value) => s_Pool.Get(out value);

        public static void Release(TCollection toRelease) => s_Pool.Release(toRelease);
    }

    public class ListPool<T> : CollectionPool<List<T>, T>
    {
    }

    public class HashSetPool<T> : CollectionPool<HashSet<T>, T>
    {
    }

    public class DictionaryPool<TKey, TValue> : CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>>
    {
    }

    public class GenericPool<T> where T : class, new()
    {
        internal static readonly ObjectPool<T> s_Pool = new ObjectPool<T>(() => new T());

        public static T Get() => s_Pool.Get();

        public static PooledObject<T> Get(out T value) => s_Pool.Get(out value);

        public static void Release(T toRelease) => s_Pool.Release(toRelease);
    }

    public static class UnsafeGenericPool<T> where T : class, new()
    {
        internal static readonly ObjectPool<T> s_Pool = new ObjectPool<T>(() => new T(), null, null, null, false);

        public static T Get() => s_Pool.Get();

        public static PooledObject<T> Get(out T value) => s_Pool.Get(out value);

        public static void Release(T toRelease) => s_Pool.Release(toRelease);
    }
}
