/*
 * Lets a map locatable be moved by grabbing it. The asset builds a GrabToMoveBehavior and
 * registers it on the locatable. The behavior listens for local GrabStart and GrabEnd events and
 * hands location authority to the grabbing user's transform while the object is held. On release
 * it snaps the chaser back to the service's world position and restores the earlier authority
 * target. Registered checks gate the start of a grab and decide whether its end is reported as a
 * successful or failed move, which other components such as delete-on-drop listen to.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "GrabToMove", menuName =  "ScriptableObjects/Factory/Components/GrabToMove", order = 0)]
    public class GrabToMoveComponent : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            var grabbableBehavior = new GrabToMoveBehavior(mapLocatable, blueprint.defaultLocationAuthority );
            mapLocatable.RegisterMapLocatableComponent(grabbableBehavior, false);
        }

        public class GrabToMoveBehavior : IDisposable
        {
            private readonly UniversalMapLocatable _owner;
            /// <summary>
            /// Checks run in registration order and every one is evaluated even after one returns
            /// false; an empty list counts as passing.
            /// </summary>
            private readonly List<Func<bool>> _onGrabStartChecks = new List<Func<bool>>();
            private readonly List<Func<bool>> _onGrabEndChecks = new List<Func<bool>>();

            /// <summary>
            /// The authority target captured at grab start; it is put back at grab end when one
            /// existed.
            /// </summary>
            private Transform _defaultTarget;
            /// <summary>
            /// Set only when a local grab passed its start checks, so a GrabEnd without a matching
            /// valid start does nothing.
            /// </summary>
            private bool _validGrab;
            private readonly LocationAuthority _defaultAuthority;
            
            public event GrabStart OnMoveStart;
            public event SuccessfulMoveEnd OnSuccessfulMove;
            public event FailedMoveEnd OnFailedMove;
            public delegate void GrabStart();
            public delegate void SuccessfulMoveEnd();
            public delegate void FailedMoveEnd();

            public GrabToMoveBehavior(UniversalMapLocatable mapLocatable, LocationAuthority defaultAuth)
            {
                _owner = mapLocatable;
                _owner.EventHandler.SubscribeToEvent(EventType.GrabStart, OnGrabStart);
                _owner.EventHandler.SubscribeToEvent(EventType.GrabEnd, OnGrabEnd);
                _defaultAuthority = defaultAuth;
            }
            
            private void OnGrabEnd(AbsorberEventData e)
            {
                if (e.IsNetworkEvent || !_validGrab)
                {
                    return;
                }
                // Chaser authority is handed back, and both the chaser target and the chaser
                // container are placed at the locatable's world position from the
                // LocationMapService.
                _owner.ChaserContainer.GetComponent<ChaserController>().SetAuthority(true);
                _owner.ChaserTarget.transform.position = MonoBehaviourSingleton<LocationMapService>.Instance
                    .GetWorldPosition(_owner);
                _owner.ChaserContainer.transform.position = _owner.ChaserTarget.transform.position;
                _validGrab = false;
                if (_defaultTarget != null)
                {
                    MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(_owner,
                        _defaultTarget, _defaultAuthority);
                }

                // The non-short-circuit & runs every end check, and OnSuccessfulMove fires only if
                // all of them return true; for example, checks returning true, false, true raise
                // OnFailedMove.
                if (_onGrabEndChecks.Aggregate(true, (current, f) => current & f()))
                    OnSuccessfulMove?.Invoke();
                else
                    OnFailedMove?.Invoke();
            }

            private void OnGrabStart(AbsorberEventData e)
            {
                if (e.IsNetworkEvent)
                {
                    return;
                }
                
                if (!_onGrabStartChecks.Aggregate(true, (current, f) => current & f()))
                {
                    return;
                }

                _validGrab = true;
                // The payload must be a Transform or null, because any other type makes the cast
                // throw; a null user still marks the grab valid but leaves authority unchanged.
                Transform user = (Transform)e.Data;
                _defaultTarget = MonoBehaviourSingleton<LocationMapService>.Instance.GetLocatableAuthTarget(_owner);
                if (user != null)
                {
                    _owner.ChaserContainer.GetComponent<ChaserController>().SetAuthority(false);
                    MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(_owner, user,
                        LocationAuthority.UserDefined);
                }
                OnMoveStart?.Invoke();
            }

            public void RegisterGrabStartCheck(Func<bool> func)
            {
                _onGrabStartChecks.Add(func);
            }

            public void RegisterGrabEndCheck(Func<bool> func)
            {
                _onGrabEndChecks.Add(func);
            }

            public void Dispose()
            {
                _owner.EventHandler.UnsubscribeToEvent(EventType.GrabStart, OnGrabStart);
                _owner.EventHandler.UnsubscribeToEvent(EventType.GrabEnd, OnGrabEnd);
            }
        }
    }
}
