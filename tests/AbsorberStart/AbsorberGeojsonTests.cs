using System.Linq;
using System.Reflection;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Components.Popup.Context;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Services.Camera;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Network.FeatureCollections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UIElements;
using Xunit;
using ContextMenu = _Absorber.AppUI.Components.Popup.Context.ContextMenu;

namespace Tests.AbsorberStart
{
    /// <summary>GeoJSON creation and editing in the UI client of a solo session: 018's creation buttons and GeojsonMenuBuilder over
    /// 001's networked feature collections.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>A button of the UI pressed (Enter on it, as the panel's navigation sends it).</summary>
        static void Submit(VisualElement button)
        {
            using var submit = NavigationSubmitEvent.GetPooled();
            submit.target = button;
            button.SendEvent(submit);
        }

        [Fact]
        public void ThePointButtonPlacesAPointWhereThePointerHitsTheMapItsMenuEditsItInTheSharedLayerAndThePlacesRowsMenusHideAndDeleteIt()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup
                && NetworkFeatureCollectionManager.Instance?.GetDefaultCollection() != null), "the map or the default layer did not come up");
            var layer = NetworkFeatureCollectionManager.Instance.GetDefaultCollection();
            var root = Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.Q<GeojsonCreationButtonsElement>() != null);

            // The pointer over the middle of the view, where the main camera sees the map.
            var mouse = InputSystem.AddDevice<Mouse>();
            InputState.Change(mouse.position, new Vector2(Screen.width / 2f, Screen.height / 2f));

            Submit(root.Q<GeojsonCreationButtonsElement>().CreatePoint);
            Assert.True(session.RunUntil(() => root.Q<PointCreationMenuElement>() != null, 5), "the point menu did not open");
            var menu = root.Q<PointCreationMenuElement>();

            // A click on the map puts the point where the pointer's ray meets the map's surface.
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            input.FindActionMap("Locatables").FindAction("PointerClick").Trigger(InputActionPhase.Performed);
            var hit = ActionMapContainer.Instance.GetMousePointerLocation()!.Value.location!.Value;

            Submit(menu.Footer.OkButton);
            Assert.True(session.RunUntil(() => layer.FeatureCollection.Count == 1), "no feature in the shared layer");
            var point = layer.FeatureCollection.Single();
            Assert.Equal(DynamicFeatureGeometryType.Point, point.Geometry.GeometryType);
            Assert.Equal(hit.Latitude, point.Geometry.Positions[0].Latitude, 6);
            Assert.Equal(hit.Longitude, point.Geometry.Positions[0].Longitude, 6);
            Assert.Null(menu.panel);

            // A right click on the point's visual (the object the event system's raycast finds there) opens the feature's
            // menu, whose first option opens the point's editor; the name typed there reaches the shared feature.
            var visual = Object.FindObjectsByType<PointVisualizerStrategy>(FindObjectsSortMode.None).Single(v => v.DynamicFeature?.Id == point.Id);
            ExecuteEvents.Execute(visual.gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right },
                ExecuteEvents.pointerClickHandler);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().First());
            Assert.True(session.RunUntil(() => root.Q<PointCreationMenuElement>() != null, 5), "the editor did not open");
            var editor = root.Q<PointCreationMenuElement>();
            editor.LayerName.value = "Gate";
            Submit(editor.Footer.OkButton);
            Assert.Equal("Gate", layer.FeatureCollection.Single().Properties.NameProperty.Name.ToString());
            Assert.Null(editor.panel);

            // The places panel lists the layer and the point under it; a right click on a row opens its menu.
            var tree = root.Q("Places");
            CheckBoxIconListViewElement Row() => tree.Query<CheckBoxIconListViewElement>().ToList()
                .FirstOrDefault(r => r.Q(className: Sprite_GeoJSON.GeojsonPoint.Class) != null);
            Assert.True(session.RunUntil(() => { tree.Q<TreeView>().ExpandAll(); return Row() != null; }, 10), "the point has no row");
            // The layer's menu hides all its features.
            Press(tree.Query<CheckBoxIconListViewElement>().ToList().Single(r => r.Q(className: Sprite_Folders.FoldersFolder.Class) != null), 1);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no layer menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[2]);
            Assert.True(session.RunUntil(() => layer.IsFullyHidden, 5), "the layer's features stayed shown");
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() == null, 5), "the layer's menu stayed");
            // The point's menu deletes it once confirmed.
            Press(Row(), 1);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[2]);
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no confirmation");
            Submit(root.Q<MessagePopupElement>().Footer.OkButton);
            Assert.True(session.RunUntil(() => layer.FeatureCollection.Count == 0, 5), "the point stayed");
            // Though hidden when deleted, the point no longer names its layer as owner.
            Assert.False(_Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.DynamicFeatureObjectManager.Instance
                .TryGetNetworkFeatureCollectionFromFeature(point, out _), "the deleted point kept its layer");
            InputSystem.RemoveDevice(mouse);
            Assert.Equal(0, session.Quit());
        }
    }
}
