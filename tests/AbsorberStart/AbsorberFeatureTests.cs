using System.Collections.Generic;
using System.Linq;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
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
        public void AUrlVectorLayerOfTheServicesPressedInTheXrPlacemarksMenuBecomesASharedFeatureCollectionWhosePointsAreDrawn()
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
            var session = StartXrWithMap(files: servicesFile);

            // The server makes the layer a shared collection of its own, which the placemarks menu lists; pressed there, it
            // downloads the layer, sends it to the clients in chunks, and the host's client draws one pooled visual per feature.
            var features = DynamicFeatureObjectManager.Instance;
            NetworkFeatureCollection Layer() => features.AllFeatureCollections.FirstOrDefault(c => c.LayerName == "Loopback points");
            Assert.True(session.RunUntil(() => Layer() != null), "the layer got no collection");
            var grid = OpenFromHandMenu(session, "Placemarks", "PlacemarksMenu").transform.Find("Grid");
            var entry = Layer().LayerId.ToString();
            Assert.True(session.RunUntil(() => grid.Find(entry) is { gameObject.activeSelf: true }), "the layer was not listed");
            XrHand.Press(grid.gameObject, entry);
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
            // One place with colours of its own, its fill opacity a JSON number.
            var coloured = Point("Oerlikon", 8.545, 47.41);
            coloured["properties"]!["stroke"] = "#0000ff";
            coloured["properties"]!["fill"] = "#ff0000";
            coloured["properties"]!["fill-opacity"] = 0.5;
            var places = new JObject { ["type"] = "FeatureCollection", ["features"] = new JArray(Point("Zurich", 8.54, 47.37), coloured) };
            using var geoServer = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/geoserver/wfs"] = Utf8(places.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "OverlayLayer", ["ServiceName"] = "Street labels", ["Provider"] = "StreetLabels",
                ["UriTemplate"] = "geoserver/wfs?service=WFS&version=1.0.0&request=GetFeature"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            WriteSettings(isHost: true, servicesFile.BaseUrl + "/Services.json", geoServerPath: geoServer.BaseUrl);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            FreshFeatureVisualPools();
            // The labels are drawn on a machine whose culture writes a decimal comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The feature window of the map's view is asked for the OSM places (the settings' GeoServerPath with the
                // layer's path), and each place becomes a label visual.
                static IEnumerable<PointFeatureObjectVisualizer> Visuals() => Object.FindObjectsByType<PointFeatureObjectVisualizer>(FindObjectsSortMode.None)
                    .Where(v => v.FeatureObject != null);
                Assert.True(session.RunUntil(() => Visuals().Count() == 2), "the labels were not drawn: " + string.Join(",", geoServer.Requested));
                Assert.Equal(new[] { "Oerlikon", "Zurich" }, Visuals().Select(v => v.FeatureName).OrderBy(n => n));
                Assert.Contains("/geoserver/wfs", geoServer.Requested);
                // The coloured place's fill opacity reads as 0.5, so its label has a backplate.
                var backplate = Visuals().Single(v => v.FeatureName == "Oerlikon").transform.Find("Backplate").gameObject;
                Assert.True(session.RunUntil(() => backplate.activeSelf), "the coloured label's backplate stayed hidden");
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ZoomedInByTheUiClientTheMapillaryOverlayParsesTheFileServersVectorTilesIntoStreetImages()
        {
            // The file server (offline: the settings' online check never passes) holds every level-14 Mapillary tile: a grid
            // of street images across the tile.
            var services = new JArray(new JObject
            {
                ["Type"] = "OverlayLayer", ["ServiceName"] = "Street images", ["Provider"] = "Mapillary", ["UriTemplate"] = "http://127.0.0.1:1/online/", ["ApiKey"] = "key"
            });
            using var files = new LoopbackFileServer(path => path switch
            {
                "/Services.json" => Utf8(services.ToString()),
                "/catalog_absorber.json" => Utf8("{}"),
                _ when path.StartsWith("/Mapillary/14/") => MapillaryTile(path),
                _ => null
            });
            var session = StartUiSoloHost(files, fileServerPath: files.BaseUrl);
            FreshFeatureVisualPools();
            Assert.True(session.RunUntil(() => _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.IsValidAndLoaded
                && _Absorber.Core.Services.Camera.CamHeightData.Instance.IsSetup), "the map did not load");

            // The pointer over the middle of the view, the mouse wheel turned until the map shows level 18 (tiles are asked for
            // from level 14 on, their image points shown from the tile cache's leaf level 18).
            var mouse = UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Mouse>();
            UnityEngine.InputSystem.LowLevel.InputState.Change(mouse.position, new Vector2(Screen.width / 2f, Screen.height / 2f));
            var zoom = ((_Absorber.Infrastructure.InputManager.InputMapping)typeof(_Absorber.Infrastructure.InputManager.ActionMaps.ActionMapContainer)
                .GetField("_controller", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .GetValue(_Absorber.Infrastructure.InputManager.ActionMaps.ActionMapContainer.Instance)).asset.FindActionMap("WorldMap").FindAction("Zoom");
            var map = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current;
            zoom.Trigger(UnityEngine.InputSystem.InputActionPhase.Started, 1f);
            Assert.True(session.RunUntil(() =>
            {
                zoom.Trigger(UnityEngine.InputSystem.InputActionPhase.Performed, 5f);
                return map.GetZoomLevel() >= 18;
            }), "the map was not zoomed in: " + map.GetZoomLevel());

            // The view's tiles come from the file server (the online address is never asked) at the tile cache's root level 14,
            // and their image points are drawn.
            static IEnumerable<MapillaryImagePointVisualizer> Images() => Object.FindObjectsByType<MapillaryImagePointVisualizer>(FindObjectsSortMode.None)
                .Where(v => v.FeatureObject != null);
            Assert.True(session.RunUntil(() => Images().Any()), "no street image was drawn: " + string.Join(",", files.Requested.Distinct()));
            Assert.StartsWith("MapillaryImageID:", Images().First().name);
            UnityEngine.InputSystem.InputSystem.RemoveDevice(mouse);
            Assert.Equal(0, session.Quit());
        }

        /// <summary>A Mapbox vector tile (/Mapillary/z/x/y.pbf) whose "image" layer holds 16 x 16 street images across the tile.</summary>
        static byte[] MapillaryTile(string path)
        {
            var parts = path.TrimEnd(".pbf".ToCharArray()).Split('/');
            var tile = new NetTopologySuite.IO.VectorTiles.Tiles.Tile(int.Parse(parts[3]), int.Parse(parts[4]), int.Parse(parts[2]));
            var layer = new NetTopologySuite.IO.VectorTiles.Layer { Name = "image" };
            for (var i = 0; i < 16; i++)
            for (var j = 0; j < 16; j++)
                layer.Features.Add(new NetTopologySuite.Features.Feature(
                    new NetTopologySuite.Geometries.Point(tile.Left + (i + 0.5) * (tile.Right - tile.Left) / 16, tile.Bottom + (j + 0.5) * (tile.Top - tile.Bottom) / 16),
                    new NetTopologySuite.Features.AttributesTable { { "id", 4711L + i * 16 + j }, { "compass_angle", 90.0 }, { "is_pano", false } }));
            var vectorTile = new NetTopologySuite.IO.VectorTiles.VectorTile { TileId = tile.Id };
            vectorTile.Layers.Add(layer);
            using var bytes = new System.IO.MemoryStream();
            NetTopologySuite.IO.VectorTiles.Mapbox.MapboxTileWriter.Write(vectorTile, bytes);
            return bytes.ToArray();
        }

        /// <summary>A player makes the pools of its feature visuals once; those of a start earlier in this process hold that
        /// start's (destroyed) visuals, so they are made again from this start's visuals.</summary>
        static void FreshFeatureVisualPools()
        {
            var pools = (System.Lazy<_Absorber.Infrastructure.Maps.GeoJson.Manager.FeatureVisualizationPools>)typeof(_Absorber.Infrastructure.Maps.GeoJson.Manager.FeatureVisualizationFactory)
                .GetField("LazyPools", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
            if (pools.IsValueCreated) typeof(_Absorber.Infrastructure.Maps.GeoJson.Manager.FeatureVisualizationPools).GetConstructor(System.Type.EmptyTypes)!.Invoke(pools.Value, null);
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
