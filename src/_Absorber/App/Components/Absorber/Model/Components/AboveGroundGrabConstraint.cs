/*
 * Stops a grab-to-move drag from ending below ground or outside the map, and puts the object back
 * when a move fails. InitComponent finds the GrabToMoveBehavior already on the locatable and wraps
 * it in a nested behaviour that is registered as a component. If the grab behaviour is not there,
 * it only logs an error, so the grab component has to be initialised before this one. The nested
 * behaviour adds two grab-end checks and records where the object stood when a move began. On a
 * failed move it sends the object back to that point or drops it onto the surface.
 */
using System;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.Utility;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "AboveGroundGrabConstraint", menuName = "ScriptableObjects/Factory/Components/Subcomponents/AboveGroundGrabConstraint", order = 0)]
    [AbsLog]
    public class AboveGroundGrabConstraint : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            if (mapLocatable.TryGetMapLocatableComponent<GrabToMoveComponent.GrabToMoveBehavior>(out var grabBehavior))
            {
                var component = new AboveGroundGrabBehavior(mapLocatable, grabBehavior);
                mapLocatable.RegisterMapLocatableComponent(component, false);
            }
            else
            {
                Logger.Error(this, "Could not init " + this.name + ", GrabToMoveBehaviour was missing!");
            }
        }

        #region Logger
        /// <summary>
        /// The logger is created on first use and shared by every instance of this asset.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<AboveGroundGrabConstraint>());
        private static Microsoft.Extensions.Logging.ILogger Logger
        {
            get => _loggerLazy.Value;
        }

        /// <summary>
        /// At subsystem registration, a logger that was already created is replaced with a fresh
        /// lazy one, so the next use builds it again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<AboveGroundGrabConstraint>());
            }
        }
        #endregion

        private class AboveGroundGrabBehavior : IDisposable
        {
            private readonly UniversalMapLocatable _owner;
            private readonly GrabToMoveComponent.GrabToMoveBehavior _behavior;
            /// <summary>
            /// This stays null until the first OnGrabStart, and OnGrabFail checks for that before
            /// using it.
            /// </summary>
            private Location _initLocation;
            private readonly FactoryBoundsChecker _boundsChecker;
            
            public AboveGroundGrabBehavior(UniversalMapLocatable owner, GrabToMoveComponent.GrabToMoveBehavior behavior)
            {
                _behavior = behavior;
                _owner = owner;
                // This is null when no FactoryBoundsChecker is registered on the owner. Both the
                // end check and OnGrabFail treat null as having no bounds.
                _boundsChecker = _owner.GetMapLocatableComponents<FactoryBoundsChecker>().FirstOrDefault();
                
                // Each check returns true when the position is acceptable: first, the owner is not
                // below ground; second, there is no bounds checker or it reports the owner inside
                // the map.
                _behavior.RegisterGrabEndCheck(() => !MonoBehaviourSingleton<LocationMapService>.Instance.IsBelowGround(_owner));
                _behavior.RegisterGrabEndCheck(() => _boundsChecker == null || !_boundsChecker.IsOutsideMap);
                
                _behavior.OnMoveStart += OnGrabStart;
                _behavior.OnFailedMove += OnGrabFail;
            }

            private void OnGrabStart()
            {
                if (_owner == null) return;
               
                // Map coordinates are used when they are set. Otherwise the render container's
                // world position is converted to a map location.
                if (!_owner.MapCoords.IsDefault()) _initLocation = _owner.MapCoords.Clone();
                else _initLocation = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(_owner.RenderContainer.transform.position);
            }

            private void OnGrabFail()
            {
                // Without a bounds checker, a failed move leaves the object where it is, so there
                // is no surface snap either.
                if (_boundsChecker == null || _owner == null) return;
                
                // The object is restored to its start location only when it is outside the map and
                // a start was recorded. In every other case it is placed on the surface at its
                // current map coordinates.
                var newLocation = _boundsChecker.IsOutsideMap && _initLocation != null
                    ? _initLocation
                    : MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceLocationAtLocation(_owner.MapCoords);
                MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(_owner, (NetworkLocation)newLocation);
            }
            
            public void Dispose()
            {
                if (_behavior == null) return;

                // Only the two event handlers are detached here; the grab-end checks added in the
                // constructor stay registered.
                _behavior.OnMoveStart -= OnGrabStart;
                _behavior.OnFailedMove -= OnGrabFail;
            }
        }
    }
}
