/*
 * Holds the editor visuals for feature geometry types: a serialized map from geometry type to
 * point and midpoint visualizer prefabs, and a map from geometry type to sprite. It also keeps one
 * object pool per visualizer prefab. Callers look up a prefab, take an instance through
 * GetVisualizerFromPool, and hand it back through ReturnVisualiserToPool with the same prefab,
 * because that prefab is the key that finds the pool. CleanObject disposes every pool and empties
 * the table, so pools are rebuilt on the next request.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Settings;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities
{
    [CreateAssetMenu(fileName = "newFeatureObjectEditVisuals", menuName = "Scriptable Objects/FeatureObjectEditVisuals")]
    [AbsLog]
    public class FeatureObjectEditVisuals : ScriptableObjectSingleton<FeatureObjectEditVisuals>
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<FeatureObjectEditVisuals>());

        /// <summary>
        /// Serialized as a dictionary, which plain Unity serialization does not support, so the
        /// asset relies on the Odin serialization it imports.
        /// </summary>
        [SerializeField]
        private Dictionary<DynamicFeatureGeometryType, GeometryVisualizerPrefabs> _visualLookup = new();

        /// <summary>
        /// Not serialized and built lazily at runtime, keyed by prefab instance, so each distinct
        /// prefab gets its own pool.
        /// </summary>
        private readonly Dictionary<GeometryEntryVisualizer, KillableComponentControllerPool> _poolLookup = new();

        [SerializeField]
        private Dictionary<DynamicFeatureGeometryType, Sprite> _spriteLookup = new();

        /// <summary>
        /// Indexes directly, so a geometry type with no entry throws KeyNotFoundException instead
        /// of returning a default.
        /// </summary>
        public GeometryVisualizerPrefabs GetVisualizerPrefabs(DynamicFeatureGeometryType geometry) => _visualLookup[geometry];

        public GeometryEntryVisualizer GetVisualizerFromPool(IKillable owner, GeometryEntryVisualizer prefab)
        {
            if (!_poolLookup.ContainsKey(prefab))
            {
                // The first request for a prefab creates its pool, named after the prefab; later
                // requests reuse it.
                _poolLookup[prefab] = new(10, prefab.gameObject, null, prefab.name);
            }

            GeometryEntryVisualizer geo = _poolLookup[prefab].Get<GeometryEntryVisualizer>(owner);
            if(geo != null)
                return geo;

            return null;
        }

        public void ReturnVisualiserToPool(IKillable owner, GeometryEntryVisualizer prefab, GeometryEntryVisualizer instance)
        {
            // An unknown prefab means no pool was ever made for it, so the error is logged and the
            // instance is left as it is.
            if (!_poolLookup.TryGetValue(prefab, out var pool))
            {
                Logger.Error(this, "Tried to return an object to a pool that doesn't exist!");
                return;
            }
            
            pool.Release(instance.gameObject);
        }

        public bool TryGetFeatureTypeSprite(DynamicFeatureGeometryType geometryType, out Sprite sprite)
        {
            return _spriteLookup.TryGetValue(geometryType, out sprite);
        }

        [System.Serializable]
        public struct GeometryVisualizerPrefabs
        {
            public GeometryEntryVisualizer pointVisualizer;
            public GeometryEntryVisualizer midpointVisualizer;
        }
        
        public void OnDestroy()
        {
            CleanObject();
        }

        /// <summary>
        /// Runs before scene load on each play start, so a logger cached from an earlier session is
        /// replaced with a fresh lazy one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<FeatureObjectEditVisuals>());
            }
        }

        private static ILogger Logger => _loggerLazy.Value;

        protected override void CleanObject()
        {
            base.CleanObject();
            // Pools are disposed before the table is cleared, so no pool is dropped without being
            // disposed.
            foreach (KillableComponentControllerPool pool in _poolLookup.Values)
            {
                pool.Dispose();
            }
            _poolLookup.Clear();
        }
    }
}
