/*
 * A ScriptableObject singleton that sets up the AbsorberModel pools before the first scene loads.
 * Init resolves the skeleton prefab, loading it from Resources when the serialized field is empty.
 * It then builds a fallback component pool and a per-ModelData pool set. Model requests go through
 * TryGetAbsorberModel, which hands them on to that per-ModelData set.
 */
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using UnityEngine;

namespace _Absorber.Infrastructure.Pools
{
    [CreateAssetMenu(fileName = "AbsorberModelPool", menuName = "ScriptableObjects/Pools/AbsorberModelPool")]
    public class AbsorberModelPool : ScriptableObjectSingleton<AbsorberModelPool>
    {
        [SerializeField]
        private GameObject modelSkeleton;
        private AbsorberModelVisualPools _modelPools;
        private KillableComponentPool<AbsorberModel> _fallbackPool;

        private const int PrewarmAmount = 20;
        

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void StartOnLoad()
        {
            // Runs before any scene loads, so the pools exist before scene objects ask for models.
            Instance.Init();
        }

        private void Init()
        {
            if (modelSkeleton == null)
            {
                // Used only when the serialized field has no prefab assigned.
                modelSkeleton = Resources.Load<GameObject>("AbsorberModelSkeleton");
            }
            _fallbackPool = new KillableComponentPool<AbsorberModel>(200, modelSkeleton, null, "FallbackModel");
            _modelPools = new AbsorberModelVisualPools();
        }

        public void PrewarmModelData(ModelData modelData)
        {
        }

        /// <summary>
        /// Hands out a model of modelData's own pool, initialised for that model data.
        /// </summary>
        public bool TryGetAbsorberModel(ModelData modelData, IKillable owner, out AbsorberModel poolItem)
        {
            // The pool set creates a pool for unseen model data on demand. It returns false when
            // the pooled object has no AbsorberModel.
            return _modelPools.GetPoolItem(modelData, owner, out poolItem);
        }
    }
}
