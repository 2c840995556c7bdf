/*
 * Loads tileset layers once the service layer is ready. After ServicesLoader finishes, it collects
 * model tile layer services and single model services. For each kind it keeps one service per name
 * and logs their names. It then streams each service's tileset data on a background thread. Every
 * item is handled on the main thread: normal tilesets are registered with their bounds on
 * TilesetPinManager, while single-model tilesets are marked as having no texture, get a render
 * layer entry if they lack one, and are created as layer tilesets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Settings;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;
using ZLinq;

namespace _Absorber.Infrastructure.Maps.Layers
{
    [AbsLog]
    public class TilesetServiceLoader : MonoBehaviour
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TilesetServiceLoader>());
        /// <summary>
        /// About 0.00898 degrees of latitude per 1000 m; used to build a fallback box around a tile
        /// centre.
        /// </summary>
        private const double DegreePerMeterLat = 0.00000898311174991017;
        /// <summary>
        /// Converts meters to latitude/longitude degrees. Takes in a latitude and does a converts assuming spherical earth
        /// </summary>
        /// <param name="lat">Latitude in degrees</param>
        private static double DegreePerMeterLon(double lat) => 1 / (40075000 * Math.Cos(lat * 0.0174533) / 360);

        
        /// <summary>
        /// The load is tied to destroyCancellationToken, so destroying the object cancels waiting
        /// and streaming.
        /// </summary>
        public void Awake()
        {
            AwaitLoading(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid AwaitLoading(CancellationToken token)
        {
            // Both loads below start without being awaited, so normal and single-model tilesets
            // may arrive interleaved.
            await ServicesLoader.AwaitServicesLoaded(token);
            LoadTilesets<ModelTileLayerDefinition, ModelTileLayerService>(token);
            LoadTilesets<SingleModelLayerDefinition, SingleModelTileService>(token, true);
        }



        private void LoadTilesets<TDefinition, TService>(CancellationToken token, bool singleTilesets = false)
            where TDefinition : ServiceDefinition
            where TService : class, IService<TDefinition>
        {
            // Priority is passed as the selector. Only services of TService are kept, and
            // DistinctBy keeps the first service seen for each ServiceName.
            List<TService> orderedServices = ServiceLocator.GetByType<TDefinition>(service => service.Priority)
                .AsValueEnumerable()
                .Where(service => service is TService)
                .Select(service => service as TService)
                .DistinctBy(x => x.Definition.ServiceName)
                .ToList();

            // Joins the names as "A, B, C". DefaultIfEmpty makes an empty list log "None" and
            // gives Aggregate one element instead of no elements.
            string info = orderedServices
                .AsValueEnumerable()
                .Select(x => x.Definition.ServiceName)
                .DefaultIfEmpty("None")
                .Aggregate((first, second) => $"{first}, {second}");
            Logger.Debug(this, $"ServiceModelTileLayer loaded the ModelTileLayerServices: {info}");

            // Each TService must also implement IModelTileLayerService, or Cast throws during
            // enumeration. The flag picks the handler applied to each service's stream.
            RegisterTilesets(
                orderedServices.Cast<IModelTileLayerService>(), 
                singleTilesets ? SetupSingleTilesets : RegisterNormalTileset, 
                token).Forget();
        }

        private static async UniTaskVoid RegisterTilesets(
            IEnumerable<IModelTileLayerService> services, 
            Func<IUniTaskAsyncEnumerable<NetworkedTilesetData?>, UniTask> registerAction,
            CancellationToken token)
        {
            // This request can take a while to complete, so we want to make sure we're on a background thread
            await UniTask.SwitchToThreadPool();

            // OfType drops null caches. Each remaining stream gets its own handler task, and all
            // handlers are awaited together.
            await UniTask.WhenAll(services
                .AsValueEnumerable()
                .Select(service => service.GetModelTileCacheAsync(token))
                .OfType<IUniTaskAsyncEnumerable<NetworkedTilesetData?>>()
                .Select(registerAction)
                .ToArray());
        }

        private async UniTask RegisterNormalTileset(IUniTaskAsyncEnumerable<NetworkedTilesetData?> asyncCollection)
        {
            await asyncCollection.ForEachAwaitAsync(async tileset =>
            {
                // Enumeration runs off the main thread, so each item hops back before it touches
                // the logger, managers or other Unity state.
                await UniTask.SwitchToMainThread();
                if (!tileset.HasValue)
                {
                    Logger.Warning(this, $"Loaded null tileset data");
                    return;
                }

                NetworkedTilesetData data = tileset.GetValueOrDefault();
                GeoBoundingBox bounds = GetTileBounds(data);
                // A default box is treated as invalid, and the tile is skipped with a warning.
                if (bounds == default)
                {
                    Logger.Warning(this, $"Invalid bounds for tile {data.tilesetName}");
                    return;
                }
                TilesetPinManager.Instance.RegisterTileset(data, bounds);
            });
        }

        private async UniTask SetupSingleTilesets(IUniTaskAsyncEnumerable<NetworkedTilesetData?> asyncCollection)
        {
            await asyncCollection.ForEachAwaitAsync(async tileset =>
            {
                await UniTask.SwitchToMainThread();
                if (!tileset.HasValue)
                {
                    Logger.Warning(this, $"Loaded null tileset data");
                    return;
                }

                NetworkedTilesetData data = tileset.GetValueOrDefault();
                // NetworkedTilesetData is a value type, so this flag changes only the local copy
                // that is passed to CreateLayerTileset.
                data.hasNoTexture = true;

                GeoBoundingBox bounds = GetTileBounds(data);
                if (bounds == default)
                {
                    Logger.Warning(this, $"Invalid bounds for tile {data.tilesetName}");
                    return;
                }

                // Only the first time a layer name is seen is its status sent to the server,
                // visible unless hideTileset is set.
                if (!AbsorberNetworkSingleton<RenderLayerManager>.Instance.ContainsLayer(data.tilesetName))
                {
                    AbsorberNetworkSingleton<RenderLayerManager>.Instance.SetLayerStatus_ServerRPC(data.tilesetName, !data.hideTileset);  
                }
                TilesetPinManager.Instance.CreateLayerTileset(data).Forget();


            });
        }

        /// <summary>
        /// The box always contains the tile centre. It is grown to the two given bound points, or
        /// else to points 1000 m north-east and south-west of the centre.
        /// </summary>
        private static GeoBoundingBox GetTileBounds(NetworkedTilesetData tile)
        {
            LatLon tileCenter = tile.LatLonAlt.LatLon;
            GeoBoundingBoxBuilder builder = new();
            builder.Grow(tileCenter);
            if (tile.TryGetBounds(out LatLon[] bounds))
            {
                // Only the first two entries are read, so TryGetBounds must yield at least two
                // points.
                builder.Grow(bounds[0]);
                builder.Grow(bounds[1]);
            }
            else
            {
                // The longitude scale uses each corner's own latitude. At latitude 0, 360 /
                // 40075000 gives about 0.00898 degrees for 1000 m, and at latitude 60 the cosine
                // of 0.5 doubles this to about 0.01797 degrees.
                LatLon maxBound = new(tileCenter.LatitudeInDegrees + 1000 * DegreePerMeterLat, tileCenter.LongitudeInDegrees + 1000 * DegreePerMeterLon(tileCenter.LatitudeInDegrees + 1000 * DegreePerMeterLat));
                LatLon minBound = new(tileCenter.LatitudeInDegrees - 1000 * DegreePerMeterLat, tileCenter.LongitudeInDegrees - 1000 * DegreePerMeterLon(tileCenter.LatitudeInDegrees - 1000 * DegreePerMeterLat));
                builder.Grow(maxBound);
                builder.Grow(minBound);
            }

            return builder.ToGeoBoundingBox();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<TilesetServiceLoader>());
            }
        }

        private static ILogger Logger => _loggerLazy.Value;
    }
}
