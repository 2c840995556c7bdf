using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Components.Popup.Context;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Absorber.Player;
using _Absorber.Core.Utility.MathUtils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;
using Xunit;
using ContextMenu = _Absorber.AppUI.Components.Popup.Context.ContextMenu;

namespace Tests.AbsorberStart
{
    /// <summary>A locatable's context menu in the UI client of a solo session: a right click on it over the map offers the
    /// blueprint's options, and "Delete" removes it from the session.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void ARightClickOnALocatableOffersItsOptionsAndDeleteRemovesIt()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded), "the map did not load");
            var blueprint = Await(session, BlueprintsProvider.Instance.GetBlueprint(new BlueprintIdentifier(AbsorberContent.MarkerBlueprint)));
            var registry = MapLocatableManager.Instance;
            var added = new List<UniversalMapLocatable>();
            registry.MapLocatableAddedEvent += added.Add;
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(blueprint,
                new _Absorber.Core.Network.Primatives.NetworkLocation { Latitude = centre.Latitude, Longitude = centre.Longitude }, "Marker 1",
                new MapLocatablePropertiesSerialized(), 0, null);
            Assert.True(session.RunUntil(() => added.Count == 1), "the locatable was not built");
            var marker = added.Single();
            var bounds = marker.GetComponentInChildren<BoxCollider>();
            Assert.True(session.RunUntil(() => Vector3.Distance(marker.ChaserTarget.transform.position, bounds.bounds.center) < 1f), "the locatable did not reach the map");

            // A right click where the main camera sees the locatable, on the map view (which makes its canvas-to-texture data
            // the primary one while it shows; without rects it passes screen points through) under the desktop's mouse.
            var mouse = InputSystem.AddDevice<Mouse>();
            CanvasToTextureRaycasterData.PrimaryData = ScriptableObject.CreateInstance<CanvasToTextureRaycasterData>();
            var root = Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.childCount > 0);
            var screen = Camera.main.WorldToScreenPoint(bounds.bounds.center);
            ((IPointerClickHandler)ActiveMap.EventReceiver).OnPointerClick(new PointerEventData(EventSystem.current)
                { button = PointerEventData.InputButton.Right, position = screen });
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            var items = root.Q<ContextMenu>().Query<ContextMenuItem>().ToList();
            Assert.Equal(3, items.Count); // edit, copy, delete

            var click = ClickEvent.GetPooled();
            click.target = items[2];
            items[2].SendEvent(click);
            click.Dispose();
            Assert.True(session.RunUntil(() => registry.FindMapLocatableByGuid(marker.InstanceGuid) == null), "the locatable stayed");
            Assert.Null(root.Q<ContextMenu>());
            CanvasToTextureRaycasterData.PrimaryData = null;
            InputSystem.RemoveDevice(mouse);
            Assert.Equal(0, session.Quit());
        }
    }
}
