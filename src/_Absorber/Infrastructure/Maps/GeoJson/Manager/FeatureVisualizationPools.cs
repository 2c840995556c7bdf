/*
 * Holds one object pool per PrefabMap entry of FeatureVisualizationMapper, keyed by the same
 * string, and hands out and takes back FeatureObjectVisualizer components. Each visualizer handed
 * out is stamped with its key so Release can route it back. Dispose tears down every pool and
 * empties the map, after which every GetVisualization call throws.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using NetTopologySuite.Geometries;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    
    [AbsLog(LogFilePath)]
    public partial class FeatureVisualizationPools : IDisposable
    {
        private const int PrewarmAmount = 50;

        private readonly Dictionary<string, MonoBehaviourPool> _behaviourPools = new();

        /// <summary>
        /// The mapper is read only here, so entries added to PrefabMap afterwards get no pool. Each
        /// pool receives PrewarmAmount (50) as its first argument.
        /// </summary>
        public FeatureVisualizationPools()
        {
            foreach (var poolPair in FeatureVisualizationMapper.Instance.PrefabMap)
            {
                var pool = new MonoBehaviourPool(PrewarmAmount, poolPair.Value.gameObject, null, poolPair.Key);
                _behaviourPools.Add(poolPair.Key, pool);
            }
        }

        public bool HasPrefabForTag(string tag) => _behaviourPools.ContainsKey(tag);
        public FeatureObjectVisualizer GetVisualization<T>() where T : Geometry => GetVisualization(typeof(T));
        public FeatureObjectVisualizer GetVisualization(string type)
        {
            // An unknown key is logged and throws ArgumentException rather than returning null.
            if (!_behaviourPools.TryGetValue(type, out var pool))
            {
                Logger.ZLogError($"No pool associated with {type}");
                throw new ArgumentException();
            }

            if (pool.Get().TryGetComponent(out FeatureObjectVisualizer visualizer))
            {
                // Recording the key here is what lets Release find the right pool later.
                visualizer.SetFeatureKey(type);
                return visualizer;
            }

            Logger.ZLogError($"Prefabs associated with {type} do not have a FeatureObjectVisualizer script on them!");
            throw new InvalidCastException();

        }

        /// <summary>
        /// Uses Type.Name, so namespaces are ignored and map keys must be bare class names.
        /// </summary>
        public FeatureObjectVisualizer GetVisualization(Type type) => GetVisualization(type.Name);

        public void Release(FeatureObjectVisualizer obj)
        {
            // An object with an unknown key is logged and left alone: it is neither killed nor
            // returned to any pool.
            if (!_behaviourPools.TryGetValue(obj.FeaturePoolKey, out var pool))
            {
                Logger.ZLogError($"Could not release GO {obj}. Type not in dictionary");
                return;
            }
            
            // KillFeature runs before the GameObject goes back to its pool.
            obj.KillFeature();
            pool.Release(obj.gameObject);
        }

        public void Dispose()
        {
            foreach (var behaviourPool in _behaviourPools.Values)
            {
                behaviourPool.Dispose();
            }
            _behaviourPools.Clear();
        }

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureVisualizationPools>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureVisualizationPools>());
            }
        }
        #endregion
    }
}
