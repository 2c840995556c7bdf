using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using _Absorber.App.Follow;
using _Absorber.App.Map;
using _Absorber.App.Utility;
using _Absorber.App.Map.OnlineMaps;
using _Absorber.App.Map.OnlineMaps.Utility;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.AppUI.Components.Popup.Context;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.ContextOption;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers;
using _Absorber.AppUI.Controllers.Follow;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.User;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.AppUI.UIBuilder.Popup;
using _Absorber.AppUI.UIBuilder.Popups;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.MapSDK;
using Doozy.Runtime.Signals;
using Microsoft.Geospatial;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Maps;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Settings.Raw;
using Unity.Netcode;
using UnityEngine;
using Ulink.Runtime;
using UnityEngine.UIElements;
using ContextMenu = _Absorber.AppUI.Components.Popup.Context.ContextMenu;
using Xunit;

namespace Tests.AbsorberUI
{
    // The UI over the session's world map (006's Online Maps controller under 001's MapSDKNetworkRPC): the address search
    // the map's context menu, the compass, following another user's view and adjusting a 3D tileset on the map.
    [Collection(UiEngineCollection.Name)]
    public class MapSessionTests : UiEngineTest
    {
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>The session as the host holds it: its network managers and the spawned world map.</summary>
        private static void HostSession()
        {
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            StartHost();
            var absorberNetwork = new GameObject("AbsorberNetwork");
            absorberNetwork.SetActive(false);
            absorberNetwork.AddComponent<NetworkObject>();
            var privileges = absorberNetwork.AddComponent<NetworkPrivilegesBridge>();
            SetField(absorberNetwork.AddComponent<AbsorberNetworkManager>(), "privilegesBridge", privileges);
            absorberNetwork.SetActive(true);
            absorberNetwork.GetComponent<NetworkObject>().Spawn();
            Spawned<OwnershipStateSingleton>();
            var tracked = Scene<TrackedObjectNetworkManager>("TrackedObjectNetworkManager", t =>
            {
                SetField(t, "_trackIndicator", new GameObject("TrackIndicator"));
                t.gameObject.AddComponent<NetworkObject>();
            });
            tracked.GetComponent<NetworkObject>().Spawn();

            // The world map: map state RPCs and ownership on the network object, the Online Maps controller below.
            var root = new GameObject("OnlineAbsorberMap");
            root.SetActive(false);
            root.AddComponent<NetworkObject>();
            root.AddComponent<NetworkObjectOwnershipManager>();
            root.AddComponent<MapSDKNetworkRPC>();
            var map = Child(root, "Map");
            var onlineMapsObject = Child(map, "OnlineMaps");
            var onlineMaps = onlineMapsObject.AddComponent<global::OnlineMaps>();
            var tileset = onlineMapsObject.AddComponent<OnlineMapsTileSetControl>();
            var baseboard = Child(map, "Baseboard");
            var visuals = baseboard.AddComponent<OnlineMapsBaseboardVisuals>();
            SetField(visuals, "mapBoundsCollider", baseboard.AddComponent<BoxCollider>());
            SetField(visuals, "mapInteractionCollider", baseboard.AddComponent<BoxCollider>());
            var controller = map.AddComponent<AbsorberOnlineMapsController>();
            SetField(controller, "onlineMap", onlineMaps);
            SetField(controller, "tilesetControl", tileset);
            SetField(controller, "visualsControl", visuals);
            SetField(controller, "mapCenterOffset", Child(map, "MapCenterOffset").transform);
            SetField(controller, "mapBounds", map.AddComponent<BoxCollider>());
            SetField(controller, "_customCurves", new List<AnimationCurve>());
            SetField(controller, "<PinFactory>k__BackingField", new OnlineMapsPinFactory());
            SetField(controller, "<EventReceiver>k__BackingField", baseboard.AddComponent<MapEventReceiver>());
            root.SetActive(true);
            root.GetComponent<NetworkObject>().Spawn();
            Frames();
        }

