/*
 * Fetches elevation tiles as arrays of short heights by tile x, y and zoom. GetTileData is the
 * public entry point. For a geoid-referenced provider it computes the geoid undulation at the tile
 * centre and passes it as an offset that implementations add to every height; otherwise the offset
 * is zero. PngElevationTileProviderBase downloads a PNG tile with UnityWebRequest on the main
 * thread and decodes its RGB pixels to heights on the GPU through RgbToElevationRequest. It
 * returns null for any failed, cancelled or out-of-range request. Each class keeps its own lazily
 * created static logger.
 */
using System;
using System.Threading;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Compute;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZLinq;
using ZLogger;
using Object = UnityEngine.Object;
using UnityEngine.Networking;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract
{
    [AbsLog(LogKey.Maps)]
    public abstract partial class ElevationTileProviderBase : IElevationTileProvider, _Absorber.Core.Services.Definition.IServiceProvider
    {
        /// <summary>
        /// Used when a layer definition gives no Resolution, which yields 32 × 32 = 1024 samples
        /// per tile.
        /// </summary>
        protected const int DefaultTileResolution = 32;
        
        public abstract event Action<ServiceState> StateChanged;
        public abstract int TileResolution { get; }

        /// <summary>
        /// The implementations shown add mslOffset to each returned height and return null when no
        /// data can be produced.
        /// </summary>
        protected abstract UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default);
        
        public bool IsGeoidReference { get; }
        public virtual bool SaveToCache => true;

        public UniTask<short[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken = new CancellationToken())
        {
            // Non-geoid providers skip the centre calculation and pass a zero offset.
            if (!IsGeoidReference) return GetTileDataInternal(x, y, z, 0, cancellationToken);
            // One undulation, taken at the tile centre, is applied to the whole tile, so geoid
            // variation across the tile is not modelled.
            var centerPos = TileOperations.ToTileId(new TilePosition(new TileLevelOfDetail((short)z), x, y)).CalculateCenter();
            var geoid = GeoidHeights.Undulation(centerPos.LatitudeInDegrees, centerPos.LongitudeInDegrees);
            return GetTileDataInternal(x, y, z, geoid, cancellationToken);

        }
        
        // Cached logger instance
        private static ILogger Logger
        {
            get
            {
                return _loggerLazy.Value;
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ElevationTileProviderBase>());
        
        // Rebuild lazy to account for log key changes during editor
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType
            .SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only a logger that was already created is replaced; the new Lazy builds it again on
            // next access.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ElevationTileProviderBase>());
            }
        }
    }
    
    [AbsLog(LogKey.Maps)]
    public abstract class PngElevationTileProviderBase : ElevationTileProviderBase
    {
        /// <summary>
        /// Selects how the shader decodes pixel colours into heights.
        /// </summary>
        protected abstract RgbToElevationRequest.RequestTypes RequestType { get; }
        
        public override event Action<ServiceState> StateChanged;

        public override int TileResolution { get; }

        protected virtual int DefaultMaxZoom => 20;
        private readonly MercatorUrlTemplateFormatter _formatter;
        /// <summary>
        /// Stays null unless the definition's data holds a positive MaxZoom, in which case
        /// DefaultMaxZoom (20) applies.
        /// </summary>
        private readonly int? _loadedMaxZoom;
        private const string MaxZoomDataKey = "MaxZoom";
        
        protected PngElevationTileProviderBase(ElevationLayerDefinition definition) : base(definition)
        {
            _formatter = new(definition.UriTemplate, definition.ApiKey);
            // The formatted example URL is used only for the log line below.
            var requestType = _formatter.FormatExample();
            TileResolution = definition.Resolution ?? DefaultTileResolution;
            
            Logger.ZLogInformation($"{definition.ServiceName}'s service requesting with {requestType}");
            
            // Missing Data or a missing MaxZoom key leaves _loadedMaxZoom null, and zero or
            // negative values are ignored as well.
            if (definition.Data?.TryGetValue(MaxZoomDataKey, out JToken maxZoomToken) ?? false)
            {
                int? maxZoom = maxZoomToken.ToObject<int>();
                if (maxZoom is not null && maxZoom > 0) _loadedMaxZoom = maxZoom;
            }
        }
        
        /// <summary>
        /// Linear colour space keeps the encoded RGB bytes from being gamma-converted, which would
        /// change the decoded heights. A single mip level and no CPU-readable copy are requested
        /// because the texture only goes to the GPU conversion.
        /// </summary>
        static readonly DownloadedTextureParams DownloadParams = new DownloadedTextureParams()
        {
            flags = DownloadedTextureFlags.LinearColorSpace,
            linearColorSpace = true,
            mipmapChain = false,
            mipmapCount = 1,
            readable = false
        };
        
        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken token = default)
        {
            // Zoom levels above the limit return null without any request, for example z = 21 when
            // no MaxZoom is configured.
            if (z > (_loadedMaxZoom ?? DefaultMaxZoom)) return null;
                   
            try
            {
                // UnityWebRequest and texture objects must be used on the main thread, so
                // execution switches there before the request is built.
                await UniTask.SwitchToMainThread();
                string url = _formatter.Format(x, y, z);

                using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url, DownloadParams))
                {
                    var rawData = await request.SendWebRequest().ToUniTask(cancellationToken: token);
                    
                    // Network errors and non-success results return null rather than throwing.
                    if (token.IsCancellationRequested || rawData is null || rawData.result != UnityWebRequest.Result.Success)
                        return null;
                        
                    UnityEngine.Texture2D texture = DownloadHandlerTexture.GetContent(rawData);
                    try
                    {
                    using (var request2Elevation = new RgbToElevationRequest(texture))
                    {
                        var elevationData = await request2Elevation.RunShader(RequestType, token);
                        using (elevationData)
                        {
                            if (token.IsCancellationRequested || elevationData is null) 
                                return null;
                            
                            // The offset is added per sample and the sum is truncated to short;
                            // for example, a height of 100 with an offset of 45.6 becomes 145.
                            return Array.ConvertAll(elevationData.Value.ToArray(), h => {
                                    return (short)(h + mslOffset);
                            });

                        }
                    }
                    }
                    finally
                    {
                        // The GPU conversion has finished with the texture (or failed) by now, so
                        // it is destroyed on every path before returning.
                        Object.Destroy(texture);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns null without logging, while any other exception is logged
                // below and also yields null.
                return null;
            }
            catch (Exception e)
            {
                Logger.ZLogError($"{e}");
                return null;
            }
        }
        
        // Cached logger instance
        private static ILogger Logger
        {
            get
            {
                return _loggerLazy.Value;
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PngElevationTileProviderBase>());
        
        // Rebuild lazy to account for log key changes during editor
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType
            .SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PngElevationTileProviderBase>());
            }
        }
    }
}
