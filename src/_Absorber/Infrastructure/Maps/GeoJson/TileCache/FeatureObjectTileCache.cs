/*
 * Caches GeoJSON features by map tile. Callers load whole root tiles (default level 14). Non-point
 * features are indexed by that root tile, and point features by the leaf tile (default level 18)
 * that holds them, capped per leaf. GetCachedFeatures answers a bounding box from the root index
 * below zoom 18 or from the leaf index at 18 and above. GetMissingTileIds tells callers which root
 * tiles still need loading.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Utility;
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using NetTopologySuite.Features;
using Newtonsoft.Json;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.TileCache
{
    [AbsLog(LogFilePath)]
    public partial class FeatureObjectTileCache
    {
        private readonly TileLevelOfDetail _rootLod;

        private readonly TileLevelOfDetail _leafLod;

        /// <summary>
        /// Root tiles loaded so far, each with every collection added for it; only the keys decide
        /// what counts as missing.
        /// </summary>
        private readonly Dictionary<TileId, List<FeatureCollection>> _loadedRootTiles = new();
        /// <summary>
        /// Point features grouped by leaf tile; because these are HashSets, the same feature
        /// instance loaded twice is stored once.
        /// </summary>
        private readonly Dictionary<TileId, HashSet<IFeature>> _parsedLeafTiles = new();
        /// <summary>
        /// Non-point features grouped by the root tile they were loaded with, however many tiles
        /// their geometry spans.
        /// </summary>
        private readonly Dictionary<TileId, HashSet<IFeature>> _parsedMultiTileFeatures = new();
        
        public FeatureObjectTileCache(short rootLod = 14, short leafLod = 18)
        {
            _rootLod = new TileLevelOfDetail(rootLod);
            _leafLod = new TileLevelOfDetail(leafLod);
        }

        public FeatureCollection GetCachedFeatures(GeoBoundingBox box, short zoom = 18)
        {
            var collection = new FeatureCollection();
            // Below zoom 18 only non-point features from the covering root tiles are returned; at
            // 18 or above only point features from the covering leaf tiles. Tiles with nothing
            // parsed add nothing, so an uncached area yields an empty collection.
            if (zoom < 18)
            {
                var rootTiles = GetCoveredTiles(box, _rootLod);
                foreach (var tile in rootTiles)
                {
                    if (_parsedMultiTileFeatures.TryGetValue(tile, out var features))
                    {
                        foreach (var feature in features)
                        {
                            collection.Add(feature);
                        }
                    }
                }
            }
            else
            {
                var leafTiles = GetCoveredTiles(box, _leafLod);
                foreach (var tile in leafTiles)
                {
                    if (_parsedLeafTiles.TryGetValue(tile, out var features))
                    {
                        foreach (var feature in features)
                        {
                            collection.Add(feature);
                        }
                    }
                }
            }
            
            return collection;
        }

        public bool IsBoundingBoxFullyCached(GeoBoundingBox box)
        {
            var missingTiles = GetMissingTileIds(box);
            // Also true when the box covers no root tiles at all.
            return !missingTiles.Any();
        }

        public IEnumerable<TileId> GetMissingTileIds(GeoBoundingBox box)
        {
            var neededRootTiles = GetCoveredTiles(box, _rootLod);
            return neededRootTiles.Where(x => !_loadedRootTiles.ContainsKey(x));
        }

        public void LoadRootTile(TileId tile, FeatureCollection collection, bool additive = false)
        {
            // A second non-additive load of the same tile is ignored with a warning. Additive
            // loads append the collection and index its features alongside the existing ones.
            if (_loadedRootTiles.ContainsKey(tile) && !additive)
            {
                Logger.ZLogWarning($"We don't yet have the ability to update tiles. This is TODO!");
                return;
            }

            if (!_loadedRootTiles.ContainsKey(tile))
            {
                _loadedRootTiles[tile] = new List<FeatureCollection>();
            }
            _loadedRootTiles[tile].Add(collection);
            BuildLeafTiles(tile, collection);
        }

        private void BuildLeafTiles(TileId root, FeatureCollection collection)
        {
            foreach (var feature in collection)
            {
                if (feature.Geometry.OgcGeometryType != NetTopologySuite.Geometries.OgcGeometryType.Point)
                {
                    if (!_parsedMultiTileFeatures.ContainsKey(root)) 
                        _parsedMultiTileFeatures[root] = new HashSet<IFeature>();
                    _parsedMultiTileFeatures[root].Add(feature);
                    continue;
                }
                // For a point the centroid is the point itself; X is longitude and Y is latitude,
                // hence the swap into LatLon.
                var point = feature.Geometry.Centroid;
                var latLon = new LatLon(point.Y, point.X);
                var leafTileId = TileOperations.ToTileId(new TilePosition(_leafLod, latLon));
                if (!_parsedLeafTiles.ContainsKey(leafTileId))
                {
                    _parsedLeafTiles[leafTileId] = new HashSet<IFeature>();
                }

                // The check runs before the add, so a leaf set stops growing once it holds 51
                // features, and later points for that tile are left out of the index.
                if (_parsedLeafTiles[leafTileId].Count > 50) continue;
                _parsedLeafTiles[leafTileId].Add(feature);
            }
        }

        /// <summary>
        /// Returns the tiles at the given level that overlap the box's corners.
        /// </summary>
        private static IEnumerable<TileId> GetCoveredTiles(GeoBoundingBox box, TileLevelOfDetail lod)
            => TileOperations.CalculateOverlappingTiles(box.Corners.ToList(), lod);

        
#region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureObjectTileCache>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureObjectTileCache>());
            }
        }
#endregion

    }
}