        /// <summary>The main view: the popup layer (context menus) holding the popup view (popups).</summary>
        private static VisualElement MainView()
        {
            var main = new VisualElement();
            new PopupContainer().Initialize(main);
            main.Add(ScriptableObject.CreateInstance<PopupViewBuilder>().Build());
            NewDocument().rootVisualElement.Add(main);
            return main;
        }

        [Fact]
        public void ATypedCoordinateMovesTheSharedMapThere()
        {
            HostSession();
            Assert.False(ActiveMap.IsInvalid);
            var search = Builder<AddressSearchUIBuilder>().Build();
            NewDocument().rootVisualElement.Add(search);

            search.Q<DropDownTextField>().value = "32.794 34.989";
            Submit(search.Q<SearchBarElement>().Children().OfType<Button>().Single());

            bool Arrived()
            {
                var center = ActiveMap.Current.GetMapCenterLatLong();
                return Math.Abs(center.Latitude - 32.794) < 1e-4 && Math.Abs(center.Longitude - 34.989) < 1e-4;
            }
            Assert.True(RunUntil(Arrived, 8000), $"the map is at {ActiveMap.Current.GetMapCenterLatLong().Latitude}, {ActiveMap.Current.GetMapCenterLatLong().Longitude}");
            Assert.Equal(16f, ActiveMap.Current.GetZoomLevel(), 2);
        }

        [Fact]
        public void TypedTextGoesToTheGeoServerSearchAndEnterTakesTheFirstPlace()
        {
            HostSession();
            // The offline search asks the GeoServer (loopback here) for OSM places whose names hold the text.
            const string places = "{\"type\":\"FeatureCollection\",\"features\":[" +
                "{\"type\":\"Feature\",\"properties\":{\"name\":\"Haifa Port\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[35.0,32.82]}}," +
                "{\"type\":\"Feature\",\"properties\":{\"name\":\"Haifa\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[34.99,32.79]}}]}";
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var geoServer = new HttpListener();
            geoServer.Prefixes.Add($"http://127.0.0.1:{port}/");
            geoServer.Start();
            string asked = null;
            geoServer.BeginGetContext(result =>
            {
                var context = geoServer.EndGetContext(result);
                asked = Uri.UnescapeDataString(context.Request.Url!.Query);
                var body = Encoding.UTF8.GetBytes(places);
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }, null);
            var geoServerPath = DataPath.GeoServerPath;
            DataPath.GeoServerPath = $"http://127.0.0.1:{port}";
            try
            {
                var search = Builder<AddressSearchUIBuilder>().Build();
                NewDocument().rootVisualElement.Add(search);
                var field = search.Q<DropDownTextField>();

                field.value = "Haifa";
                Assert.True(RunUntil(() => field.choices.Count == 2), "no places were listed");
                Assert.Contains("typeName=osm:osm_places", asked);
                Assert.Contains("name_en ilike '%Haifa%'", asked);
                // The closest name comes first.
                Assert.Equal(new[] { "Haifa", "Haifa Port" }, field.choices);

                Submit(search.Q<SearchBarElement>().Children().OfType<Button>().Single());
                Assert.Equal("Haifa", field.value);
                Assert.True(RunUntil(() => Math.Abs(ActiveMap.Current.GetMapCenterLatLong().Latitude - 32.79) < 1e-4, 8000));
            }
            finally
            {
                DataPath.GeoServerPath = geoServerPath;
            }
        }

