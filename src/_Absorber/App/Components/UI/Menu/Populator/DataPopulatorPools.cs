/*
 * Pools menu instances by prefab. Each prefab gets its own ObjectPool, created on first request;
 * instances are activated when taken and deactivated when returned. Two lookups record which pool
 * issued each instance and which Behaviour belongs to each GameObject, so callers can return an
 * item by its GameObject alone. Dispose returns every outstanding instance before disposing the
 * pools, so that they are destroyed too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Pool;
using ZLogger;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    [AbsLog]
    public class DataPopulatorPools : IDisposable
    {
        private readonly Dictionary<Behaviour, BehaviourPool> _prefabToPool = new ();
        /// <summary>
        /// Records which pool issued each instance, so that a return goes back to the right pool.
        /// </summary>
        private readonly Dictionary<Behaviour, BehaviourPool> _instanceToPool = new ();
        /// <summary>
        /// Maps a GameObject back to its pooled Behaviour, because callers return items by
        /// GameObject.
        /// </summary>
        private readonly Dictionary<GameObject, Behaviour> _instanceToObjectLookup = new ();

        public Behaviour GetContentItem(IContentItemCreationArguments creationArguments)
        {
            var behaviourPrefab = creationArguments.Prefab.Behaviour;
            if (!_prefabToPool.TryGetValue(behaviourPrefab, out var pool))
            {
                pool = new BehaviourPool(creationArguments.Prefab.Behaviour);
                _prefabToPool[behaviourPrefab] = pool;
            }
            
            var instance = pool.GetInstance();
            
            _instanceToPool[instance] = pool;
            _instanceToObjectLookup[instance.gameObject] = instance;
            return instance;
        }

        /// <summary>
        /// An untracked GameObject is logged and left alone. Removing both entries afterwards means
        /// a second return of the same object hits the untracked branch instead of releasing it
        /// twice.
        /// </summary>
        public void ReturnContentItem(GameObject item)
        {
            if (!_instanceToObjectLookup.TryGetValue(item, out var objectRegistered))
            {
                Logger.ZLogError($"Object could not be returned to pool as it was not tracked!");
                return;
            }
        
            _instanceToPool[objectRegistered].ReturnInstance(objectRegistered);
            _instanceToPool.Remove(objectRegistered);
            _instanceToObjectLookup.Remove(item);
        }

        /// <summary>
        /// Iterates over a copy of the keys because ReturnContentItem removes entries from the
        /// lookup.
        /// </summary>
        public void Dispose()
        {
            foreach (var go in _instanceToObjectLookup.Keys.ToList())
                ReturnContentItem(go);
            _instanceToObjectLookup.Clear();
            
            foreach (var pool in _prefabToPool.Values)
                pool.Dispose();
            _prefabToPool.Clear();
            
            _instanceToPool.Clear();
        }

        /// <summary>
        /// Clears all object pools, destroys instances.
        /// </summary>
        public void ClearPools()
        {
            // Destroys only the inactive instances held in each pool. The pools and the tracking
            // maps stay usable.
            foreach (var pool in _prefabToPool.Values)
                pool.Clear();
        }

        private class BehaviourPool : IDisposable
        {
            private readonly ObjectPool<Behaviour> _pool;
            private readonly Behaviour _behaviourTemplate;
            public BehaviourPool(Behaviour behaviourTemplate)
            {
                _behaviourTemplate = behaviourTemplate;
                // Collection checking makes the pool reject an instance that is already in it. The
                // default capacity sizes the internal storage but creates no instances ahead of
                // time.
                _pool = new ObjectPool<Behaviour>(
                    CreateFunc,
                    GetFunc,
                    ReleaseFunc,
                    DestroyFunc,
                    true,
                    defaultCapacity: 200);
            }

            public Behaviour GetInstance()
            {
                return _pool.Get();
            }

            public void ReturnInstance(Behaviour behaviour)
            {
                _pool.Release(behaviour);
            }

            private void DestroyFunc(Behaviour behaviour)
            {
                UnityEngine.Object.Destroy(behaviour.gameObject);
            }

            private void ReleaseFunc(Behaviour behaviour)
            {
                behaviour.gameObject.SetActive(false);
            }

            private void GetFunc(Behaviour behaviour)
            {
                behaviour.gameObject.SetActive(true);
            }

            private Behaviour CreateFunc()
            {
                // Instantiating a component clones its whole GameObject and returns the clone's
                // matching component.
                return UnityEngine.Object.Instantiate(_behaviourTemplate);
            }

            public void Dispose()
            {
                _pool.Dispose();
            }

            public void Clear()
            {
                _pool.Clear();
            }
        }
        
        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<DataPopulatorPools>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<DataPopulatorPools>());
        }
    }
}
