/*
 * Fetches an elevation tile from a web elevation service by sampling a TileResolution ×
 * TileResolution grid of points across the tile's bounds. RequestTile builds that grid and packs
 * it with EncodePoints and EncodeValue in the encoded polyline format. GetTileDataInternal then
 * parses the JSON results and turns each one into a short with the MSL offset added. A failed
 * request, an empty body or a wrong result count gives null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using Newtonsoft.Json;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public partial class GoogleElevationTileProvider : ElevationTileProviderBase
    {
        private readonly DefaultUrlTemplateFormatter _formatter;
        /// <summary>
        /// Grid side used when the definition sets no Resolution, giving 16 × 16 = 256 points per
        /// request.
        /// </summary>
        private const int GoogleResolutionMax = 16;
        public override int TileResolution { get; }
        public override event Action<ServiceState> StateChanged;

        public GoogleElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            _formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);

            var sampleUrl = _formatter.FormatExample();
            Logger.ZLogInformation($"{definition.ServiceName}'s service requesting with {sampleUrl}");
            TileResolution = definition.Resolution ?? GoogleResolutionMax;
        }

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset,
            CancellationToken cancellationToken = default)
        {
            var response = await RequestTile(x, y, z, cancellationToken);
            // Covers both a null response and a non-success status, and either way the tile is
            // reported missing.
            if (response is not { IsSuccessStatusCode: true })
            {
                return null;
            }

            var json = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(json))
            {
                Logger.ZLogWarning($"{response.StatusCode} : Got null response");
                return null;
            }

            var schema = JsonConvert.DeserializeObject<ElevationResponseSchema>(json);
            // Results are mapped by position onto the requested grid, so any other count would
            // misplace samples.
            if (schema.Results.Length != TileResolution * TileResolution)
            {
                Logger.ZLogWarning(
                    $"Failed to decode response schema! Expected {TileResolution * TileResolution} elements but it had {schema.Results.Length}");
                return null;
            }

            var offset = (float)mslOffset;

            // A null elevation counts as 0, and the float-to-short cast truncates toward zero, so
            // 12.7 m with offset 0 becomes 12.
            var result = schema.Results
                .Select(e => (short)(e.Elevation.GetValueOrDefault() + offset))
                .ToArray();
            return result;
        }

        private async UniTask<System.Net.Http.HttpResponseMessage> RequestTile(int x, int y, int z,
            CancellationToken cancellationToken = default)
        {
            var url = _formatter.Format();
            Microsoft.Geospatial.TileOperations.CalculateBounds(
                TileOperations.ToTileId(new TilePosition(new Microsoft.Geospatial.TileLevelOfDetail((short)z), x, y)),
                out var minLon, out var maxLon, out var maxLat, out var minLat
            );

            // Index dx + dy * TileResolution stores points row by row, so with resolution 16 the
            // point at dx=3, dy=2 lands at 35. The results are read back in this same order.
            var locations = new Location[TileResolution * TileResolution];
            for (var dx = 0; dx < TileResolution; dx++)
            {
                for (var dy = 0; dy < TileResolution; dy++)
                {
                    // Fractions run from 0 to 1 inclusive, so the edge rows and columns sit
                    // exactly on the tile bounds; with 16 samples each step is one fifteenth of
                    // the span.
                    var lat = minLat + (maxLat - minLat) * ((double)dy / (TileResolution - 1));
                    var lon = minLon + (maxLon - minLon) * ((double)dx / (TileResolution - 1));
                    locations[dx + dy * TileResolution] = new Location { Latitude = lat, Longitude = lon };
                }
            }

            // 인코딩된 경로 생성
            var builder = new StringBuilder();
            EncodePoints(locations, ref builder);

            using var httpHandler = new HttpClientHandler();
            httpHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
            using var client = new DnsHttpClient(httpHandler);
            // The locations are appended with '&', so the formatted URL must already carry a query
            // string.
            url += $"&locations=enc:{builder}";
            var request = client.GetAsync(url, cancellationToken);
            request.SuppressCancellationThrow();
            return await request;
        }

        private static void EncodePoints(IEnumerable<Location> points, ref StringBuilder builder)
        {
            // Starting at zero makes the first point absolute; each later point is a delta from
            // the one before.
            var prevLat = 0;
            var prevLon = 0;

            foreach (var point in points)
            {
                // Coordinates become integer units of 1e-5 degrees, so 37.123456 rounds to
                // 3712346.
                var lat = (int)Math.Round(point.Latitude * 1e5);
                var lon = (int)Math.Round(point.Longitude * 1e5);

                EncodeValue(lat - prevLat, ref builder);
                EncodeValue(lon - prevLon, ref builder);

                prevLat = lat;
                prevLon = lon;
            }
        }

        private static void EncodeValue(int value, ref StringBuilder builder)
        {
            // Folding the sign into the low bit turns -1 into 1 and 5 into 10, so small magnitudes
            // of either sign stay short.
            var sgn = value << 1;
            if (value < 0) sgn = ~sgn;

            var v = sgn;
            // Emits 5-bit chunks, low bits first. Every chunk but the last gets 0x20, and 63 is
            // added to each, so 100 folds to 200 and encodes as 'g' then 'E'.
            while (v >= 0b0010_0000)
            {
                builder.Append((char)((0b0010_0000 | (v & 0b1_1111)) + 63));
                v >>= 5;
            }
            builder.Append((char)(v + 63));
        }

        private struct ElevationResponseSchema
        {
            [JsonProperty(PropertyName = "results")]
            public ElevationResponseDataSchema[] Results;
        }

        private struct ElevationResponseDataSchema
        {
            [JsonProperty(PropertyName = "elevation")]
            public float? Elevation;
        }
    }
}