        [Fact]
        public void TheMapContextMenuOffersAFavouriteAtThePointAndOpensItsEditor()
        {
            HostSession();
            var main = MainView();
            Scene<AddFavoriteMenuBuilder>("AddFavoriteMenuBuilder");
            Frames();

            // The terrain options of MapContextOptionsInvoker; pasting needs a copied locatable, so it is not offered.
            var terrain = ScriptableObject.CreateInstance<ContextOptionGroup>();
            SetField(terrain, "_options", new List<IContextMenuOption> { new CreateFavoriteAtLocation(), new PasteLocatableContextOption() });
            terrain.ActivateContextOptionsGroup<NetworkLocation?>(new NetworkLocation { Latitude = 32.8, Longitude = 35.01 });
            Frames();

            var menu = main.Q<ContextMenu>();
            var item = menu.Q<ContextMenuItem>();
            Assert.Single(menu.Query<ContextMenuItem>().ToList());
            Click(item);
            Frames();

            Assert.Null(menu.panel); // the menu closes on a choice
            var editor = main.Q<AddFavoriteMenuElement>();
            Assert.NotNull(editor);
            Assert.Equal(32.8, editor.CoordinateInput.value.Latitude, 6);
            Assert.Equal(35.01, editor.CoordinateInput.value.Longitude, 6);
        }

        [Fact]
        public void TheFollowBarOffersTheOtherUsersAndFollowingOneShowsItsViewInTheOverlayUntilStopped()
        {
            HostSession();
            Spawned<AbsClientStatusManager>();
            Scene<UserFollowManager>("UserFollowManager");
            // Another user's avatar: its view camera, registered under the client that owns it.
            var avatar = new GameObject("Pilot");
            avatar.SetActive(false);
            avatar.AddComponent<NetworkObject>();
            var avatarNetwork = avatar.AddComponent<AbsNetworkBehaviour>();
            var camera = Child(avatar, "ViewCamera").AddComponent<Camera>();
            camera.enabled = false;
            var handler = avatar.AddComponent<UserViewHandler>();
            SetField(handler, "userViewCamera", camera);
            SetField(handler, "networkObject", avatarNetwork);
            avatar.SetActive(true);
            avatar.GetComponent<NetworkObject>().SpawnWithOwnership(7);
            // Its status as its heartbeat leaves it on the server.
            AbsClientStatusManager.Instance.ClientsStatus.Add(7, new NetworkedUserStatus
            {
                UserName = "Pilot",
                Platform = new NetworkedPlatformStatus { IP = "10.0.0.17" },
                Color = Color.red
            });

            // The top bar's follow list and the map view's follow overlay.
            var users = new VisualElement();
            new FollowPopulatorController().Initialize(users);
            var overlay = new FollowingUserOverlayElement();
            new MapViewFollowController().Initialize(overlay);
            var root = NewDocument().rootVisualElement;
            root.Add(users);
            root.Add(overlay);

            // Only the other user gets a button; this host's own status (heartbeat) gets none.
            Assert.True(RunUntil(() => users.childCount == 1 && AbsClientStatusManager.Instance.ClientsStatus.ContainsKey(0)));
            Frames();
            Assert.Equal(1, users.childCount);
            Assert.Equal(Visibility.Hidden, overlay.style.visibility.value);

            var button = users[0];
            Pointer<PointerDownEvent>(button);
            Pointer<PointerUpEvent>(button);
            Assert.True(camera.enabled);
            Assert.Equal(1440, camera.targetTexture.width);
            Assert.Equal(7UL, UserFollowManager.Instance.CurrentFollowTarget);
            Assert.Equal(Visibility.Visible, overlay.style.visibility.value);
            Assert.Equal("17", overlay.ClientNumber);

            Submit(overlay.StopFollowButton);
            Assert.False(camera.enabled);
            Assert.Null(camera.targetTexture);
            Assert.Null(UserFollowManager.Instance.CurrentFollowTarget);
            Assert.Equal(Visibility.Hidden, overlay.style.visibility.value);
            Assert.False(button.ClassListContains(Style_Button.Pressed.Class));

            // The user leaves: its button goes.
            AbsClientStatusManager.Instance.ClientsStatus.Remove(7);
            Frames();
            Assert.Equal(0, users.childCount);
        }

