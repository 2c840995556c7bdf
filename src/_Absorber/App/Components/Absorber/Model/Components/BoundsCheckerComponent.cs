/*
 * Gives each locatable a FactoryBoundsChecker taken from a pool owned by this asset. All
 * locatables created from this asset share that pool. It is built lazily on the first
 * InitComponent, under a new container GameObject, and prewarmed with prewarmCount instances. The
 * pool is disposed when the asset is destroyed. The checker is registered at once, while its
 * asynchronous initialisation keeps running in the background.
 */
using System;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.Utility;
using UnityEngine;
using ZLogger;

using _Absorber.Core.Extensions.Logging;

// ReSharper disable Unity.NoNullPropagation

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "BoundsChecker", menuName = "ScriptableObjects/Factory/Components/BoundsChecker", order = 1)]
    [AbsLog]
    public class BoundsCheckerComponent : MapLocatableComponent
    {
        [SerializeField] private FactoryBoundsChecker boundsCheckerPrefab;
        [SerializeField] private int prewarmCount = 500;

        private KillableComponentControllerPool _pool;
        private Transform _poolOwner;

        /// <summary>
        /// Clearing the field after disposal lets a later InitComponent build a new pool.
        /// </summary>
        private void OnDestroy()
        {
            _pool?.Dispose();
            _pool = null;
        }

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            InitPool();
            // The pool stays null only when neither the serialized prefab nor the backup resource
            // could be loaded.
            if (_pool == null)
            {
                Logger.Error(this, $"Could not setup pool from component {this.name}");
                return;
            }
            
            var boundsChecker = _pool.Get<FactoryBoundsChecker>(mapLocatable);
            // InitAsync is fire-and-forget, so the checker is registered before its initialisation
            // finishes.
            boundsChecker.InitAsync(mapLocatable).Forget();
            mapLocatable.RegisterMapLocatableComponent(boundsChecker, false);
        }

        private void InitPool()
        {
            // When no prefab is assigned, the "BackupBoundsChecker" resource is loaded instead.
            // The warning is logged even if that load succeeds.
            if (boundsCheckerPrefab == null)
            {
                boundsCheckerPrefab = Resources.Load<FactoryBoundsChecker>("BackupBoundsChecker");
                Logger.ZLogWarning(
                    $"Failed to load catalog item for bounds checker. Loading backup bounds checker" );
            }
            
            // An existing pool is reused, so the prefab and prewarm count are read only once per
            // pool.
            if(_pool != null || boundsCheckerPrefab == null) return; 
            
            // Unity's null comparison is true for a destroyed container as well, so a destroyed
            // container is recreated here.
            if(_poolOwner == null) { _poolOwner=new GameObject(this.name + " PoolContainer").transform; }
            _pool ??= new KillableComponentControllerPool(prewarmCount, boundsCheckerPrefab.gameObject, _poolOwner, "FactoryPooledBoundsChecker");
        }

        #region Logger
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<BoundsCheckerComponent>());
        private static Microsoft.Extensions.Logging.ILogger Logger
        {
            get => _loggerLazy.Value;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<BoundsCheckerComponent>());
            }
        }
        #endregion
    }
}
