using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.Popup;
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
        /// <summary>The toolbox marker built on the host at the map's centre, once it stands on the map, with its bounds.</summary>
        (UniversalMapLocatable marker, BoxCollider bounds) MarkerOnTheMap(AbsorberSession session)
        {
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded), "the map did not load");
            var blueprint = Await(session, BlueprintsProvider.Instance.GetBlueprint(new BlueprintIdentifier(AbsorberContent.MarkerBlueprint)));
            var added = new List<UniversalMapLocatable>();
            MapLocatableManager.Instance.MapLocatableAddedEvent += added.Add;
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(blueprint,
                new _Absorber.Core.Network.Primatives.NetworkLocation { Latitude = centre.Latitude, Longitude = centre.Longitude }, "Marker 1",
                new MapLocatablePropertiesSerialized(), 0, null);
            Assert.True(session.RunUntil(() => added.Count == 1), "the locatable was not built");
            var marker = added.Single();
            var bounds = marker.GetComponentInChildren<BoxCollider>();
            Assert.True(session.RunUntil(() => Vector3.Distance(marker.ChaserTarget.transform.position, bounds.bounds.center) < 1f), "the locatable did not reach the map");
            return (marker, bounds);
        }

        /// <summary>A right click on the map view at a screen point.</summary>
        static void RightClick(Vector3 screen) => ((IPointerClickHandler)ActiveMap.EventReceiver).OnPointerClick(
            new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right, position = screen });

        static void Click(VisualElement item)
        {
            using var click = ClickEvent.GetPooled();
            click.target = item;
            item.SendEvent(click);
        }

        [Fact]
        public void ARightClickOnALocatableOffersItsOptionsAndDeleteRemovesIt()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            var (marker, bounds) = MarkerOnTheMap(session);
            var registry = MapLocatableManager.Instance;
            var root = Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.childCount > 0);

            // A right click where the main camera sees the locatable, on the map view.
            var screen = Camera.main.WorldToScreenPoint(bounds.bounds.center);
            RightClick(screen);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            var items = root.Q<ContextMenu>().Query<ContextMenuItem>().ToList();
            Assert.Equal(3, items.Count); // edit, copy, delete

            Click(items[2]);
            Assert.True(session.RunUntil(() => registry.FindMapLocatableByGuid(marker.InstanceGuid) == null), "the locatable stayed");
            Assert.Null(root.Q<ContextMenu>());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void DeleteAllOnTheMapsContextMenuRemovesTheLocatablesOnlyAfterConfirmation()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            var (marker, bounds) = MarkerOnTheMap(session);
            var registry = MapLocatableManager.Instance;
            var root = Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.childCount > 0);

            // A right click on the bare map beside the locatable: the map point's options, "delete all" last.
            RightClick(Camera.main.WorldToScreenPoint(bounds.bounds.center + new Vector3(0.8f, 0f, 0.8f)));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList().Last());

            // The warning asks first, saying what it deletes; only OK deletes.
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no confirmation");
            Assert.Same(Locale_Messages.DeleteAssets, root.Q<MessagePopupElement>().ContentLabel.LocalizedText);
            Assert.NotNull(registry.FindMapLocatableByGuid(marker.InstanceGuid));
            Submit(root.Q<MessagePopupElement>().Footer.OkButton);
            Assert.True(session.RunUntil(() => registry.FindMapLocatableByGuid(marker.InstanceGuid) == null), "the locatable stayed");
            Assert.Equal(0, session.Quit());
        }
    }
}
