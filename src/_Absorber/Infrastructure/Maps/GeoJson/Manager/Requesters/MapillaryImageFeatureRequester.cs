/*
 * Fetches image points for a map area as a feature collection from a web service whose base URL
 * and API key come from an overlay layer definition. PerformRequest checks the Enabled flag and
 * the render layer's status, builds a bounding-box query URL, and sends it with UnityWebRequest.
 * The JSON reply is turned into features through MapillaryImageQueryResult. Failures are logged
 * with the API key masked and end in either null or a shared empty collection.
 */
using System;
using System.Threading;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Services.Abstract;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.Mapillary;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NetTopologySuite.Features;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters
{
    [AbsLog("")]
    [Obsolete]
    public class MapillaryImageFeatureRequester : IFeatureRequester, _Absorber.Core.Services.Definition.IServiceProvider
    {
        private const string AccessToken = "access_token=";

        private const string Limit = "&limit=200";

        private const string Fields = "&fields=id,computed_geometry";

        private static Lazy<ILogger>                    _loggerLazy        = new(() => Core.Extensions.Logging.ZLog.GetLogger<MapillaryImageFeatureRequester>());
        /// <summary>
        /// One empty collection is reused for the layer-off and exception results, so all of those
        /// callers receive the same instance.
        /// </summary>
        private static readonly Lazy<FeatureCollection> DefaultCollection = new(() => new FeatureCollection());

        public string LayerName => "mapillary";
        public bool   Enabled   { get; set; }

        private readonly string _baseUrl;
        private readonly string _apiKey;

        public event Action<ServiceState> StateChanged;

        public MapillaryImageFeatureRequester(Core.Services.Definition.OverlayLayerDefinition definition)
        {
            _baseUrl = definition.UriTemplate;
            // A missing key fails construction; the key is needed both in every request URL and
            // for masking log output.
            _apiKey  = definition.ApiKey ?? throw new ArgumentNullException(nameof(definition), "Mapillary Service is missing API Key");

            Enabled = true;
        }

        public async UniTask<FeatureCollection> PerformRequest(Microsoft.Geospatial.GeoBoundingBox mapBounds, CancellationToken token)
        {
            // When disabled, the method returns null. A missing manager or a hidden layer instead
            // returns the shared empty collection.
            if (!Enabled)
                return null;

            if (RenderLayerManager.Instance == null || !RenderLayerManager.Instance.GetLayerStatus(LayerName))
                return DefaultCollection.Value;

            try
            {
                var url = GetRequestUrl(mapBounds);

                var (isCancelled, result) = await UnityWebRequest.Get(url).SendWebRequest()
                    .WithCancellation(token)
                    .SuppressCancellationThrow();

                // Cancellation through the token comes back as a flag rather than an exception, so
                // it ends here with null and never reaches the catch block.
                if (isCancelled)
                {
                    Logger.ZLogWarning($"Request to download {RedactUrl(url)} was destroyed by Unity!");
                    return null;
                }

                if (result.result != UnityWebRequest.Result.Success)
                {
                    Logger.ZLogWarning($"Encountered error downloading from {RedactUrl(url)}: {result.result} {result.responseCode}");
                    return null;
                }

                var resp = JsonConvert.DeserializeObject<MapillaryImageQueryResult>(result.downloadHandler.text);

                // Gives null if the body deserializes to null.
                return resp?.ToFeatureCollection();
            }
            catch (Exception e)
            {
                Logger.ZLogWarning($"Failed to download Mapillary Image: {e.Message}");
                return DefaultCollection.Value;
            }
        }

        private string GetRequestUrl(Microsoft.Geospatial.GeoBoundingBox box)
        {
            // Invariant formatting keeps a dot as the decimal separator. The order is min
            // longitude, min latitude, max longitude, max latitude: a box from lat 10.1, lon 20.2
            // to lat 10.3, lon 20.4 gives &bbox=20.2,10.1,20.4,10.3.
            var bbox = FormattableString.Invariant($"&bbox={box.BottomLeft.LongitudeInDegrees},{box.BottomLeft.LatitudeInDegrees},{box.TopRight.LongitudeInDegrees},{box.TopRight.LatitudeInDegrees}");

            // The base URL is used exactly as given, so the access_token parameter is appended
            // straight to its end.
            return _baseUrl + AccessToken + _apiKey + Limit + Fields + bbox;
        }

        /// <summary>
        /// Replaces every occurrence of the key with *** so that logged URLs do not show it.
        /// </summary>
        private string RedactUrl(string url) => string.IsNullOrEmpty(_apiKey) ? url : url.Replace(_apiKey, "***");

        private static ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<MapillaryImageFeatureRequester>());
            }
        }
    }
}
