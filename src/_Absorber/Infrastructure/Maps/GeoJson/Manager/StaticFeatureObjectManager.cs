/*
 * Keeps static map feature visualizations in step for each named layer, creating them through a
 * FeatureVisualizationFactory and releasing them back to it. The factory is only created after the
 * active map reports loaded, so builds requested before then yield null. Visualizers are tracked
 * in a dictionary from layer to feature. MaintainFeatureWindow compares a layer's tracked features
 * against a new window, while BuildFeatureCollection and KillCollection add and remove explicit
 * sets. CenterMapToFeatureCollection works separately: it computes a bounding box and a zoom level
 * for a feature set and asks the networked map to move there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using NetTopologySuite.Features;
using ZLinq;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [AbsLog]
    public class StaticFeatureObjectManager : AbsorberManager<StaticFeatureObjectManager>, ISessionComponent
    {
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<StaticFeatureObjectManager>);

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Maps a layer name to each feature and its visualizer. Entries are removed by the
        /// visualizer's FeatureObject, so a visualizer is only untracked when that property matches
        /// the key it was stored under.
        /// </summary>
        private readonly Dictionary<string, Dictionary<IFeature, FeatureObjectVisualizer>> _activeVisualizations = new();
        private readonly FeatureObjectComparer _comparer = new();
        private FeatureVisualizationFactory _factory;

        /// <summary>
        /// Zoom bounds for centering: 18 is the starting tile level and 14 the lowest the search
        /// goes. MidTileZoom is used as a tile-count threshold, not as a level.
        /// </summary>
        private const int MinTileZoom = 14;
        private const int MidTileZoom = 16;
        private const int MaxTileZoom = 18;
        /// <summary>
        /// Used in place of a null window, so every tracked feature in the layer is treated as
        /// missing and killed.
        /// </summary>
        private static readonly Collection<IFeature> EmptyCollection = new();

        /// <summary>
        /// Re-creates the lazy logger at subsystem registration if it was already resolved, so
        /// statics carried between play sessions don't keep an old logger.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<StaticFeatureObjectManager>);
            }
        }

        public void Init()
        {
            // Runs without being awaited and is cancelled by the component's destroy token, so the
            // factory is never created if the component is destroyed before the map loads.
            InitAsync(destroyCancellationToken).Forget();
        }

        public void CleanUp()
        {
            // Keys and values are copied with ToList because KillFeature removes entries from
            // these dictionaries while the loops run.
            foreach (var layer in _activeVisualizations.Keys.ToList())
            {
                foreach (var feature in _activeVisualizations[layer].Values.ToList())
                {
                    KillFeature(layer, feature);
                }
            }
            _activeVisualizations.Clear();
        }

        private async UniTaskVoid InitAsync(CancellationToken token)
        {
            await UniTask.WaitUntil(() => ActiveMap.ActiveMap.IsValidAndLoaded, cancellationToken: token);
            _factory = new FeatureVisualizationFactory();
        }
        
        public void MaintainFeatureWindow(string layer, IList<IFeature> windowCollection)
        {
            // A layer first seen here gets the structural comparer, so features are matched by
            // geometry and attribute count rather than by reference.
            if (!_activeVisualizations.ContainsKey(layer))
            {
                _activeVisualizations[layer] = new Dictionary<IFeature, FeatureObjectVisualizer>(_comparer);
            }
            windowCollection ??= EmptyCollection;
            var activeCollection = _activeVisualizations[layer].Keys;
            // Both set differences are copied into pooled arrays before any removal, because
            // killing features edits the Keys being compared; the using statements return the
            // rented arrays. Example: tracked {A,B} and window {B,C} kill A and build C.
            using var missingFeatures = activeCollection.AsValueEnumerable().Except(windowCollection.AsValueEnumerable(), _comparer).ToArrayPool();
            using var newFeatures = windowCollection.AsValueEnumerable().Except(activeCollection.AsValueEnumerable(), _comparer).ToArrayPool();
            
            foreach (var feature in missingFeatures.Span)
            {
                KillFeature(layer, _activeVisualizations[layer][feature]);
            }
            
            foreach (var feature in newFeatures.Span)
            {
                // BuildFeature returns null until the factory exists, so features that arrive
                // before the map loads stay untracked and show up as new again on the next window.
                BuildFeature(layer, feature);
            }
        }

        public List<FeatureObjectVisualizer> BuildFeatureCollection(string layer, FeatureCollection collection)
        {
            var outputVisualizers = new List<FeatureObjectVisualizer>();
            // Each feature is built on its own: an exception is logged and the rest of the
            // collection still builds, and null results are left out of the returned list.
            foreach (var feature in collection)
            {
                try
                {
                    var visualizer = BuildFeature(layer,  feature);
                    if (visualizer != null)
                    {
                        outputVisualizers.Add(visualizer);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(this, $"Exception building features: {e}");
                }
            }

            return outputVisualizers;
        }

        private FeatureObjectVisualizer BuildFeature(string layer, IFeature feature)
        {
            if (!_activeVisualizations.ContainsKey(layer))
            {
                _activeVisualizations[layer] = new Dictionary<IFeature, FeatureObjectVisualizer>();
            }
            // Returns null for a null feature, before InitAsync has created the factory, or when
            // the layer already tracks the feature.
            if(feature == null || _factory == null || _activeVisualizations[layer].ContainsKey(feature)) return null;
            var visualizer = _factory.BuildFeature(feature);
            if (visualizer != null)
            {
                _activeVisualizations[layer].Add(feature, visualizer);
            }
            return visualizer;
        }

        public void KillCollection(string layer, IEnumerable<FeatureObjectVisualizer> collection)
        {
            foreach (var visualizer in collection)
            {
                KillFeature(layer, visualizer);
            }
        }
        
        private void KillFeature(string layer, FeatureObjectVisualizer visualizer)
        {
            // Killing on an unknown layer only logs, and the visualizer is not released to the
            // factory.
            if (!_activeVisualizations.ContainsKey(layer))
            {
                Logger.Warning(this, $"Attempted to kill a feature that never had its layer, {layer}, init!");
                return;
            }
            _activeVisualizations[layer].Remove(visualizer.FeatureObject);
            // If the factory was never created, the visualizer is only untracked.
            _factory?.ReleaseFeatureVisualizer(visualizer);
        }

        public async UniTaskVoid CenterMapToFeatureCollection(IEnumerable<IFeature> collection, CancellationToken token)
        {
            var geoBuilder = new GeoBoundingBoxBuilder();
                
            // Every coordinate of every geometry is converted to latitude and longitude in
            // parallel and streamed into the builder, honouring the token.
            var locations = collection.AsParallel().SelectMany(x => x.Geometry.Coordinates)
                .Select(x => x.CoordinateToLatLon())
                .ToUniTaskAsyncEnumerable().WithCancellation(token);

            var watch = Stopwatch.StartNew();
            
            await foreach (var loc in locations)
            {
                geoBuilder.Grow(loc);
            }
            
            // Nothing happens after cancellation, or when the collection yields no coordinates.
            if(token.IsCancellationRequested || geoBuilder.IsEmpty)  return;
            
            var box = geoBuilder.ToGeoBoundingBox();
            watch.Stop();
            Logger.Trace(this, $"Took {watch.ElapsedMilliseconds} to complete");
            watch.Reset();
            
            var currentCenter = ActiveMap.ActiveMap.Current.GetMapCenterLatLong().LocationToGeoLatLon();
            // If the box already contains the current map center, the map is left where it is.
            if (box.Intersects(currentCenter))
            {
                Logger.Trace(this, "Not centering map because its contained in the AABB of the feature object!");
                return;
            }
           
            short tileCenter = MaxTileZoom;
            
            // Boxes wider or taller than one degree go straight to level 14, which skips the
            // search loop.
            if (Math.Abs(box.BottomLeft.LatitudeInDegrees - box.TopRight.LatitudeInDegrees) > 1 || 
                Math.Abs(box.BottomLeft.LongitudeInDegrees - box.TopRight.LongitudeInDegrees) > 1)
            {
                tileCenter = MinTileZoom;
            }

            watch.Start();
            // Working down from level 18, the first level whose box covers fewer than 16 tiles is
            // kept, stopping at 14. Example: 40 tiles at level 18 and 12 at level 17 gives 17.
            while (tileCenter > MinTileZoom)
            {
                if (await box.GetCoveredTileIds(new TileLevelOfDetail(tileCenter)).ToUniTaskAsyncEnumerable().CountAsync(token) < MidTileZoom)
                {
                    break;
                }
                tileCenter--;
            }
            watch.Stop();
            var center = box.Center;
            Logger.Trace(this, $"Centering map to feature collection {collection} at {center}:{tileCenter}, took {watch.ElapsedMilliseconds}");
            // The move is sent as a server RPC with the box center and the chosen level.
            ActiveMap.ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(center.LatitudeInDegrees, center.LongitudeInDegrees, tileCenter, true);
        }

        /// <summary>
        /// Treats features as equal when geometry type, first coordinate in 2D, point count and
        /// attribute count all match. Attribute values and the other coordinates are ignored, so
        /// different features with the same shape count as the same entry.
        /// </summary>
        private class FeatureObjectComparer : IEqualityComparer<IFeature>
        {
            public bool Equals(IFeature x, IFeature y)
            {
                return y != null && x != null &&
                       x.Geometry.OgcGeometryType == y.Geometry.OgcGeometryType &&
                       x.Geometry.Coordinate.Equals2D(y.Geometry.Coordinate) &&
                       x.Geometry.NumPoints == y.Geometry.NumPoints &&
                       x.Attributes.Count == y.Attributes.Count;
            }

            public int GetHashCode(IFeature obj)
            {
                var hash = 7;
                hash = 31 * hash + obj.Geometry.OgcGeometryType.GetHashCode();
                // With a null first coordinate the lifted expression is null and GetValueOrDefault
                // yields 0, so the hash restarts from the point-count term.
                hash = (31 * hash + obj.Geometry.Coordinate?.GetHashCode()).GetValueOrDefault();
                hash = 31 * hash + obj.Geometry.NumPoints;
                hash = 31 * hash + obj.Attributes.Count.GetHashCode();
                return hash;
            }
        }
    }
}
