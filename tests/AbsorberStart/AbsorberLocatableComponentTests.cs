using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.Absorber.Model.Components;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Absorber.Player;
using UnityEngine;
using Xunit;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap;
using EventType = _Absorber.Core.Events.EventType;

namespace Tests.AbsorberStart
{
    /// <summary>006's map-locatable components as a blueprint lists them, attached by the factory of `player absorber`.</summary>
    public partial class AbsorberStartTests
    {
        static MapLocatableFactoryBlueprint Blueprint(params MapLocatableComponent[] components)
        {
            var blueprint = ScriptableObject.CreateInstance<MapLocatableFactoryBlueprint>();
            blueprint.name = "Unit";
            blueprint.skeletonPrefab = AbsorberLocatables.CreateMarkerSkeleton();
            blueprint.positionsStrategy = PositioningStrategies.Static;
            blueprint.defaultLocationAuthority = LocationAuthority.Self;
            blueprint.components = components.ToList();
            return blueprint;
        }

        static T Component<T>() where T : MapLocatableComponent
        {
            var component = ScriptableObject.CreateInstance<T>();
            component.name = typeof(T).Name;
            return component;
        }

        /// <summary>The behaviours the unit's components registered on it.</summary>
        static IEnumerable<string> Behaviours(UniversalMapLocatable unit) =>
            unit.GetMapLocatableComponents<System.IDisposable>().Select(b => b.GetType().Name);

        [Fact]
        public void ABlueprintsComponentsGroundTheUnitDrawItsAltitudeLineAndLetItBeGrabbedAndMoved()
        {
            var session = StartHostWithMap();
            var line = Engine.CreatePrefab("AltitudeLine");
            var altitudeLine = Component<AltitudeLineComponent>();
            altitudeLine.AltitudeLinePrefab = line;
            altitudeLine.GroundedLinePrefab = line;
            var blueprint = Blueprint(Component<GroundedLocatableComponent>(), Component<GrabToMoveComponent>(),
                Component<AboveGroundGrabConstraint>(), altitudeLine);

            var centre = ActiveMap.Current.GetMapCenterLatLong();
            var unit = MonoBehaviourSingleton<MapLocatableFactory>.Instance.BuildLocatable(blueprint,
                new Location { Latitude = centre.Latitude, Longitude = centre.Longitude }, "Unit 1");
            var positions = MonoBehaviourSingleton<LocationMapService>.Instance;

            // Grounded: the unit follows the map's surface whatever the blueprint's default says.
            Assert.Equal(LocationAuthority.ForceFollow, positions.GetLocatableAuthority(unit));
            // The altitude line hangs in the unit's UI container and follows its chaser exactly.
            var drawn = unit.UIContainer.GetComponentsInChildren<MatchPosition>().Single();
            Assert.StartsWith("AltitudeLine", drawn.name);
            // Grab to move, with the above-ground check on the drop.
            Assert.True(unit.TryGetMapLocatableComponent(out GrabToMoveComponent.GrabToMoveBehavior grab));
            Assert.Contains("AboveGroundGrabBehavior", Behaviours(unit));
            int moved = 0, refused = 0;
            grab.OnSuccessfulMove += () => moved++;
            grab.OnFailedMove += () => refused++;

            // A hand grabs the unit: it follows the hand until the hand lets go, then returns to the blueprint's authority.
            var hand = new GameObject("Hand").transform;
            hand.position = unit.ChaserTarget.transform.position + new Vector3(0.2f, 0.3f, 0.1f);
            unit.EventHandler.InvokeEvent(EventType.GrabStart, new AbsorberEventData { Type = EventType.GrabStart, Data = hand });
            Assert.Equal(LocationAuthority.UserDefined, positions.GetLocatableAuthority(unit));
            Assert.Same(hand, positions.GetLocatableAuthTarget(unit));
            unit.EventHandler.InvokeEvent(EventType.GrabEnd, new AbsorberEventData { Type = EventType.GrabEnd });
            Assert.Equal(1, moved);
            Assert.Equal(0, refused);
            Assert.Equal(LocationAuthority.Self, positions.GetLocatableAuthority(unit));

            // A grab the network reports for another user moves nothing here.
            unit.EventHandler.InvokeEvent(EventType.GrabStart, new AbsorberEventData { Type = EventType.GrabStart, Data = hand, IsNetworkEvent = true });
            Assert.Equal(LocationAuthority.Self, positions.GetLocatableAuthority(unit));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AnAboveGroundConstraintListedBeforeGrabToMoveIsLeftOutAndTheOtherComponentsStillAttach()
        {
            var session = StartHostWithMap();
            var blueprint = Blueprint(Component<AboveGroundGrabConstraint>(), null, Component<GrabToMoveComponent>(),
                Component<GroundedLocatableComponent>());
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            var unit = MonoBehaviourSingleton<MapLocatableFactory>.Instance.BuildLocatable(blueprint,
                new Location { Latitude = centre.Latitude, Longitude = centre.Longitude }, "Unit 2");

            Assert.True(unit.TryGetMapLocatableComponent(out GrabToMoveComponent.GrabToMoveBehavior grab));
            Assert.Equal(LocationAuthority.ForceFollow, MonoBehaviourSingleton<LocationMapService>.Instance.GetLocatableAuthority(unit));
            // Without its grab behaviour the constraint has nothing to check: it is left out, and a drop counts as a move.
            Assert.DoesNotContain("AboveGroundGrabBehavior", Behaviours(unit));
            int moved = 0;
            grab.OnSuccessfulMove += () => moved++;
            unit.EventHandler.InvokeEvent(EventType.GrabStart, new AbsorberEventData { Type = EventType.GrabStart, Data = new GameObject("Hand").transform });
            unit.EventHandler.InvokeEvent(EventType.GrabEnd, new AbsorberEventData { Type = EventType.GrabEnd });
            Assert.Equal(1, moved);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void InAWindowedPlayerAUnitHidesBelowItsZoomAndItsFieldOfViewJoinsTheSharedBuffer()
        {
            var session = StartHostWithMap();
            // Both components draw, so they do nothing in a headless player.
            Engine.Headless = false;
            var fieldOfView = Engine.CreatePrefab("FieldOfView");
            var provider = fieldOfView.AddComponent<FoVCamDataProvider>();
            SetInspector(provider, "depthCam", fieldOfView.AddComponent<Camera>());
            SetInspector(provider, "depthCamTarget", new RenderTexture(512, 512, 24) { isPowerOfTwo = true });
            SetInspector(provider, "depthShader", new ComputeShader());
            var fieldOfViewComponent = Component<FieldOfViewComponent>();
            SetInspector(fieldOfViewComponent, "FoVPrefab", fieldOfView);
            var blueprint = Blueprint(Component<HideAtZoomLevelComponent>(), fieldOfViewComponent);

            var map = ActiveMap.Current;
            map.SetZoomLevel(16);
            var centre = map.GetMapCenterLatLong();
            var unit = MonoBehaviourSingleton<MapLocatableFactory>.Instance.BuildLocatable(blueprint,
                new Location { Latitude = centre.Latitude, Longitude = centre.Longitude }, "Unit 3");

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
    }
}
