/*
 * Pools GameObjects carrying component T and loads the given Addressable asset under each object
 * through an AddressableContentLoader. Get hands out a component without tracking an owner.
 * GetWithReleaseOnKill also files the component under an IKillable owner and subscribes to its
 * OnKill, so killing the owner releases every component it still holds. Release detaches the
 * object, drops it from every owner's set, returns it to the inner pool and calls KillableDestroy
 * on its IKillableComponents. Each hand-out also starts the async initialisation of those
 * components.
 */
using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Core.Extensions.Killable;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using ZLogger;

namespace _Absorber.Infrastructure.Pools
{
    
    /// <summary>
    /// A generic pool of Addressable objects that attach a single component (T)
    /// </summary>
    /// <typeparam name="T">The Component Type this Pool's GameObject should have attached</typeparam>
    [AbsLog]
    public class AddressablesPool<T>: IDisposable where T : Component
    {
        private readonly MonoBehaviourComponentPool<T> _pool;
        private readonly AssetReference _assetReference;

        /// <summary>
        /// Maps each owner to the components it currently holds. An owner's entry and its OnKill
        /// subscription are added together in GetWithReleaseOnKill and removed together in
        /// OnOwnerKilled.
        /// </summary>
        private readonly Dictionary<IKillable, HashSet<T>> _killableToComponentLookup =
            new Dictionary<IKillable, HashSet<T>>();
        
        public AddressablesPool(AssetReference assetReference)
        {
            _pool = new MonoBehaviourComponentPool<T>(0);
            _assetReference = assetReference;
            
        }

        public T Get()
        {
            var gObj = _pool.Get();
            // Logs and returns null when the pooled object has no T.
            if (!gObj.TryGetComponent(out T t))
            {
                Logger.ZLogError($"Failed to find component {typeof(T)} on created object");
                return null;
            }

            LoadContent(gObj);
            InitializeKillableComponents(t);
            return t;
        }
        
        private void LoadContent(GameObject obj)
        {
            var addressableLoader = obj.GetComponent<AddressableContentLoader>();
            // A loader already on the object means its content was requested on an earlier
            // hand-out, so it is not requested again.
            if (addressableLoader)
            {
                return;
            }

            addressableLoader = obj.AddComponent<AddressableContentLoader>();
            
            addressableLoader.LoadContent(_assetReference, obj.transform);
        }

        public T GetWithReleaseOnKill(IKillable owner)
        {
            // A null owner is rejected before anything is taken from the pool.
            if (owner == null)
            {
                Logger.ZLogError($"Attempted to get a killable with a null owner!");
                throw new ArgumentNullException(nameof(owner), "Killable owner was null");
            }
            
            var obj = _pool.GetByType();
            LoadContent(obj.gameObject);
            InitializeKillableComponents(obj);

            // Subscribes only on an owner's first request; later requests from the same owner just
            // add to its set.
            if (!_killableToComponentLookup.TryGetValue(owner, out _))
            {
                owner.OnKill += OnOwnerKilled;
                _killableToComponentLookup[owner] = new HashSet<T>();
            }
            
            _killableToComponentLookup[owner].Add(obj);

            return obj;
        }
        
        public void Release(GameObject obj)
        {
            // Unparents the object so it no longer follows its former parent while pooled.
            obj.transform.parent = null;
            if (obj.TryGetComponent(out T tracked))
            {
                // Removing the object from every owner's set stops a later kill of that owner from
                // releasing it a second time.
                foreach (var set in _killableToComponentLookup.Values)
                {
                    set.Remove(tracked);
                }
            }
            _pool.Release(obj);
            // Once the object is back in the pool, each IKillableComponent on it or its children
            // is torn down.
            obj.GetComponentsInChildren<IKillableComponent>().ForEach(killable =>
            {
                killable.KillableDestroy();
            });
        }

        private void OnOwnerKilled(IKillable owner)
        {
            var components = _killableToComponentLookup[owner];
            // The owner's entry is removed first because Release removes the object from every set
            // still in the dictionary. If this set were still there, it would be changed while the
            // loop below enumerates it.
            _killableToComponentLookup.Remove(owner);
            owner.OnKill -= OnOwnerKilled;
            foreach (var comp in components)
            {
                Release(comp.gameObject);
            }
        }


        private void InitializeKillableComponents(T obj)
        {
            // Forget handles any thrown exceptions or will report if it's not completed
            obj.GetComponentsInChildren<IKillableComponent>().InitializeKillableComponents().Forget();
        }
        
        public void Dispose()
        {
            _pool.Dispose();
        }

        static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AddressablesPool<T>>());

        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AddressablesPool<T>>());
        }
    }
}
