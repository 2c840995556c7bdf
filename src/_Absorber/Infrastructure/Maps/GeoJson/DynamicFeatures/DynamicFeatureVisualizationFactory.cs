/*
 * Creates and recycles feature visualizers through one component pool. A visualizer is taken from
 * the pool and built for a feature. When it comes back it is torn down before its game object
 * returns to the pool. The manager calls InitPools from Awake; it forces the lazily created pool
 * into existence and initialises the pools of the visualization lookup singleton.
 */
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Singleton;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using _Absorber.Core.Maps.Features.Network;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures
{
    [AbsLog]
    public class DynamicFeatureVisualizationFactory
    {
        private readonly Lazy<MonoBehaviourComponentPool<DynamicFeatureVisualizer>>
            _lazyPool = new(() => new MonoBehaviourComponentPool<DynamicFeatureVisualizer>());

        private MonoBehaviourComponentPool<DynamicFeatureVisualizer> Pool => _lazyPool.Value;

        public void InitPools()
        {
            if (!_lazyPool.IsValueCreated)
            {
                _ = _lazyPool.Value;
            }

            DynamicFeatureVisualizationLookup.Instance.InitPools();
        }

        public DynamicFeatureVisualizer GetVisualizer(DynamicFeature feature)
        {
            DynamicFeatureVisualizer visualizer = Pool.GetByType();
            visualizer.BuildFeature(feature);

            return visualizer;
        }

        public void ReturnVisualizer(DynamicFeatureVisualizer visualizer)
        {
            // KillFeature runs before release, so a pooled object holds no built feature when it
            // is handed out again.
            visualizer.KillFeature();
            Pool.Release(visualizer.gameObject);
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DynamicFeatureVisualizationFactory>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DynamicFeatureVisualizationFactory>);
            }
        }
    }
}