        [Fact]
        public void ATilesetIsMovedLiveFromItsAdjustmentMenuAndCancellingAfterConfirmationPutsItBack()
        {
            HostSession();
            SceneState.IsSceneLoaded = true; // SceneTransitionManager's mark once AbsorberMain is in
            Spawned<AbsorberUINetworkEventRPC>();
            // The session's tileset managers with the pin prefab they spawn for a tileset in view.
            var pinPrefab = Engine.CreatePrefab("TilesetPin");
            pinPrefab.AddComponent<NetworkObject>();
            pinPrefab.AddComponent<NetworkedTilesetPin>();
            var pins = Scene<TilesetPinManager>("TilesetPinManager", m => SetField(m, "tilesetPinPrefab", pinPrefab));
            Spawned<TilesetNetworkManager>();
            pins.Init();
            ActiveMap.Current.CenterMap(32.8, 35.0);
            ActiveMap.Current.SetZoomLevel(15);
            // The tileset service loader hands over a tileset of the services and its bounds.
            var bounds = new GeoBoundingBoxBuilder();
            bounds.Grow(new LatLon(32.79, 34.99));
            bounds.Grow(new LatLon(32.81, 35.01));
            pins.RegisterTileset(new NetworkedTilesetData { tilesetName = "Haifa port", tilesetUrl = "http://127.0.0.1:6062/tiles/haifa/tileset.json", ssMult = 4 },
                bounds.ToGeoBoundingBox());
            NetworkedTilesetPin pin = null;
            Assert.True(RunUntil(() => TilesetNetworkManager.Instance.TryGetNetworkTilesetBehaviourByName("Haifa port", out pin), 5000), "no tileset pin was spawned");

            Scene<TilesetAdjustmentMenuBuilder>("TilesetAdjustmentMenuBuilder");
            var popups = MainView();
            // The tileset row's context menu (right click) once the server shows the tileset: "adjust".
            TilesetNetworkManager.NetcodeTileStatus status = default;
            Assert.True(RunUntil(() => TilesetNetworkManager.Instance.VisibleTileNames.Count == 1 &&
                (status = TilesetNetworkManager.Instance.VisibleTileNames[0]).isVisible == TilesetPinManager.TileLoadStatus.Shown, 5000));
            var options = ScriptableObject.CreateInstance<ContextOptionGroup>();
            SetField(options, "_options", new List<IContextMenuOption> { new AdjustTilesetContextOption() });
            options.ActivateContextOptionsGroup(status);
            Frames();
            Click(popups.Q<ContextMenuItem>());
            Frames();
            var menu = popups.Q<TilesetAdjustmentMenuElement>();
            Assert.Equal("Haifa port", menu.Header.Label.text);
            Assert.Equal(Quality.High, menu.QualityDropdown.value); // screen-space error 4

            // East 2 in the menu is the tileset's offset along its model axes, sent as it is typed.
            menu.LocationAdjustmentElement.value = new Vector3(2, 0, 0);
            Frames();
            Assert.Equal(new Vector3(0, 0, 2), pin.PinMetadata.translationOffset);

            // Cancelling a changed tileset asks first; the offset stays until the user agrees.
            Submit(menu.Footer.CancelButton);
            Frames();
            Assert.NotNull(menu.panel);
            Assert.Equal(new Vector3(0, 0, 2), pin.PinMetadata.translationOffset);
            Submit(popups.Q<MessagePopupElement>().Footer.OkButton);
            Frames();
            Assert.Equal(Vector3.zero, pin.PinMetadata.translationOffset);
            Assert.Null(menu.panel);
        }

        [Fact]
        public void TheCompassShowsTheViewsHeadingOverTheMapAndAClickAsksForNorth()
        {
            HostSession();
            // The UI client's camera looks straight down, turned 30 degrees east of the map's north.
            var camera = new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.rotation = Quaternion.Euler(90f, 30f, 0f);
            Listen(StreamId.CommandStream.RESET_HEADING);
            var compass = new CompassElement();
            new CompassElementController().Initialize(compass);
            NewDocument().rootVisualElement.Add(compass);

            Assert.True(RunUntil(() => Math.Abs(compass.Heading + 30f) < 0.01f), $"heading {compass.Heading}");
            Submit(compass.Q<Button>());
            Assert.Contains(Signals, s => s.stream == nameof(StreamId.CommandStream.RESET_HEADING));
        }
    }
}
