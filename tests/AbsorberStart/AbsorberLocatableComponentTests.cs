using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.Absorber.Model.Components;
using _Absorber.App.Components.UI.Menu;
using _Absorber.App.Map.OnlineMaps.Utility;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using RenderHeads.Media.AVProVideo;
using _Absorber.App.Components.Render;
using _Absorber.App.MapLocatables.Tooltip;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Absorber.Player;
using Microsoft.Geospatial;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap;

namespace Tests.AbsorberStart
{
    /// <summary>006's map-locatable components as the content's unit blueprints list them, attached by the factory of
    /// `player absorber` in its XR role.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>The content's blueprint placed at the map's centre, as a drop from the toolbox asks the server: the
        /// locatable once it is built.</summary>
        UniversalMapLocatable PlaceUnit(AbsorberSession session, Guid blueprintId, string name, double altitude = 0)
        {
            var blueprint = Await(session, BlueprintsProvider.Instance.GetBlueprint(new BlueprintIdentifier(blueprintId)));
            var added = new List<UniversalMapLocatable>();
            MapLocatableManager.Instance.MapLocatableAddedEvent += added.Add;
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(blueprint,
                new NetworkLocation { Latitude = centre.Latitude, Longitude = centre.Longitude, Altitude = (float)altitude }, name,
                new MapLocatablePropertiesSerialized(), 0, null);
            Assert.True(session.RunUntil(() => added.Count == 1), "the locatable was not built");
            MapLocatableManager.Instance.MapLocatableAddedEvent -= added.Add;
            return added.Single();
        }

        /// <summary>The behaviours the unit's components registered on it.</summary>
        static IEnumerable<string> Behaviours(UniversalMapLocatable unit) =>
            unit.GetMapLocatableComponents<IDisposable>().Select(b => b.GetType().Name);

        /// <summary>A hand's near-grab pointer event on a manipulator.</summary>
        static MixedRealityPointerEventData Grab(SpherePointer hand)
        {
            var data = new MixedRealityPointerEventData(EventSystem.current);
            data.Initialize(hand, MixedRealityInputAction.None);
            return data;
        }

