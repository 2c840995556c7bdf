using System;
using System.IO;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using Absorber.Player;
using System.Reflection;
using UnityEngine.InputSystem;
using Microsoft.MixedReality.Toolkit;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's session jobs (connection approval, client mode, toolbox content, map layers) in the app as `player absorber` starts it.</summary>
    public partial class AbsorberStartTests
    {
        AbsorberSession StartWith(LoopbackFileServer files, bool isHost, bool dedicatedServer = false, string fileServerPath = "http://127.0.0.1:6062")
        {
            WriteSettings(isHost, files.BaseUrl + "/Services.json", catalogUrl: files.BaseUrl + "/Catalog", fileServerPath: fileServerPath);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root, DedicatedServer = dedicatedServer });
            // The app takes its catalog address once per process (a player starts once); this process started others.
            ContentManager.LoadContentUri();
            return session;
        }

        static byte[] Utf8(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>The file server of a session with no services and the content catalog.</summary>
        static LoopbackFileServer ContentFiles() => new(new Dictionary<string, byte[]>
        {
            ["/Services.json"] = Utf8("[]"),
            ["/catalog_absorber.json"] = Utf8("{}")
        });

        static bool UiSceneLoaded() => SceneManager.GetSceneByName(SceneState.UIClientSceneName).isLoaded;

        /// <summary>`-AppMode UIClient,UIServer` on the app's command line: the solo host listens on loopback:25565; the UI
        /// client waits for the map, the catalog and the services, then stops XR input and loads the desktop UI's scene.</summary>
        AbsorberSession StartUiSoloHost(LoopbackFileServer files, string fileServerPath = "http://127.0.0.1:6062")
        {
            var session = StartWith(files, isHost: false, fileServerPath: fileServerPath);
            session.SettingsManager.ApplicationMode = ApplicationMode.UIClient | ApplicationMode.UIServer;
            Assert.True(session.RunUntil(UiSceneLoaded), "the UI client scene did not load");
            return session;
        }

        [Fact]
        public void ASoloSessionTurnsAwayEveryOtherClientWhateverItsPassword()
        {
            var session = StartHost();
            // `-AppMode SoloClient` on the app's command line (this test process's arguments are not the app's).
            session.SettingsManager.ApplicationMode |= ApplicationMode.SoloClient;

            var refused = AskToJoin(7, "");
            Assert.False(refused.Approved);
            Assert.Equal("Server is running in Solo mode. No connection can be made!", refused.Reason);
            // The host's own client is let in.
            Assert.True(AskToJoin(NetworkManager.ServerClientId, "").Approved);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AUiSoloHostBecomesTheUiClientOnceMapContentAndServicesAreInAndTurnsBackToXrWhenTheSessionEnds()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.Equal(("127.0.0.1", (ushort)25565), (session.Transport.ConnectionData.Address, session.Transport.ConnectionData.Port));
            Assert.Contains("/catalog_absorber.json", files.Requested);
            var clientMode = ClientModeStateManager.Instance;
            Assert.Equal(ApplicationMode.UIClient, clientMode.CurrentApplication & (ApplicationMode.UIClient | ApplicationMode.XRClient));
            Assert.False(((IMixedRealityServiceState)CoreServices.InputSystem).IsEnabled);

            // The session's disconnect clean-up hands the viewer back to the XR client.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ClientModeChanged, ApplicationMode.ARClient);
            Assert.True(session.RunUntil(() => !UiSceneLoaded()), "the UI client scene stayed");
            Assert.Equal(ApplicationMode.XRClient, clientMode.CurrentApplication);
            Assert.True(((IMixedRealityServiceState)CoreServices.InputSystem).IsEnabled);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheToolboxGroupsTheEntriesOfTheServedCatalogAndLoadsTheirBlueprints()
        {
            using var files = ContentFiles();
            var session = StartWith(files, isHost: true);

            // Once the host's session is up, ContentManager loads the catalog from the settings' address (the folder's
            // catalog_absorber.json) and files each toolbox entry under its bundle's group.
            Assert.True(session.RunUntil(() => files.Requested.Contains("/catalog_absorber.json") && ContentManager.IsInitialized
                && ContentManager.ToolBoxBlueprints.Keys.Any(g => g.name == "Markers")), "the catalog's groups were not mapped: "
                + ContentManager.IsInitialized + string.Join(",", ContentManager.ToolBoxBlueprints.Keys.Select(k => k.name)));
            var group = ContentManager.ToolBoxBlueprints.Keys.Single(g => g.name == "Markers");
            var entryId = Assert.Single(ContentManager.ToolBoxBlueprints[group]);
            Assert.Equal(AbsorberContent.MarkerEntry, entryId.guid);

            var entry = Await(session, ToolBoxEntryProvider.GetToolBoxEntry(entryId));
            var blueprintId = new BlueprintIdentifier(AbsorberContent.MarkerBlueprint);
            Assert.Same(entry, ToolBoxEntryProvider.BlueprintToolboxMap[blueprintId]);
            Assert.Equal(blueprintId, entry.GetBlueprint().BlueprintIdentifier);
            var blueprint = Await(session, BlueprintsProvider.Instance.GetBlueprint(blueprintId));
            Assert.Equal(blueprintId, blueprint.BlueprintIdentifier);
            Assert.Equal("Marker", blueprint.BlueprintName);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AnElevationLayerOfTheServicesComesOnAndGivesTheWorldMapTheHeightsOfItsTiles()
        {
            // The layer's server answers every tile with a 32 x 32 grid of 321 m.
            var heights = new byte[32 * 32 * 2];
            for (var i = 0; i < heights.Length; i += 2) BitConverter.TryWriteBytes(heights.AsSpan(i), (short)321);
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/heights.bin"] = heights });
            var services = new JArray(new JObject
            {
                ["Type"] = "ElevationLayer", ["ServiceName"] = "Loopback heights", ["Provider"] = "WebMercator",
                ["UriTemplate"] = files.BaseUrl + "/heights.bin?tile={z}/{x}/{y}", ["Resolution"] = 32
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Once the layer's service is ready, the layer manager switches its first layer on (on by default), and the world
            // map samples the layer's heights.
            var layers = MonoBehaviourSingleton<ElevationServiceManager>.Instance;
            Assert.True(session.RunUntil(() => layers.IsInit), "the elevation layers were not set up");
            Assert.Contains(("Loopback heights", true), layers.GetLayers());
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            float Height() => OnlineMapsElevationManagerBase.GetUnscaledElevation(centre.Longitude, centre.Latitude);
            Assert.True(session.RunUntil(() => Height() != 0f), "the map got no heights: " + string.Join(",", files.Requested));
            Assert.Equal(321f, Height());
            Assert.Contains("/heights.bin", files.Requested);

            // Switched off, the shared layer state follows (the host's own request runs in the next frame: DeferLocal) and the
            // map is flat again.
            layers.ToggleService("Loopback heights", false, false);
            Assert.True(session.RunUntil(() => layers.GetLayers().Contains(("Loopback heights", false))), "the layer stayed on");
            Assert.True(session.RunUntil(() => Height() == 0f), "the heights stayed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AnImageryLayerOfTheServicesComesOnAndTheWorldMapGetsItsTilesFromTheLayersServer()
        {
            // The layer's server answers every tile with the same red 4 x 4 image.
            var red = new Texture2D(4, 4);
            red.SetPixels(Enumerable.Repeat(Color.red, 16).ToArray());
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/tile.png"] = red.EncodeToPNG() });
            var services = new JArray(new JObject
            {
                ["Type"] = "TextureLayer", ["ServiceName"] = "Loopback imagery", ["Provider"] = "WebMercator",
                ["UriTemplate"] = files.BaseUrl + "/tile.png?tile={z}/{x}/{y}"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Once its service is ready, the imagery manager switches the layer on, and the map's view asks it for its tiles.
            var layers = MonoBehaviourSingleton<TextureServiceManager>.Instance;
            Assert.True(session.RunUntil(() => layers.IsInit), "the imagery layers were not set up");
            Assert.Contains(("Loopback imagery", true), layers.GetLayers());
            var map = ActiveMap.Current.GetComponentInChildren<OnlineMaps>();
            Assert.True(session.RunUntil(() => map.tileManager.tiles.Any() && map.tileManager.tiles.All(t => t.status == OnlineMapsTileStatus.loaded)),
                "the map's tiles were not loaded: " + string.Join(",", files.Requested));
            Assert.All(map.tileManager.tiles, tile => Assert.Equal(Color.red, tile.texture.GetPixel(1, 1)));
            Assert.All(map.tileManager.tiles, tile => Assert.Equal(map.zoom, tile.zoom));
            Assert.Contains("/tile.png", files.Requested);

            // A layer name the services lack (as a save made with other services holds) leaves the layer on.
            _Absorber.Infrastructure.Managers.Network.Maps.Layers.TextureServicesNetworkManager.Instance.ToggleService("Other imagery", true, false);
            session.RunUntil(() => false, 0.5);
            Assert.Contains(("Loopback imagery", true), layers.GetLayers());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AToolboxBlueprintPlacedOnTheMapBecomesALocatableThatTheRegistryKnowsAndThePositioningServiceMoves()
        {
            // On the host, whose client builds a locatable once the model pool's model has loaded its visual.
            using var files = ContentFiles();
            var session = StartWith(files, isHost: true);
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady()), "the map did not load");
            var blueprint = Await(session, BlueprintsProvider.Instance.GetBlueprint(new BlueprintIdentifier(AbsorberContent.MarkerBlueprint)));
            var registry = MapLocatableManager.Instance;
            var added = new List<UniversalMapLocatable>();
            registry.MapLocatableAddedEvent += added.Add;

            // Placed a little north of the map's centre (as a drop from the toolbox asks the server).
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            var place = new Location { Latitude = centre.Latitude + 0.001, Longitude = centre.Longitude };
            long built = 0;
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(blueprint, place.ToNetworkLocation(), "Marker 1",
                new MapLocatablePropertiesSerialized(), 0, (guid, _) => built = guid);
            Assert.True(session.RunUntil(() => built != 0 && added.Count == 1), "the locatable was not built");

            var marker = Assert.Single(added);
            Assert.Equal("Marker 1", marker.name);
            Assert.True(marker.RenderModel.IsLoaded);
            Assert.Same(marker, registry.FindMapLocatableByGuid(marker.InstanceGuid));
            var positions = LocationMapService.Instance;
            positions.GetMapCoords(marker, out var lat, out var lon, out _, out _);
            Assert.Equal(place.Latitude, lat, 7);
            Assert.Equal(place.Longitude, lon, 7);
            // The positioning job puts the locatable's authority target on the map's world point of its place.
            var world = positions.MapToWorldPosition(place.ToNetworkLocation());
            Assert.True(session.RunUntil(() => Vector3.Distance(marker.ChaserTarget.transform.position, world) < 1e-3f),
                $"the locatable stayed at {marker.ChaserTarget.transform.position}, not {world}");

            registry.DestroyMapLocatable(marker);
            Assert.True(session.RunUntil(() => !positions.IsLocatableRegistered(marker)), "the locatable stayed registered");
            Assert.Null(registry.FindMapLocatableByGuid(marker.InstanceGuid));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheUiClientsMoveKeysPanTheSharedMapThroughTheShellCamera()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            var move = input.FindActionMap("WorldMap").FindAction("Move");
            ActiveMap.Current.GetPosition(out var lon, out var lat);

            // "Up" pressed: the UI client takes the map's ownership, and the step pans the shared map (which way on the
            // globe follows the camera's heading over the map).
            move.Trigger(InputActionPhase.Started, Vector2.up);
            Assert.True(session.RunUntil(() => ActiveMap.NetworkOwnershipManager.CanWriteData), "the UI client got no write access to the map");
            move.Trigger(InputActionPhase.Performed, Vector2.up);
            double Moved() { ActiveMap.Current.GetPosition(out var lonNow, out var latNow); return Math.Abs(lonNow - lon) + Math.Abs(latNow - lat); }
            Assert.True(session.RunUntil(() => Moved() > 1e-3), "the map did not move");
            Assert.Equal(0, session.Quit());
        }
    }
}
