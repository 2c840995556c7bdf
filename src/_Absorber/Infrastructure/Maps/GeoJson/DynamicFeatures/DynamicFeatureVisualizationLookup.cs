/*
 * Keeps one object pool of visualization strategies per dynamic feature geometry type and hands
 * out pooled strategies on request. The geometry-type-to-prefab map is authored on this
 * ScriptableObject singleton. InitPools must run first: it builds a
 * KillableComponentControllerPool for each map entry. GetVisualizationStrategy then takes a
 * strategy component from the pool for the feature's geometry type and assigns the feature to it.
 * CleanObject, which OnDestroy also calls, disposes every pool and empties the runtime map.
 */
using System;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.Serialization;
using UnityEngine;
using ZLogger;


namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures
{
    [AbsLog]
    public class DynamicFeatureVisualizationLookup : ScriptableObjectSingleton<DynamicFeatureVisualizationLookup>
    {
        /// <summary>
        /// Serialized through Odin and read only by InitPools, which turns each entry into that
        /// geometry type's pool.
        /// </summary>
        [SerializeField]
        [OdinSerialize]
        private System.Collections.Generic.Dictionary<DynamicFeatureGeometryType, GameObject> _prefabLookup = new();

        /// <summary>
        /// Runtime-only map with no serialization attribute, so it is empty until InitPools fills
        /// it and is cleared again by CleanObject.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<DynamicFeatureGeometryType, KillableComponentControllerPool> _poolLookup = new();

        #region Unity Callbacks

        public void OnDestroy()
        {
            CleanObject();
        }

        #endregion

        #region Actions

        public void InitPools()
        {
            // Repeat calls overwrite any existing entry for the same geometry type through the
            // indexer in InitPool.
            foreach ((DynamicFeatureGeometryType geoType, GameObject prefab) in _prefabLookup)
            {
                InitPool(geoType, prefab);
            }
        }

        public BaseFeatureVisualizationStrategy GetVisualizationStrategy(IKillable owner, DynamicFeature feature)
        {
            DynamicFeatureGeometryType geoType = feature.Geometry.GeometryType;

            // The indexer throws KeyNotFoundException if InitPools has not run or the geometry
            // type had no prefab entry.
            BaseFeatureVisualizationStrategy strategy = _poolLookup[geoType].Get<BaseFeatureVisualizationStrategy>(owner);
            strategy.SetFeature(feature);

            return strategy;
        }

        private void InitPool(DynamicFeatureGeometryType geoType, GameObject prefab)
        {
            var pool = new KillableComponentControllerPool(0, prefab);

            _poolLookup[geoType] = pool;
        }

        protected override void CleanObject()
        {
            base.CleanObject();

            // Every pool is disposed before Clear drops the references to it.
            foreach (KillableComponentControllerPool pool in _poolLookup.Values)
            {
                pool.Dispose();
            }

            _poolLookup.Clear();
        }

        #endregion

        #region Utilities

        [NotNull]
        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DynamicFeatureVisualizationLookup>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaces the lazy only if a logger was already created, so a new play session
            // fetches a fresh logger instead of keeping the previous run's.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<DynamicFeatureVisualizationLookup>);
            }
        }

        #endregion
    }
}
