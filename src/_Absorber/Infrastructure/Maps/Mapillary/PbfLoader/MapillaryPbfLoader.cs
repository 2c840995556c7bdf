/*
 * Supplies Mapillary point features for the visible map area at zoom 14 and above. It downloads
 * vector tiles in PBF format from an external URL template with an API key when connected, or from
 * the local file server otherwise. Each tile is parsed with MapboxTileReader, its point features
 * are tagged, panorama points without a usable compass angle are dropped, and the result is stored
 * in a FeatureObjectTileCache. PerformRequest is the entry point: it ignores repeated bounds,
 * downloads only the missing tiles at the same time, and answers from the cache. Enabled needs
 * both the external flag and the render layer status, which InitializeAsync and OnLayerChanged
 * keep in step with RenderLayerManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.GeoJson.TileCache;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.Network.Render;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.VectorTiles.Mapbox;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Networking;
using ZLogger;
using Tile = NetTopologySuite.IO.VectorTiles.Tiles.Tile;

namespace _Absorber.Infrastructure.Maps.Mapillary.PbfLoader
{
    [AbsLog]
    public class MapillaryPbfLoader : IFeatureRequester, _Absorber.Core.Services.Definition.IServiceProvider
    {
        /// <summary>
        /// The same empty instance is returned on every call below zoom 14.
        /// </summary>
        private static readonly Lazy<FeatureCollection> DefaultCollection = new(() => new());
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapillaryPbfLoader>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapillaryPbfLoader>());
            }
        }

        /// <summary>
        /// Tag value that OnLayerChanged passes to DestroyByTag when the layer is switched off.
        /// </summary>
        private const string MapillaryTag = "mapillaryImageContainer";
        /// <summary>
        /// Written under "AbsTag" on every point feature that DownloadAndParse reads.
        /// </summary>
        private const string MapillaryVisKey = "MapillaryImage";
        private const string IsPanoKey = "is_pano";
        private const string CompassAngleKey = "compass_angle";
        public string LayerName => "mapillary";
        public bool Enabled
        {
            // Stays false until InitializeAsync has read the layer status, even after the external
            // flag is set.
            get => _externalEnabled && _isLayerEnabled;
            set => _externalEnabled = value;
        }
        public event Action<_Absorber.Core.Services.Abstract.ServiceState> StateChanged;

        private bool _isLayerEnabled = false;
        private bool _externalEnabled = false;

        private readonly FeatureObjectTileCache _tileCache;
        /// <summary>
        /// The bounds last handled by PerformRequest. Resetting it to an empty box makes the next
        /// call with the same bounds do the work again.
        /// </summary>
        private GeoBoundingBox _prevBox;
        private const string AccessToken = "?access_token=";
        private readonly string _baseUrl;
        private readonly string _apiKey;

        /// <summary>
        /// Throws ArgumentNullException when the definition has no ApiKey. UriTemplate is used as
        /// the prefix for every tile path.
        /// </summary>
        public MapillaryPbfLoader(OverlayLayerDefinition definition)
        {
            _baseUrl = definition.UriTemplate;
            _apiKey = definition.ApiKey ?? throw new ArgumentNullException(nameof(definition), "Missing API Key for Mapillary");
            _tileCache = new(14, 18); // Do not cache tiles lower than Level 14
            _prevBox = default;
            
            // Not awaited, so the constructor returns before the layer subscription exists.
            InitializeAsync().Forget();
        }

        /// <summary>
        /// Loads one fixed level-14 tile into the cache with a token that can't be cancelled, and
        /// drops the result.
        /// </summary>
        public void TestPbfLoader(bool useInternal = true)
        {
            TilePosition pos = new TilePosition(new TileLevelOfDetail((short)14), 9787, 6609);
            TileId tileId = pos.ToTileId();

            string apiUrl = useInternal
                ? GetInternalTargetUrl(tileId.ToTilePosition())
                : GetExternalTargetUrl(tileId.ToTilePosition());
            DownloadAndParse(apiUrl, tileId, default).Forget();
        }
        
        /// <summary>
        /// Returns an empty collection below zoom 14, null when the bounds match the last call, a
        /// new empty collection if cancelled, and otherwise the cached features for the bounds.
        /// </summary>
        public async UniTask<FeatureCollection> PerformRequest(GeoBoundingBox mapBounds, CancellationToken token)
        {
            var zoom = (short)ActiveMap.ActiveMap.Current.GetZoomLevel();
            if (zoom < 14)
            {
                // Resetting here means zooming back in over the same bounds still loads the tiles.
                _prevBox = new GeoBoundingBox();
                return DefaultCollection.Value;
            }
            
            if (mapBounds.Equals(_prevBox))
            {
                // No change in bounds - return no new data
                return null;
            }
            _prevBox = mapBounds;
            
            var missingIds = _tileCache.GetMissingTileIds(mapBounds).ToList();
            if (!missingIds.Any())
            {
                // No missing tiles - return existing cached tile data
                return _tileCache.GetCachedFeatures(mapBounds, zoom);
            }
            
            var tasks = new List<UniTask>();
            foreach (var tileId in missingIds)
            {
                var tilePos = TileOperations.ToTilePosition(tileId);
                // Read again for each tile, so the source can change in the middle of a request.
                var isOnline = ApplicationSettingsManager.Instance.CurrentOnlineStatus == ApplicationSettingsManager.OnlineStatus.Connected;
                var url = isOnline ? GetExternalTargetUrl(tilePos) : GetInternalTargetUrl(tilePos);
                if (string.IsNullOrEmpty(url))
                {
                    // Unable to get URL - skip
                    continue;
                }
                
                // Not cached, build download task
                tasks.Add(DownloadAndParse(url, tileId, token));
            }
            // DownloadAndParse catches its own errors, so the only thing suppressed here is
            // cancellation.
            var allTasks = UniTask.WhenAll(tasks).AttachExternalCancellation(token);
            await allTasks.SuppressCancellationThrow();

            // Tiles that finished before the cancellation stay in the cache for the next call.
            return token.IsCancellationRequested
                ? new FeatureCollection()
                : _tileCache.GetCachedFeatures(mapBounds, zoom);
        }

        /// <summary>
        /// Checks once per Update until RenderLayerManager exists, then subscribes and takes its
        /// current status for this layer.
        /// </summary>
        private async UniTaskVoid InitializeAsync()
        {
            Enabled = true;
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<RenderLayerManager>.Instance != null, PlayerLoopTiming.Update);
            var renderLayerManager = AbsorberNetworkSingleton<RenderLayerManager>.Instance;
            renderLayerManager.LayerChanged += OnLayerChanged;
            _isLayerEnabled = renderLayerManager.GetLayerStatus(LayerName);
        }

        private void OnLayerChanged((string, bool) layerStatus)
        {
            (string Tag, bool IsEnabled) = layerStatus;
            if (Tag != LayerName)
            {
                return;
            }

            _isLayerEnabled = IsEnabled;
            if (IsEnabled)
            {
                return;
            }
            
            // Clearing the last bounds means that re-enabling the layer over the same view fetches
            // again.
            _prevBox = new GeoBoundingBox();
            if (NetworkManager.Singleton.IsServer)
            {
                // Only the server destroys the objects placed with the Mapillary tag.
                MapLocatableManager.Instance!.DestroyByTag("tag", new object[] { MapillaryTag });
            }
        }

        /// <summary>
        /// Returns without adding anything when the request is cancelled or does not succeed.
        /// UnityWebRequestException is swallowed without logging, and any other exception is logged
        /// as a warning.
        /// </summary>
        private async UniTask DownloadAndParse(string url, TileId tile, CancellationToken token)
        {
            try
            {
                // Download
                using var request = UnityWebRequest.Get(url);
                request.SetRequestHeader("User-Agent", "runscope/0.1");
                var (cancelled, _) = await request.SendWebRequest().WithCancellation(token).SuppressCancellationThrow();
                if (cancelled) { return; }
                if (request.result != UnityWebRequest.Result.Success) { return; }
                var data = request.downloadHandler.data;
            
                // Parse
                var reader = new MapboxTileReader();
                var tilePos = tile.ToTilePosition();
                // The tile coordinates are passed so the reader can place the tile-local geometry.
                var vti = reader.Read(new MemoryStream(data), new Tile(tilePos.X, tilePos.Y, tilePos.LevelOfDetail.Value));

                foreach (var layer in vti.Layers)
                {
                    var collection = new FeatureCollection();
                    foreach (var feature in layer.Features)
                    {
                        if (feature.Geometry.OgcGeometryType == OgcGeometryType.Point)
                        {
                            feature.Attributes.Add("AbsTag", MapillaryVisKey);
                        }
                        
                        collection.Add(feature);
                    }
                    
                    PruneFeatureCollection(collection);
                    // Called once for each layer with additive set, so a tile with several layers
                    // loads each of them into the cache under the same tile id.
                    _tileCache.LoadRootTile(tile, collection, additive: true);
                }
            }
            catch (UnityWebRequestException)
            {
            } catch (Exception ex)
            {
                Logger.ZLogWarning($"Failed to download tile: {ex.Message}");
            }
        }

        private string GetExternalTargetUrl(TilePosition tile)
        {
            // For example, the template + "14/9787/6609?access_token=" + the key.
            return _baseUrl + $"{tile.LevelOfDetail}/{tile.X}/{tile.Y}" + AccessToken + _apiKey;
        }

        /// <summary>
        /// For example, "Mapillary/14/9787/6609.pbf" resolved against the file server. It returns
        /// an empty string when no server is set, and PerformRequest then skips that tile.
        /// </summary>
        private string GetInternalTargetUrl(TilePosition tile)
        {
            var uri = _Absorber.Settings.Raw.DataPath.FileServerPathUri;
            if (uri != null)
            {
                var relUri = $"Mapillary/{tile.LevelOfDetail}/{tile.X}/{tile.Y}.pbf";
                return new Uri(uri, relUri).AbsoluteUri;
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Removes only point features whose is_pano is the string "True" and whose compass_angle
        /// is present but does not parse or parses to 0. For example, an angle of "0" is removed,
        /// "87.5" is kept, and any feature whose is_pano is "False" is kept.
        /// </summary>
        private void PruneFeatureCollection(FeatureCollection collection)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                var feature = collection[i];

                if (feature.Geometry.OgcGeometryType != OgcGeometryType.Point 
                    || !feature.Attributes.TryGetValue<string>(IsPanoKey, out var isPano)
                    || isPano != "True"
                    || !feature.Attributes.TryGetValue<string>(CompassAngleKey, out var compassAngle))
                {
                    continue;
                }

                if (!float.TryParse(compassAngle, out var angle) || angle == 0)
                {
                    collection.RemoveAt(i);
                    // Stepping back one index makes the element that moved into slot i get checked
                    // next.
                    i--;
                }
            }
        }
    }
}
