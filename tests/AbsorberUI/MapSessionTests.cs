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

    }
}
