/*
 * Keeps one pool per ModelData, all built from a shared skeleton prefab that is loaded from
 * Resources before the first scene. A pool is created ahead of time by PrewarmModelData or lazily
 * by GetPoolItem. Every object a pool creates is initialised with that pool's ModelData, so
 * objects it hands out already carry their model data. ReturnPoolItem needs the ModelData the item
 * was taken with to find its pool. Dispose disposes every pool and empties the map.
 */
using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Pools
{
    [AbsLog]
    public class AbsorberModelVisualPools : IDisposable
    {
        /// <summary>
        /// With zero, pools start empty and objects are created only as they are requested.
        /// </summary>
        private const int PrewarmAmount = 0;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void StartOnLoad()
        {
            // Static, so every pool this class creates shares the same skeleton prefab.
            _modelSkeleton = Resources.Load<GameObject>("AbsorberModelSkeleton");
        }
        
        public void PrewarmModelData(ModelData modelData)
        {
            // An existing pool for this model data is left as is, so repeated prewarms do nothing.
            if (_modelPools.TryGetValue(modelData, out _))
            {
                return;
            }

            _modelPools[modelData] = new AbsorberModelKillablePool(modelData, PrewarmAmount, _modelSkeleton, null,
                $"AbsModel {modelData.visual.AssetReference}");
        }

        public bool GetPoolItem(ModelData modelData, IKillable owner, out AbsorberModel poolItem)
        {
            if (!_modelPools.TryGetValue(modelData, out var pool))
            {
                // The first request for a model data creates its pool; the pooled objects' name
                // includes the visual's asset reference.
                _modelPools[modelData] = pool = new AbsorberModelKillablePool(modelData, PrewarmAmount, _modelSkeleton,
                    null, $"AbsModel {modelData.visual.AssetReference}");
            }

            // The owner is passed through to the pool. poolItem is null and the result is false
            // when the object lacks an AbsorberModel.
            var obj = pool.Get(owner);
            poolItem = obj.GetComponent<AbsorberModel>();
            return (poolItem != null);
        }

        public void ReturnPoolItem(ModelData modelData, AbsorberModel poolItem)
        {
            // Model data with no pool means no pool here owns the item, so it is left untouched.
            if (!_modelPools.TryGetValue(modelData, out var pool))
            {
                return;
            }

            pool.Release(poolItem.gameObject);
        }

        public void Dispose()
        {
            foreach (var pool in _modelPools.Values)
            {
                pool.Dispose();
            }

            // After clearing, a later GetPoolItem starts new pools from scratch.
            _modelPools.Clear();
        }
        
        private readonly Dictionary<ModelData, AbsorberModelKillablePool> _modelPools =
            new Dictionary<ModelData, AbsorberModelKillablePool>();
        
        private static GameObject _modelSkeleton= null;
        /// <summary>
        /// Pool specialisation that initialises each newly created object with the ModelData it was
        /// constructed for.
        /// </summary>
        private sealed class AbsorberModelKillablePool : KillableComponentControllerPool
        {
            private readonly ModelData _modelData;

            public AbsorberModelKillablePool(ModelData modelData, int initialSize, GameObject prefab,
                Transform parent = null, string objectName = "Pool Object", bool hideObjects = true) : base(0, prefab,
                parent, objectName, hideObjects)
            {
                _modelData = modelData;

                // Prewarming happens here rather than in the base constructor, which gets 0.
                // CreateNewObject reads _modelData, and that field is only set after the base
                // constructor returns.
                var preWarmObjects = new List<GameObject>();
                // All objects are created first and then released into the pool; for example,
                // initialSize 3 leaves three objects ready for Get.
                for (int i = 0; i < initialSize; i++)
                {
                    preWarmObjects.Add(CreateNewObject());
                }

                foreach (GameObject preWarmObject in preWarmObjects)
                {
                    Release(preWarmObject);
                }
            }

            protected override GameObject CreateNewObject()
            {
                var obj = base.CreateNewObject();
                obj.GetComponent<AbsorberModel>().Initialize(_modelData);
                return obj;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at the start of each play session. If the logger was created in an earlier
            // session, the lazy is replaced so a new logger is fetched on next use.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsorberModelVisualPools>());
        }

        static Lazy<ILogger> _loggerLazy =
            new Lazy<ILogger>(() => ZLog.GetLogger<AbsorberModelVisualPools>());

        static ILogger Logger => _loggerLazy.Value;
    }
}
