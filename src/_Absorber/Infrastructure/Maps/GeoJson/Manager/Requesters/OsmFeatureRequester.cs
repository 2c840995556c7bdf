/*
 * Requests place features from a GeoServer-style feature query for the current map view, and skips
 * requests while the view barely moves. Availability combines an externally set flag with the
 * "point" render layer status. InitializeAsync reads that status once the layer manager exists,
 * then tracks it through LayerChanged. PerformRequest keeps a dead-zone box and the zoom of the
 * last fetch. If the zoom stays within 0.5 and the new center lies in that box, it returns null;
 * otherwise it refreshes the cache, builds the URL with GetRequest, and downloads through the
 * static overload, which deserializes the GeoJSON and tags its features.
 */
using _Absorber.Core.Services.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Features;
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using Microsoft.Geospatial;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters
{
    [AbsLog("")]
    [JetBrains.Annotations.UsedImplicitly]
    public class OsmFeatureRequester : IFeatureRequester, _Absorber.Core.Services.Definition.IServiceProvider
    {
        /// <summary>
        /// Stays false until InitializeAsync finds the layer manager, so Enabled reports false
        /// until then.
        /// </summary>
        private bool _isLayerEnabled   = false;
        private bool _externalEnabled  = false;

        // Cached data for the "walk" optimization
        private Microsoft.Geospatial.GeoBoundingBox _prevBox;
        private float  _prevZoom;
        
        // Thresholds for zoom and pan re-request needs
        private const float ZoomEpsilon  = 0.5f;
        private const double DeadZoneScale = 0.5; // 50% of view dimensions in either direction

        private static readonly Lazy<FeatureCollection> DefaultCollection = new(() => new FeatureCollection());

        public string LayerName => "osmDefault";

        /// <summary>
        /// Setting changes only the external flag; reading also requires the point layer to be on.
        /// </summary>
        public bool Enabled
        {
            get => _externalEnabled && _isLayerEnabled;
            set => _externalEnabled = value;
        }

        private readonly Uri _geoServerPart;
        
        public event Action<ServiceState> StateChanged;

        public OsmFeatureRequester(Core.Services.Definition.OverlayLayerDefinition definition)
        {
            _geoServerPart = new Uri(definition.UriTemplate, UriKind.Relative);
            _prevBox = default;
            // Started without awaiting, so the constructor returns before the layer subscription
            // exists.
            InitializeAsync().Forget();
        }

        private async UniTaskVoid InitializeAsync()
        {
            Enabled = true;
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<RenderLayerManager>.Instance != null);

            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += OnLayerChanged;
            _isLayerEnabled = AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus("point");
        }

        public async UniTask<FeatureCollection> PerformRequest(Microsoft.Geospatial.GeoBoundingBox mapBounds, CancellationToken token)
        {
            // This branch is also taken before InitializeAsync has read the layer status.
            if (!Enabled || string.IsNullOrEmpty(Settings.Raw.DataPath.GeoServerPath))
            {
                Logger.ZLogError($"Attempted to perform a request on a disabled or invalid OSM requester");
                return null;
            }

            if (AbsorberNetworkSingleton<RenderLayerManager>.Instance == null ||
                !AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus("point"))
            {
                // With the layer off, the cached dead-zone is reset and the shared empty
                // collection is returned rather than null.
                _prevBox = default;
                return DefaultCollection.Value;
            }

            // 1) compute tight zoom‐level check
            var zoom  = Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetZoomLevel();
            var sameZoom = UnityEngine.Mathf.Abs(_prevZoom - zoom) < ZoomEpsilon;

            var center = mapBounds.Center;

            // 2) bail if zoom is roughly same AND our center stays inside the dead-zone
            if (sameZoom && _prevBox.Intersects(center))
            {
                // Null here marks a skipped fetch, distinct from the empty collection returned
                // when the layer is off.
                return null;
            }

            // 3) else refetch with fresh extrapolation
            var dx   = center.LatitudeInDegrees  - mapBounds.TopRight.LatitudeInDegrees;
            var dy   = center.LongitudeInDegrees - mapBounds.TopRight.LongitudeInDegrees;
            var builder = new GeoBoundingBoxBuilder();
            builder.Grow(new LatLon(center.LatitudeInDegrees + dx * DeadZoneScale,
                center.LongitudeInDegrees + dy * DeadZoneScale));
            builder.Grow(new LatLon(center.LatitudeInDegrees  - dx * DeadZoneScale,
                center.LongitudeInDegrees  - dy * DeadZoneScale));

            // The cache is updated before the download. A failed or cancelled download therefore
            // still suppresses refetches until the center leaves the new box or the zoom changes
            // by 0.5 or more.
            _prevBox  = builder.ToGeoBoundingBox();
            _prevZoom = zoom;

            return await PerformRequest(GetRequest(mapBounds, Settings.Raw.DataPath.GeoServerPathUri), token);
        }

        /// <summary>
        /// Only "point" events count. Turning that layer off also resets the dead-zone; turning it
        /// on keeps it.
        /// </summary>
        private void OnLayerChanged((string layerName, bool status) layerStatus)
        {
            if (layerStatus.layerName != "point")
            {
                return;
            }

            _isLayerEnabled = layerStatus.status;
            if (_isLayerEnabled)
            {
                return;
            }

            _prevBox = default;
        }

        private static async UniTask<FeatureCollection> PerformRequest(string req, CancellationToken token)
        {
            // An empty query string gives a new empty collection. An empty reply, or any exception
            // including cancellation, gives the shared empty collection.
            if (string.IsNullOrEmpty(req))
            {
                return new FeatureCollection();
            }

            var HttpClient = AbsHttpClient.GetClient();
            try
            {
                var geoJsonString = await HttpClient.GetAsString(req, token);
                if (string.IsNullOrEmpty(geoJsonString))
                {
                    return DefaultCollection.Value;
                }

                var geoJson = await _Absorber.Core.Maps.GeoJson.Core.NetTopologySuiteExtensions.DeserializeAsync(geoJsonString, token);
                
                // Adds the "OsmLabel" custom tag to the parsed collection; if deserialization
                // yields null, tagging is skipped and null is returned.
                geoJson?.AddCustomTags("OsmLabel");
                return geoJson;
            }
            catch
            {
                return DefaultCollection.Value;
            }
        }

        private string GetRequest(Microsoft.Geospatial.GeoBoundingBox boundingBox, Uri uri)
        {
            // Resolves the definition's relative part against the configured server URI; the
            // parameters below are appended to that text as they are.
            var baseUri = new Uri(uri, _geoServerPart);

            var getBuilder = new StringBuilder();

            getBuilder.Append(baseUri);
            getBuilder.Append("&typeName=osm:osm_places");

            getBuilder.Append("&maxFeatures=150");
            getBuilder.Append("&sortBy=z_order D");
            // Bounding box
            getBuilder.Append(string.Format(CultureInfo.InvariantCulture, "&bbox={0},{1}", boundingBox.BottomLeft.LongitudeInDegrees, boundingBox.BottomLeft.LatitudeInDegrees));
            getBuilder.Append(string.Format(CultureInfo.InvariantCulture, ",{0},{1},EPSG:4326", boundingBox.TopRight.LongitudeInDegrees, boundingBox.TopRight.LatitudeInDegrees));

            // Output format
            getBuilder.Append("&outputFormat=application/json");

            return getBuilder.ToString();
        }

        #region Logging Part
        private static Lazy<ILogger> _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<OsmFeatureRequester>());
        private static ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<OsmFeatureRequester>());
            }
        }
        #endregion
    }
}
