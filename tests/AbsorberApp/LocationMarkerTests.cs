using System.Collections.Generic;
using System.IO;
using _Absorber.App.Markers.LocationMarker;
using _Absorber.Settings.Json;
using _Absorber.Settings.Raw;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // Location markers: the server's marker manager keeps its layers in a JSON file in the cache
    // folder. On the first start, with no file, it writes a template layer there for the user to
    // fill in.
    [Collection(EngineCollection.Name)]
    public class LocationMarkerTests
    {
        [Fact]
        public void TheServerSeedsTheMarkerCacheWithATemplateLayer()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var markers = TestScene.Inactive("LocationMarkerManager");
                markers.AddComponent<NetworkObject>();
                markers.AddComponent<LocationMarkerManager>();
                markers.SetActive(true);
                var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
                scene.Frames(1);
                Assert.True(manager.StartHost());
                scene.Frames(2);

                var file = DataPath.CachedDataPath + "/LocationsData.json";
                Assert.True(File.Exists(file));
                var layers = JsonSerializer.LoadFromJson<Dictionary<string, LocationMarkerManager.Layer>>(file);
                var template = Assert.Single(Assert.Single(layers).Value.Markers);
                Assert.Equal("testLayer", Assert.Single(layers).Key);
                Assert.Equal("Template Marker", template.name);
                Assert.Equal("", template.text);
                // The template has no text, so nothing is shared with the clients.
                Assert.Equal(0, LocationMarkerManager.Instance.networkMarkers.Count);
                manager.Shutdown();
            });
        }
    }
}
