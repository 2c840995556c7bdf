// Stand-in for Unity's UnityEngine.Pool.LinkedPool (core module): a pool with the same behaviour as ObjectPool.
using System;

namespace UnityEngine.Pool
{
    public class LinkedPool<T> : IDisposable, IObjectPool<T> where T : class
    {
        readonly ObjectPool<T> m_Pool;

        public LinkedPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int maxSize = 10000)
        {
            m_Pool = new ObjectPool<T>(createFunc, actionOnGet, actionOnRelease, actionOnDestroy, collectionCheck, 10, maxSize);
        }

        public int CountInactive => m_Pool.CountInactive;
        public T Get() => m_Pool.Get();
        public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);
        public void Release(T item) => m_Pool.Release(item);
        public void Clear() => m_Pool.Clear();
        public void Dispose() => Clear();
    }
}
