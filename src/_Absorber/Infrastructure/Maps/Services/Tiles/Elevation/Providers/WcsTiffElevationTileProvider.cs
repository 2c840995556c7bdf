/*
 * Fetches a tile's elevation as a GeoTIFF from a URL that the WCS formatter builds from the tile's
 * geographic bounding box, then turns the float samples into shorts. The resolution comes from the
 * layer definition (32 if unset) and goes to the formatter, so the requested raster and the output
 * array use one size. Values outside a plausible Earth range after the mean-sea-level offset count
 * as no data and are replaced with the lowest valid value. A 401 or 403 raises StateChanged with
 * NotAuthorized; other failures and exceptions return null, and exceptions are logged on the main
 * thread.
 */
using System;
using System.Net;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;
using ZLogger;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.GeoTiff;
using _Absorber.Core.Utility.UriTemplate;
using HttpClient = _Absorber.Core.HttpClient.DnsClient.DnsHttpClient;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public class WcsTiffElevationTileProvider : ElevationTileProviderBase
    {
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<WcsTiffElevationTileProvider>());
        static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // A logger created during an earlier play run is swapped for a lazy one that will be
            // rebuilt on next use.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<WcsTiffElevationTileProvider>());
            }
        }

        private readonly WcsUrlTemplateFormatter _formatter;
        /// <summary>
        /// Samples outside these elevation bounds after the offset are treated as no data.
        /// </summary>
        private const int LowestPointOnEarth = -500;
        private const int HighestPointOnEarth = 10000;

        public override event Action<ServiceState> StateChanged;
        public override sealed int TileResolution { get; }

        public WcsTiffElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            TileResolution = definition.Resolution ?? 32;
            _formatter = new WcsUrlTemplateFormatter(definition.UriTemplate, TileResolution, definition.ApiKey);
        }

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default)
        {
            try
            {
                    // The tile's x/y/z becomes a geographic bounding box, which the formatter
                    // combines with the fixed resolution to build the request.
                    var bounds = TileOperations.ToGeoBoundingBox(new TilePosition(new TileLevelOfDetail((short)z), x, y));
                    var urlTemplate = _formatter.Format(bounds);

                    using var client = new HttpClient();
                        var responseMsg = await client.GetAsync(urlTemplate, cancellationToken);
                        if (responseMsg == null)
                        {
                            return null;
                        }
                        if (responseMsg.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.Unauthorized)
                        {
                            StateChanged?.Invoke(ServiceState.NotAuthorized);
                            return null;
                        }
                        if (!responseMsg.IsSuccessStatusCode)
                        {
                            return null;
                        }

                        var stream = await responseMsg.Content.ReadAsStreamAsync();
                        var floats = GeotiffUtils.ExtractFloatGeoTiff(stream);
                        // Sized from TileResolution, so the decoded raster is expected to hold
                        // TileResolution² floats.
                        var ms = new short[TileResolution * TileResolution];
                        // min starts at short.MaxValue and max at short.MinValue, so the first
                        // valid sample replaces both; if either is unchanged after the loop, no
                        // sample was valid and the tile is dropped.
                        short min = 32_767;
                        short max = -32_768;
                        int count = 0;
                        for (int i = 0; i < floats.Length; i++)
                        {
                            // Each float is shifted by mslOffset and truncated to short.
                            // Out-of-range results are marked with short.MinValue, which is below
                            // LowestPointOnEarth, so the fill pass finds them.
                            var val = ms[i] = (short)(floats[i] + mslOffset);
                            if (val < LowestPointOnEarth || val > HighestPointOnEarth)
                            {
                                count++;
                                ms[i] = short.MinValue;
                                continue;
                            }
                            if (val < min)
                            {
                                min = val;
                            }
                            if (val > max)
                            {
                                max = val;
                            }
                        }
                        if (min == 32_767 || max == short.MinValue)
                        {
                            return null;
                        }
                        // With no invalid samples the array is already final.
                        if (count == 0)
                        {
                            return ms;
                        }

                        // Example: with no offset, samples [100, -9999, 250] become [100,
                        // MinValue, 250] with min 100, and this pass gives [100, 100, 250].
                        for (int i = 0; i < ms.Length; i++)
                        {
                            if (ms[i] < LowestPointOnEarth)
                            {
                                ms[i] = min;
                            }
                        }
                        return ms;
            }
            catch (Exception ex)
            {
                // The exception is logged through AsyncUtils.RunOnMainThread instead of from the
                // current thread.
                AsyncUtils.RunOnMainThread(() =>
                {
                    Logger.ZLogError($"{ex}");
                });
                return null;
            }
        }
    }
}
