/*
 * Picks and populates a pooled visualizer for a NetTopologySuite feature, and returns visualizers
 * to their pools. All factory instances share one FeatureVisualizationPools, built on first use. A
 * feature's custom tag selects the pool when a prefab exists for that tag; otherwise the
 * geometry's runtime type name does.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [AbsLog(LogFilePath)]
    public partial class FeatureVisualizationFactory
    {
        private static readonly Lazy<FeatureVisualizationPools> LazyPools
            = new Lazy<FeatureVisualizationPools>(() => new FeatureVisualizationPools());

        private static FeatureVisualizationPools Pools => LazyPools.Value;
        
        public FeatureObjectVisualizer BuildFeature(NetTopologySuite.Features.IFeature feature)
        {
            // A null feature returns null without touching the pools.
            if (feature is null) return null;

            FeatureObjectVisualizer visual = null;
            if (feature.TryGetCustomTag(out var tag))
            {
                if (Pools.HasPrefabForTag(tag))
                    visual = Pools.GetVisualization(tag);
            }
            
            if (visual == null)
            {
                // The key is the bare class name, so a Point geometry maps to "Point"; if there is
                // no pool for it, GetVisualization throws ArgumentException.
                var geometryType = feature.Geometry.GetType();
                visual = Pools.GetVisualization(geometryType);
            }
            
            visual.BuildFeature(feature);
            
            return visual;
        }


        /// <summary>
        /// The visualizer is matched to its pool by the key recorded when it was handed out.
        /// </summary>
        public void ReleaseFeatureVisualizer(FeatureObjectVisualizer visuals)
        {
            Pools.Release(visuals);
        }
        
        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureVisualizationFactory>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureVisualizationFactory>());
            }
        }
        #endregion
    }
}
