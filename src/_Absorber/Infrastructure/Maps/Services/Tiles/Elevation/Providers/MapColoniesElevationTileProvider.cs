/*
 * Fetches an 8×8 grid of elevations for a map tile by POSTing the grid's latitude/longitude points
 * as JSON and turning the heights in the reply into a short array. GetTileDataInternal calls
 * RequestTile, which builds the point grid from the tile's bounds, adds the product type read from
 * the layer definition's Data (or "MIXED" when there is none) and posts it to the formatter's URL.
 * The reply must pass the status check, hold exactly one point per sample and contain at least one
 * known height. Missing heights are then filled and the points ordered by latitude. A 401 or 403
 * raises StateChanged with NotAuthorized; other rejected replies return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using Newtonsoft.Json;
using ZLogger;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using HttpClient = _Absorber.Core.HttpClient.DnsClient.DnsHttpClient;
using UnityEngine;
using _Absorber.Core.Maps.Tiles.Elevation;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public class MapColoniesElevationTileProvider : ElevationTileProviderBase
    {
        /// <summary>
        /// Orders doubles from largest to smallest, so the output rows run from the highest
        /// latitude down.
        /// </summary>
        static readonly InverseCompare Comparer = new();

        /// <summary>
        /// The logger is built on first use rather than when the type loads.
        /// </summary>
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapColoniesElevationTileProvider>());
        static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Unity runs this at subsystem registration when play starts; a logger built in an
            // earlier run is dropped so the next Logger access creates a fresh one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<MapColoniesElevationTileProvider>());
            }
        }

        private readonly DefaultUrlTemplateFormatter _formatter;
        /// <summary>
        /// Stays null when the definition has no Data; RequestTile then sends "MIXED".
        /// </summary>
        private readonly string _productType;

        /// <summary>
        /// The tile is a fixed 8×8 grid: RequestTile posts exactly 64 points, and
        /// GetTileDataInternal drops replies of any other length.
        /// </summary>
        public override int TileResolution => 8;

        public override event Action<ServiceState> StateChanged;

        public MapColoniesElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            _formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);

            if (definition.Data != null)
            {
                var json = definition.Data.ToObject<DataSchema>();
                _productType = json.ProductType;
            }

            // Logs the formatter's example output once, so the configured request shape shows up
            // in the log.
            var requestType = _formatter.FormatExample();
            Logger.ZLogInformation($"{definition.ServiceName}'s service requesting with {requestType}");
        }

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default)
        {
            var response = await RequestTile(x, y, z, cancellationToken);
            // RequestTile returns null when serializing or posting throws.
            if (response == null)
            {
                return null;
            }
            // An auth rejection is reported through StateChanged as well as yielding no tile, so
            // listeners can mark the service as not authorized.
            if (response.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.Unauthorized)
            {
                StateChanged?.Invoke(ServiceState.NotAuthorized);
                return null;
            }
            if (response?.IsSuccessStatusCode == false)
            {
                return null;
            }

            var result = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            var postData = JsonConvert.DeserializeObject<ElevationResponseSchema>(result);
            // A reply with any count other than 64 points cannot fill the grid and is dropped.
            if (postData.Data.Length != TileResolution * TileResolution)
            {
                return null;
            }

            // Finds the smallest reported height, skipping points that have none; if no point has
            // a height the tile is dropped.
            float? lowest = null;
            for (var i = 0; i < postData.Data.Length; i++)
            {
                if (!postData.Data[i].Height.HasValue)
                {
                    continue;
                }
                if (!lowest.HasValue)
                {
                    lowest = postData.Data[i].Height.Value;
                }
                else if (lowest.Value > postData.Data[i].Height.Value)
                {
                    lowest = postData.Data[i].Height.Value;
                }
            }
            if (!lowest.HasValue)
            {
                return null;
            }

            // Missing heights take the lowest known height, then mslOffset is added and the sum
            // truncated to short: heights [12.7, null, 9.2] with offset 3 give [15, 12, 12].
            // Points are ordered by latitude, highest first, and LINQ's stable sort keeps points
            // with equal latitude in the reply's order.
            return postData.Data
                .OrderBy(p => p.Latitude, Comparer).ThenBy(p => p.Latitude, Comparer)
                .Select(p => (short)((p.Height ?? lowest.Value) + mslOffset))
                .ToArray();
        }

        private async UniTask<HttpResponseMessage> RequestTile(int x, int y, int z, CancellationToken cancellationToken = default)
        {
            // The URL has no tile coordinates in it; the tile is chosen only through the posted
            // positions.
            var requestUri = _formatter.Format();

            double left = 0, right = 0, top = 0, bottom = 0;
            TileOperations.CalculateBounds(TileOperations.ToTileId(new TilePosition(new TileLevelOfDetail((short)z), x, y)),
                out left, out right, out top, out bottom);
            // positions[j + k*8] holds column j (longitude, left to right) and row k (latitude,
            // bottom to top). Dividing by TileResolution - 1 puts the first and last samples on
            // the tile edges. Example: j = 0, k = 1 is index 8 with lat = bottom + (top -
            // bottom)/7, and k = 7 gives lat = top.
            var positions = new LocationPostRequestSchema[TileResolution * TileResolution];
            for (int j = 0; j < TileResolution; j++)
            {
                for (int k = 0; k < TileResolution; k++)
                {
                    var lat = bottom + (top - bottom) * ((double)k / (TileResolution - 1));
                    var lon = left + (right - left) * ((double)j / (TileResolution - 1));
                    positions[j + k * TileResolution] = new LocationPostRequestSchema
                    {
                        Latitude = lat,
                        Longitude = lon,
                    };
                }
            }

            var bodyNoSchema = new PostRequestSchema
            {
                Positions = positions,
                ProductType = _productType ?? "MIXED"
            };

            using var handler = new HttpClientHandler();
            {
                // Manual means the handler does not pick client certificates from the store by
                // itself.
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
            }

            using var httpClient = new HttpClient(handler);
                try
                {
                    var body = new StringContent(JsonConvert.SerializeObject(bodyNoSchema, Formatting.None), Encoding.UTF8, "application/json");

                    return await httpClient.PostAsync(requestUri, body, cancellationToken);
                }
                catch (Exception)
                {
                    return null;
                }
        }

        private class InverseCompare : IComparer<double>
        {
            public int Compare(double x, double y) => y.CompareTo(x);
        }

        /// <summary>
        /// Shape of the layer definition's Data, read only for the product type.
        /// </summary>
        private struct DataSchema
        {
            [JsonProperty(PropertyName = "productType")] public string ProductType;
        }

        private struct ElevationResponseSchema
        {
            [JsonProperty(PropertyName = "data")] public ElevationResponseDataSchema[] Data;
        }

        private struct ElevationResponseDataSchema
        {
            [JsonProperty(PropertyName = "latitude")] public double Latitude;
            [JsonProperty(PropertyName = "longitude")] public double Longitude;
            /// <summary>
            /// Nullable because a point can come back without a height; these are filled from the
            /// tile's lowest height.
            /// </summary>
            [JsonProperty(PropertyName = "height")] public float? Height;
            [JsonProperty(PropertyName = "productId")] public string ProductId;
        }

        private struct PostRequestSchema
        {
            [JsonProperty(PropertyName = "positions")] public LocationPostRequestSchema[] Positions;
            [JsonProperty(PropertyName = "productType")] public string ProductType;
        }

        /// <summary>
        /// One posted sample point; RequestTile fills these in grid order.
        /// </summary>
        private struct LocationPostRequestSchema
        {
            [JsonProperty(PropertyName = "latitude")] public double Latitude;
            [JsonProperty(PropertyName = "longitude")] public double Longitude;
        }
    }
}
