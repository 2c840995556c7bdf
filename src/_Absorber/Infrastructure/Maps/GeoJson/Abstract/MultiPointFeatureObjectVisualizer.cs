/*
 * Draws a MultiPoint feature as one pooled child object per point. CreateVisualization takes an
 * instance from a shared per-prefab pool for each member geometry and tags it with its owner and
 * index. It then hands the instance to the subclass's SetupPointInstance for positioning.
 * KillVisualization returns every instance to its pool and empties the list.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract
{
    
    [AbsLog]
    public abstract class MultiPointFeatureObjectVisualizer : FeatureObjectVisualizer
    {
        /// <summary>
        /// Prefab used for every point. It is also the key that selects which shared pool the
        /// points come from and go back to.
        /// </summary>
        [SerializeField]
        private MultiPointFeatureObjectPointVisualizer pointPrefab = null;

        private MultiPoint _geometry;

        /// <summary>
        /// Instances currently taken from the pool for this feature, in geometry order, so entry i
        /// matches the id passed to Init.
        /// </summary>
        private readonly List<MultiPointFeatureObjectPointVisualizer> _points = new();

        protected override void CreateVisualization(IFeature feature)
        {
            _geometry = feature.Geometry as MultiPoint;
            // Any other geometry type, or a null geometry, only logs an error and leaves no
            // points.
            if(_geometry == null)
            {
                Logger.Error(this, "Attempted to create a MultiPoint visualizer on non MultiPoint data!");
                return;
            }

            for(int i = 0; i < _geometry.NumGeometries; i++)
            {
                var curGeom = _geometry.GetGeometryN(i);
                // The points are tied to this object's kill, and KillVisualization hands them back
                // to the pool, so an UpdateFeature replaces the old set rather than adding to it.
                var newPoint = MultiPointFeatureObjectVisualizerPools.GetInstance(this, pointPrefab);
                _points.Add(newPoint);
                newPoint.Init(this, i);
                // Init runs first, so Owner and Id are already set when the subclass positions the
                // point.
                SetupPointInstance(curGeom, i, newPoint);
            }
        }

        protected abstract void SetupPointInstance(Geometry position, int index, MultiPointFeatureObjectPointVisualizer point);

        protected override void KillVisualization()
        {
            foreach (var point in _points)
                MultiPointFeatureObjectVisualizerPools.Release(pointPrefab, point);
            _points.Clear();
            _geometry = null;
        }

        #region Pool

        private static class MultiPointFeatureObjectVisualizerPools
        {
            /// <summary>
            /// Static, so one pool per prefab is shared by every visualizer of every subclass.
            /// Unlike the logger, it is not reset when play starts again.
            /// </summary>
            private static Dictionary<MultiPointFeatureObjectPointVisualizer, KillableComponentPool<MultiPointFeatureObjectPointVisualizer>> _pools =
                new Dictionary<MultiPointFeatureObjectPointVisualizer, KillableComponentPool<MultiPointFeatureObjectPointVisualizer>>();

            public static MultiPointFeatureObjectPointVisualizer GetInstance(IKillable owner, MultiPointFeatureObjectPointVisualizer prefab)
            {
                // The first request for a prefab creates its pool, and later requests reuse it.
                if (!_pools.ContainsKey(prefab))
                {
                    _pools[prefab] = new KillableComponentPool<MultiPointFeatureObjectPointVisualizer>(10, prefab.gameObject, null, "MultiPointFeatureObjectPointVisualizerInstance", true);
                }

                return _pools[prefab].GetWithReleaseOnKill(owner);
            }

            public static void Release(MultiPointFeatureObjectPointVisualizer prefab, MultiPointFeatureObjectPointVisualizer instance)
            {
                // Assumes the pool exists, which holds for any instance obtained through
                // GetInstance with the same prefab.
                _pools[prefab].Release(instance.gameObject);
            }
        }

        #endregion

        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // supply new logger to lambda if already evaluated
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MultiPointFeatureObjectVisualizer>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MultiPointFeatureObjectVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
