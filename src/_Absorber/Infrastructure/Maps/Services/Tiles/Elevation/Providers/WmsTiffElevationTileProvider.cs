/*
 * Fetches an elevation tile from a WMS endpoint as a GeoTIFF covering the tile's geographic
 * bounding box at TileResolution × TileResolution samples. Each 16-bit sample is mapped linearly
 * from 0–65535 onto MinSample to MaxSample, plus the geoid offset from GetTileData. Samples of 0
 * or 65535 count as no-data and are filled with the tile's lowest valid height. A 401 or 403
 * response raises StateChanged with AuthorizationRequired, and every failure, including
 * exceptions, yields null.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.GeoTiff;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using AsyncUtils = _Absorber.Core.Utility.Extensions.AsyncUtils;
using _Absorber.Core.Services.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog(LogKey.Maps)]
    public class WmsTiffElevationTileProvider : ElevationTileProviderBase
    {
        private readonly WmsUrlTemplateFormatter _formatter;
        
        public override event Action<ServiceState> StateChanged;

        public sealed override int TileResolution { get; }
        
        public WmsTiffElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            TileResolution = definition.Resolution ?? DefaultTileResolution;
            // The formatter receives the same resolution that sizes the output array below.
            _formatter = new WmsUrlTemplateFormatter(definition.UriTemplate, TileResolution, definition.ApiKey);
        }

        // Min/Max Elevation values for mapping normalized data.
        private const double MinSample = -1000.0; 
        private const double MaxSample = 10000.0;

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default)
        {
            try
            {
                GeoBoundingBox boundingBox = TileOperations.ToGeoBoundingBox(new TilePosition(new TileLevelOfDetail((short)z), x, y));
                string finalUrl = _formatter.Format(boundingBox);
                
                // A new client is created and disposed for each tile request.
                using var client = new DnsHttpClient();
                var response = await client.GetAsync(finalUrl, cancellationToken);

                if (response is null)
                    return null;
                
                // Authorization failures notify listeners before returning null, while other
                // non-success codes return null silently.
                if (response.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.Unauthorized)
                {
                    StateChanged?.Invoke(ServiceState.AuthorizationRequired);
                    return null;
                }
                
                if (!response.IsSuccessStatusCode)
                    return null;
                
                var rawData = await response.Content.ReadAsByteArrayAsync();
                if (rawData is null)
                    return null;
                
                using var ms = new MemoryStream(rawData);

                ushort[] normData = GeotiffUtils.ExtractWmsStyledTiff(ms);

                // normData must hold no more than TileResolution squared samples; a longer array
                // throws inside the try and the tile comes back null.
                short[] floatData = new short[TileResolution * TileResolution];

                short localMin = 32767; 
                short localMax = -32768;
                
                int noDataCount = 0; 
                
                for (int i = 0; i < normData.Length; i++)
                {
                    ushort normData_val = normData[i];

                    // 32767 marks no-data slots so the fill pass below can find them.
                    if (normData_val == 0 || normData_val == 65535)
                    {
                        noDataCount++;
                        floatData[i] = 32767;
                        continue;
                    }
                    double ratio = normData_val / 65535.0;
                    // For example, 13107 gives a ratio of 0.2, so -1000 × 0.8 + 10000 × 0.2 = 1200
                    // before the offset; the result is truncated to short.
                    var height = floatData[i] = (short)(MinSample * (1.0 - ratio) + MaxSample * ratio + mslOffset);

                    if (height < localMin)
                        localMin = height;
                    if (height > localMax)
                        localMax = height;
                }
                
                // If both bounds still hold their starting values, no valid sample was seen, as
                // with an empty or all-no-data tile, so null is returned.
                if (localMin == 32767 || localMax == -32768) 
                {
                    return null;
                }
                
                // With no holes, the fill pass is skipped.
                if (noDataCount == 0) 
                    return floatData;

                // Holes take the tile's minimum valid height rather than a neighbour's value.
                for (int i = 0; i < floatData.Length; i++)
                {
                    if (floatData[i] == 32767)
                        floatData[i] = localMin;
                }

                return floatData;
            }
            catch (Exception ex)
            {
                // The error log is dispatched through RunOnMainThread instead of being written
                // directly from this continuation.
                AsyncUtils.RunOnMainThread(() => Logger.ZLogError($"{ex}"));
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

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<WmsTiffElevationTileProvider>());
        
        // Rebuild lazy to account for log key changes during editor
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType
            .SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // A logger not yet created needs no rebuild, because the existing Lazy creates it on
            // first use.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<WmsTiffElevationTileProvider>());
            }
        }
    }
}
