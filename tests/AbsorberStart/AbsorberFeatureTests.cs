using System.Collections.Generic;
using System.Linq;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections;
using Absorber.Player;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's vector layers and networked feature collections in the app as `player absorber` starts it.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void AUrlVectorLayerOfTheServicesBecomesASharedFeatureCollectionWhosePointsAreDrawn()
        {
            var geoJson = new JObject
            {
                ["type"] = "FeatureCollection",
                ["features"] = new JArray(
                    Point("Alpha", 8.5, 47.4), Point("Bravo", 8.6, 47.5))
            };
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/points.geojson"] = Utf8(geoJson.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "ExternalVectorLayer", ["ServiceName"] = "Loopback points", ["Provider"] = "Url",
                ["UriTemplate"] = files.BaseUrl + "/points.geojson"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // The server makes the layer a shared collection of its own; switched on (as the layer menus do), it downloads
            // the layer, sends it to the clients in chunks, and the host's client draws one pooled visual per feature.
            var features = DynamicFeatureObjectManager.Instance;
            NetworkFeatureCollection Layer() => features.AllFeatureCollections.FirstOrDefault(c => c.LayerName == "Loopback points");
            Assert.True(session.RunUntil(() => Layer() != null), "the layer got no collection");
            Layer().DownloadFeatures();
            Assert.True(session.RunUntil(() => Layer() is { IsInitialized: true } layer && layer.FeatureCollection.Count == 2),
                "the layer's features did not arrive: " + string.Join(",", files.Requested) + " "
                + string.Join(",", features.AllFeatureCollections.Select(c => c.LayerName + ":" + c.FeatureCollection.Count)));
            Assert.Contains("/points.geojson", files.Requested);
            var layer = Layer();
            Assert.True(NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(layer.LayerId));
            Assert.True(NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionDynamic(layer.LayerId));
            Assert.True(session.RunUntil(() => Names().Count == 2), "the points were not drawn: " + string.Join(",", Names()));
            Assert.Equal(new[] { "Alpha", "Bravo" }, Names().OrderBy(n => n));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheStreetLabelsOverlayAsksTheGeoServerForThePlacesInViewAndLabelsThem()
        {
            var places = new JObject { ["type"] = "FeatureCollection", ["features"] = new JArray(Point("Zurich", 8.54, 47.37)) };
            using var geoServer = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/geoserver/wfs"] = Utf8(places.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "OverlayLayer", ["ServiceName"] = "Street labels", ["Provider"] = "StreetLabels",
                ["UriTemplate"] = "geoserver/wfs?service=WFS&version=1.0.0&request=GetFeature"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            WriteSettings(isHost: true, servicesFile.BaseUrl + "/Services.json", geoServerPath: geoServer.BaseUrl);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });

            // The feature window of the map's view is asked for the OSM places (the settings' GeoServerPath with the
            // layer's path), and each place becomes a label visual.
            static IEnumerable<string> Labels() => Object.FindObjectsByType<_Absorber.Infrastructure.Maps.GeoJson.Impl.PointFeatureObjectVisualizer>(FindObjectsSortMode.None)
                .Where(v => v.FeatureObject != null).Select(v => v.FeatureName);
            Assert.True(session.RunUntil(() => Labels().Any()), "no label was drawn: " + string.Join(",", geoServer.Requested));
            Assert.Equal("Zurich", Assert.Single(Labels()));
            Assert.Contains("/geoserver/wfs", geoServer.Requested);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMapillaryOverlayOfflineAsksTheFileServerForTheVectorTilesOfTheView()
        {
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]>());
            var services = new JArray(new JObject
            {
                ["Type"] = "OverlayLayer", ["ServiceName"] = "Street images", ["Provider"] = "Mapillary",
                ["UriTemplate"] = files.BaseUrl + "/online/", ["ApiKey"] = "key"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            WriteSettings(isHost: true, servicesFile.BaseUrl + "/Services.json", fileServerPath: files.BaseUrl);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.IsValidAndLoaded), "the map did not load");

            // Street images start at zoom 14; zoomed in to 15, the app (offline: the settings' online check never passed)
            // asks the file server for the Mapillary tiles the view covers, at the tile cache's root level 14, never the
            // online address.
            var centre = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetMapCenterLatLong();
            _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(centre.Latitude, centre.Longitude, 15, cancelTrack: false);
            var tile = new Microsoft.Geospatial.TilePosition(new Microsoft.Geospatial.TileLevelOfDetail(14),
                new Microsoft.Geospatial.LatLon(centre.Latitude, centre.Longitude));
            Assert.True(session.RunUntil(() => files.Requested.Contains($"/Mapillary/14/{tile.X}/{tile.Y}.pbf")),
                "the centre's tile was not asked for: " + string.Join(",", files.Requested.Distinct()));
            Assert.DoesNotContain(files.Requested, p => p.StartsWith("/online/"));
            Assert.Equal(0, session.Quit());
        }

        static List<string> Names() => Object.FindObjectsByType<_Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers.PointVisualizerStrategy>(FindObjectsSortMode.None)
            .Where(p => p.DynamicFeature != null).Select(p => p.GetComponentInChildren<TMPro.TMP_Text>().text).ToList();

        static JObject Point(string name, double lon, double lat) => new()
        {
            ["type"] = "Feature",
            ["properties"] = new JObject { ["name"] = name },
            ["geometry"] = new JObject { ["type"] = "Point", ["coordinates"] = new JArray(lon, lat) }
        };
    }
}
