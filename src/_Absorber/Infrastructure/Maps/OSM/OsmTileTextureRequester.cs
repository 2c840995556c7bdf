/*
 * Builds WMS GetMap URLs for a GeoServer OSM layer and downloads them as Unity textures. Both
 * public entry points go through BuildRequest. BuildRequest reads the endpoint and resolution from
 * Settings and picks the layer from the zoom of the global active map, so the same box can give
 * different URLs as the map zooms. GetTileForCoordinates fetches that URL and decodes the PNG
 * bytes into a square Texture2D on the main thread. It returns null when there is no endpoint or
 * the response fails.
 */
using System;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Maps.TextureTiles;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.OSM
{
    public class OsmTileTextureRequester : ITileTextureRequester
    {
        public async UniTask<Texture2D> GetTileForCoordinates(GeoBoundingBox boundingBox, CancellationToken token)
        {
            var request = BuildRequest(boundingBox, Settings);

            // An empty string means Settings has no Endpoint, so no request is sent and the caller
            // gets null.
            if (string.IsNullOrEmpty(request)) return null;

            using var httpClient = new HttpClient();

            try
            {
                var response = await httpClient.GetAsync(request, token);

                // Cancellation seen after the response has arrived returns null. Cancellation
                // during GetAsync throws instead and reaches the catch below.
                if (!response.IsSuccessStatusCode || token.IsCancellationRequested)
                {
                    return null;
                }

                var data = await response.Content.ReadAsByteArrayAsync();

                // Texture2D must be created on Unity's main thread, and the awaits above may
                // resume on another thread.
                await UniTask.SwitchToMainThread();

                var tex = new Texture2D(Settings.Resolution, Settings.Resolution) {
                    name = "osmLayer" + boundingBox
                };
                // LoadImage resizes the texture to the decoded image's own size, so Resolution
                // only sets the starting size.
                tex.LoadImage(data);
                tex.Apply();
                return tex;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // The exception is logged and rethrown, so callers still see failures, including
                // cancellation thrown by GetAsync.
                throw;
            }
        }

        public string GetTileUrlForCoordinates(GeoBoundingBox boundingBox)
        {
            return BuildRequest(boundingBox, Settings);
        }

        /// <summary>
        /// Gets a single WMS tile that represents a given LatLong boundingBox
        /// </summary>
        /// <param name="bottomLeft">bottom lat long of the boundingBox</param>
        /// <param name="topRight">top lat long of the boundingBox</param>
        /// <returns></returns>
        public UniTask<Texture2D> GetTileForCoordinates(LatLon bottomLeft, LatLon topRight, System.Threading.CancellationToken token = default)
        {
            return GetTileForCoordinates(new GeoBoundingBox(bottomLeft, topRight), token);
        }

        /// <summary>
        /// Build the request from a number of user defined settings
        /// </summary>
        /// <param name="boundingBox">GeoBoundingBox"></param>
        /// <param name="settings">TextureTileRequestSettings</param>
        /// <returns></returns>
        private static string BuildRequest(GeoBoundingBox boundingBox, TextureTileRequestSettings settings)
        {
            if (settings.Endpoint == null)
            {
                return "";
            }
            var tileRequestEndpoint = settings.Endpoint.AbsoluteUri;

            // The path is appended as-is, so the endpoint URI must end with a slash for the path
            // to follow the host's own path.
            tileRequestEndpoint += "geoserver/osm/wms?";
            var zoomLevel = ActiveMap.ActiveMap.Current.GetZoomLevel();
            // A zoom of 6 selects osm:countries. A zoom of 6.5 or more, such as 7, selects
            // osm:roads.
            var layers = zoomLevel < 6.5f ? "osm:countries" : "osm:roads";
            var builder = new System.Text.StringBuilder();
            builder.Append(tileRequestEndpoint);
            builder.Append("request=GetMap&service=WMS&version=1.1.1");
            builder.Append("&layers=" + layers);
            builder.Append("&styles=");
            builder.Append(string.Format("&srs=EPSG:{0}", settings.EpsgSource));
            builder.Append(string.Format("&transparent={0}", settings.Transparent));
            builder.Append(string.Format("&width={0}&height={1}", settings.Resolution, settings.Resolution));
            // Invariant culture keeps dots as decimal separators. For a box from lat 10, lon 20 to
            // lat 11, lon 21, the result is "&bbox=20,10,21,11", with longitude first.
            builder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "&bbox={0},{1}", boundingBox.BottomLeft.LongitudeInDegrees, boundingBox.BottomLeft.LatitudeInDegrees));
            builder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, ",{0},{1}", boundingBox.TopRight.LongitudeInDegrees, boundingBox.TopRight.LatitudeInDegrees));
            builder.Append("&format=image/png");
            return builder.ToString();
        }

        /// <summary>
        /// WMSTileBuilderSettings stores information about the WMS tile requester
        /// </summary>
        public TextureTileRequestSettings Settings { get; set; } =
            TextureTileRequestSettings.Default;
    }
}