        [Fact]
        public void TheContentsInfantryIsGroundedShowsItsNatoTooltipAndAltitudeLineAndIsMovedByAHandThatGrabsIt()
        {
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            var unit = PlaceUnit(session, AbsorberUnits.InfantryBlueprint, "Infantry 1");
            var positions = MonoBehaviourSingleton<LocationMapService>.Instance;

            // Grounded: the unit follows the map's surface whatever the blueprint's default says.
            Assert.Equal(LocationAuthority.ForceFollow, positions.GetLocatableAuthority(unit));
            // The altitude line hangs in the unit's UI container and follows its chaser exactly.
            Assert.Single(unit.UIContainer.GetComponentsInChildren<MatchPosition>(), m => m.name.StartsWith("AltitudeLine"));
            // Its NATO tooltip: the blueprint's name, the hostile land-unit frame and the infantry icon of its SIDC.
            var tooltip = unit.UIContainer.GetComponentInChildren<NatoTooltip>();
            Assert.Equal("Infantry", tooltip.TooltipLabel);
            Assert.Equal("Frame Reality Hostile LandUnit", tooltip.transform.Find("Frame").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("Icon LandUnit 12-11-0", tooltip.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite.name);
            // The tooltip follows its unit, its connector line drawn from the unit's chaser.
            Assert.True(session.RunUntil(() => tooltip.GetComponent<PointToPointLineRender>().Point1 == unit.ChaserContainer.transform
                && tooltip.GetComponent<MatchPosition>().enabled, 5), "the tooltip does not follow its unit");
            Assert.Contains("AboveGroundGrabBehavior", Behaviours(unit));
            Assert.True(unit.TryGetMapLocatableComponent(out GrabToMoveComponent.GrabToMoveBehavior grab));
            int moved = 0, refused = 0;
            grab.OnSuccessfulMove += () => moved++;
            grab.OnFailedMove += () => refused++;

            // A hand grabs the unit: it follows the hand until the hand lets go, then returns to the blueprint's authority.
            var manipulator = unit.RenderContainer.GetComponent<ObjectManipulator>();
            Assert.NotNull(manipulator);
            var hand = new GameObject("Hand").AddComponent<SpherePointer>();
            hand.transform.position = unit.ChaserTarget.transform.position + new Vector3(0.2f, 0.3f, 0.1f);
            manipulator.OnPointerDown(Grab(hand));
            Assert.Equal(LocationAuthority.UserDefined, positions.GetLocatableAuthority(unit));
            manipulator.OnPointerUp(Grab(hand));
            Assert.Equal(1, moved);
            Assert.Equal(0, refused);
            Assert.Equal(LocationAuthority.Self, positions.GetLocatableAuthority(unit));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void InAWindowedPlayerTheContentsObserverHidesBelowItsZoomAndItsFieldOfViewJoinsTheSharedBuffer()
        {
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            // Both components draw, so they do nothing in a headless player.
            Engine.Headless = false;
            var map = ActiveMap.Current;
            map.SetZoomLevel(16);
            var unit = PlaceUnit(session, AbsorberUnits.ObserverBlueprint, "Observer 1");

            // The field of view hangs a metre above the unit's model and its camera feeds the gimbals' buffer.
            var view = unit.RenderContainer.GetComponentInChildren<FoVCamDataProvider>();
            Assert.Equal(1f, view.transform.localPosition.y, 4);
            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 1f), "the unit's field of view was not registered");

            // Shown above zoom 12, hidden below it.
            var render = unit.PrimaryRenderLayerElement;
            Assert.True(render.ElementStatus);
            map.SetZoomLevel(10);
            Assert.True(session.RunUntil(() => !render.ElementStatus), "the unit stayed visible at zoom 10");
            map.SetZoomLevel(14);
            Assert.True(session.RunUntil(() => render.ElementStatus), "the unit stayed hidden at zoom 14");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheContentsBeaconIsPlacedByItsEllipsoidSurfaceAndTerrainPins()
        {
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            var beacon = PlaceUnit(session, AbsorberUnits.BeaconBlueprint, "Beacon 1", altitude: 120);

            OnlineMapsPin Pin(string name) => UnityEngine.Object.FindObjectsByType<OnlineMapsPin>(FindObjectsSortMode.None).Single(p => p.name == name + " Beacon 1");
            var (ellipsoid, surface, terrain) = (Pin("WGSPin"), Pin("GRDPin"), Pin("TERPin"));
            // The ellipsoid pin is absolute; the surface and terrain pins stand on the ground.
            Assert.Equal(AltitudeReference.Absolute, ellipsoid.AltitudeReference);
            Assert.Equal(AltitudeReference.Relative, surface.AltitudeReference);
            Assert.Equal(AltitudeReference.Relative, terrain.AltitudeReference);
            // Once the map has loaded the pins stand at the beacon's place, the ellipsoid one at its altitude.
            Assert.True(session.RunUntil(() => Math.Abs(ellipsoid.Location.LatitudeInDegrees - centre.Latitude) < 1e-4 && ellipsoid.Altitude == 120),
                "the pins were not placed");
            Assert.Equal(ellipsoid.Location.LongitudeInDegrees, surface.Location.LongitudeInDegrees, 4);
            Assert.Equal(ellipsoid.Location.LatitudeInDegrees, terrain.Location.LatitudeInDegrees, 4);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void HeldInTheHandTheInfantryOpensItsAssetMenuWhosePovWindowPlaysTheUnitsVideoStreamAndFollowsItsNewAddressAndWhoseDeleteRemovesIt()
        {
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            var unit = PlaceUnit(session, AbsorberUnits.InfantryBlueprint, "Infantry 1");
            // The unit's stream address comes with its shared properties.
            const string uri = "rtsp://127.0.0.1:8554/infantry1";
            unit.LocatableProperties.UpdateValueOfProperty(new MapLocatableVideoStreamProperty { VideoUrl = uri });

            // Held for more than a second, the unit fills its progress bar and opens its menu.
            var manipulator = unit.RenderContainer.GetComponent<ObjectManipulator>();
            var hand = new GameObject("Hand").AddComponent<SpherePointer>();
            hand.transform.position = unit.ChaserTarget.transform.position;
            manipulator.OnPointerDown(Grab(hand));
            Advance(2f, 0.1f);
            Assert.True(session.RunUntil(() => unit.UIContainer.GetComponentInChildren<SingleAssetMenu>() != null), "the asset menu did not open");
            manipulator.OnPointerUp(Grab(hand));
            var menu = unit.UIContainer.GetComponentInChildren<SingleAssetMenu>();
            var media = menu.GetComponentInChildren<MediaPlayer>(true);
            var opened = new List<string>();
            media.Events.AddListener((player, type, _) => { if (type == MediaPlayerEvent.EventType.Error) opened.Add(player.MediaPath.Path); });

            // The POV button opens the video window on the unit's live stream (the AVPro stand-in has no decoder: the open fails).
            menu.GetComponentsInChildren<MrtkCheckboxButtonLink>().Single(b => b.name == "Button: POV").TriggerClick();
            Assert.True(session.RunUntil(() => opened.Contains(uri)), "the stream was not opened");
            Assert.True(menu.VideoWindow.transform.Find("WindowHolder").gameObject.activeSelf);
            Assert.True(menu.VideoWindow.GetComponentInChildren<MrtkCheckboxButtonLink>().IsToggled);

            // The unit's stream moves to another address: the open window opens that stream.
            const string moved = "rtsp://127.0.0.1:8554/infantry1b";
            unit.LocatableProperties.UpdateValueOfProperty(new MapLocatableVideoStreamProperty { VideoUrl = moved });
            Assert.True(session.RunUntil(() => opened.Contains(moved)), "the new stream was not opened");

            // Its Delete button removes the unit.
            menu.GetComponentsInChildren<MrtkCheckboxButtonLink>().Single(b => b.name == "Button: Delete").TriggerClick();
            Assert.True(session.RunUntil(() => unit == null), "the unit stayed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void OpenedWhileTheUnitsPovWindowIsSharedOpenWithNoViewChosenTheAssetMenuShowsItsWindowInFirstPerson()
        {
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            var unit = PlaceUnit(session, AbsorberUnits.InfantryBlueprint, "Infantry 1");
            // Another member of the session has the unit's POV window open; no view has been chosen yet.
            unit.GetOrCreateMapLocatableCachedValue<VideoWindowState>().LastKnownValue =
                new VideoWindowState { videoWindowOpen = true, instanceGuid = unit.InstanceGuid };

            // Held for more than a second, the unit opens its menu, whose video window opens at once on the first-person view.
            var manipulator = unit.RenderContainer.GetComponent<ObjectManipulator>();
            var hand = new GameObject("Hand").AddComponent<SpherePointer>();
            hand.transform.position = unit.ChaserTarget.transform.position;
            manipulator.OnPointerDown(Grab(hand));
            Advance(2f, 0.1f);
            Assert.True(session.RunUntil(() => unit.UIContainer.GetComponentInChildren<SingleAssetMenu>() != null), "the asset menu did not open");
            manipulator.OnPointerUp(Grab(hand));
            var window = unit.UIContainer.GetComponentInChildren<SingleAssetMenu>().VideoWindow.transform.Find("WindowHolder");
            Assert.True(window.gameObject.activeSelf);
            Assert.True(window.Find("FirstPerson").GetComponent<MrtkCheckboxButtonLink>().IsToggled, "no view was switched on");
            Assert.True(window.Find("PovScreen").gameObject.activeSelf);
            Assert.Equal(0, session.Quit());
        }
    }
}
