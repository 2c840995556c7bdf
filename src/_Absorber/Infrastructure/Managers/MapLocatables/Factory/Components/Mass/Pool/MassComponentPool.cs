/*
 * Keeps a Unity ObjectPool of copies of one serialized GPUInstancerPrefab. The pool is built on
 * first access to Pool, or again by Init, with the same serialized settings. CleanUp and OnDestroy
 * dispose it, and disposal runs OnDestroyPoolObject for the items the pool is holding. The take
 * and return hooks are empty, so items keep whatever state they had when they were released.
 */
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using GPUInstancer;
using UnityEngine;
using UnityEngine.Pool;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Mass.Pool
{
    public class MassComponentPool : AbsorberManager<MassComponentPool>, ISessionComponent
    {
        [SerializeField]
        private GPUInstancerPrefab _prefab;

        private ObjectPool<GPUInstancerPrefab> _pool;

        public ObjectPool<GPUInstancerPrefab> Pool
        {
            get
            {
                // Built on first access only if Init has not already made one; the starting size
                // is the list capacity and does not create items in advance, while the max size
                // caps how many released items are kept.
                _pool ??= new ObjectPool<GPUInstancerPrefab>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool,
                    OnDestroyPoolObject, _collectionChecks, _startingPoolSize, _maxPoolSize);

                return _pool;
            }
        }

        public void OnDestroy()
        {
            _pool?.Dispose();
        }

        private GPUInstancerPrefab CreatePooledItem()
        {
            GPUInstancerPrefab go = Instantiate(_prefab);

            return go;
        }

        private void OnTakeFromPool(GPUInstancerPrefab obj)
        {
        }

        private void OnReturnedToPool(GPUInstancerPrefab obj)
        {
        }

        private void OnDestroyPoolObject(GPUInstancerPrefab obj)
        {
            // Destroys the whole instantiated GameObject, not only the prefab component.
            Destroy(obj.gameObject);
        }

        #region SessionComponent:

        /// <summary>
        /// With collection checks on, the pool throws when an item already in the pool is released
        /// again.
        /// </summary>
        [SerializeField] private bool _collectionChecks = true;
        [SerializeField] private int _maxPoolSize = 100;
        [SerializeField] private int _startingPoolSize = 10;

        public void Init()
        {
            _pool = new ObjectPool<GPUInstancerPrefab>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool,
                OnDestroyPoolObject, _collectionChecks, _startingPoolSize, _maxPoolSize);
        }

        public void CleanUp()
        {
            _pool?.Dispose();
        }

        #endregion
    }
}
