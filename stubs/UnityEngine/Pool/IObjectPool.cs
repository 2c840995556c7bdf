// Stand-in for Unity's UnityEngine.Pool.IObjectPool (core module): the pool contract.
namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }

        T Get();

        PooledObject<T> Get(out T v);

        void Release(T element);

        void Clear();
    }
}
