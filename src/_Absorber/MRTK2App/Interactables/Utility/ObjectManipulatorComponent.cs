/*
 * Turns a GameObject into something MRTK can grab with one hand, with its hover and grab wired to
 * a map locatable's event handler. InitComponent first makes sure the target has a collider: it
 * copies a child's MeshCollider when boxSize is zero, or adds a trigger BoxCollider otherwise. It
 * then reuses or adds the manipulator, rotation and move constraints, and a fixed-scale
 * constraint, configures each from the blueprint, and replaces the manipulator's event listeners.
 * The start and end sound clips are static and shared by every instance. DisableComponent only
 * switches the manipulator off and leaves the added components and listeners in place.
 */
using _Absorber.Core.Events;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    [UsedImplicitly]
    public class ObjectManipulatorComponent : IObjectManipulatorComponent
    {
        public void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable, GameObject manipulationTarget, Vector3 boxSize, Vector3 boxCenter)
        {
            InitSound();
            // An existing collider of any kind is kept as it is, and no collider settings are
            // applied to it.
            if (!manipulationTarget.TryGetComponent(out Collider collider))
            {
                // A zero box size selects the mesh path. It requires a MeshCollider on a child,
                // since the target itself has no collider at this point.
                if (boxSize == Vector3.zero)
                {
                    MeshCollider meshCollider = manipulationTarget.GetComponentInChildren<MeshCollider>();

                    MeshCollider targetMeshCollider = manipulationTarget.AddComponent<MeshCollider>();
                    targetMeshCollider.convex = meshCollider.convex;
                    targetMeshCollider.isTrigger = meshCollider.isTrigger;
                    targetMeshCollider.cookingOptions = meshCollider.cookingOptions;
                    targetMeshCollider.sharedMesh = meshCollider.sharedMesh;
                    // targetMeshCollider.transform is the target's own transform, so the child's
                    // scale moves up to the target and the child is reset to one. For example, a
                    // child at 0.5 under a target at 1 becomes a target at 0.5 and a child at 1.
                    // The rendered size stays the same, and the new collider on the target matches
                    // it.
                    targetMeshCollider.transform.localScale = meshCollider.transform.localScale;
                    meshCollider.transform.localScale = Vector3.one;
                }
                else
                {
                    // The box is a trigger, sized and centred from the caller's values in the
                    // target's local space.
                    BoxCollider newColl = manipulationTarget.AddComponent<BoxCollider>();
                    newColl.isTrigger = true;
                    newColl.size = boxSize;
                    newColl.center = boxCenter;
                }
            }

            // The audio source, grabbable and constraint manager are added only together with a
            // new manipulator. If a manipulator is already present, the StaticAudioSource used by
            // the sound listeners must already exist.
            if (!manipulationTarget.TryGetComponent(out ObjectManipulator manip))
            {
                manip = manipulationTarget.AddComponent<ObjectManipulator>();
                manipulationTarget.AddComponent<StaticAudioSource>();
                manipulationTarget.AddComponent<NearInteractionGrabbable>();
                manipulationTarget.AddComponent<ConstraintManager>();
            }

            // Existing constraints are reused, so calling InitComponent again on the same target
            // does not stack duplicates.
            if (!manipulationTarget.TryGetComponent(out RotationAxisConstraint axis))
            {
                axis = manipulationTarget.AddComponent<RotationAxisConstraint>();
            }
            
            if (!manipulationTarget.TryGetComponent(out MoveAxisConstraint posAxis))
            {
                posAxis = manipulationTarget.AddComponent<MoveAxisConstraint>();
            }

            manip.enabled = true;
            // Zero sets no two-handed transform flags.
            manip.TwoHandedManipulationType = 0;


            // The setup runs after every component exists, because the scale constraint and the
            // event wiring look up components on the same object.
            SetupObjectManipulator(manip);
            SetupAxisConstraints(axis, blueprint.allowRotation);
            SetupScaleConstraints(manip);
            SetupEvents(manip, mapLocatable);
            SetUpMovementConstraints(posAxis, blueprint.canBeManipulated);
        }

        public void DisableComponent(GameObject manipulationTarget)
        {
            if (manipulationTarget.TryGetComponent(out ObjectManipulator _manip))
            {
                _manip.enabled = false;
            }
        }

        private static AudioClip _manipulationStartAudioClip;
        private static AudioClip _manipulationEndAudioClip;

        private void SetupObjectManipulator(ObjectManipulator manip)
        {
            // Only one-handed manipulation is accepted. Constraints are switched on so that the
            // axis and scale constraints configured next take effect, and smoothing is off so the
            // object follows the hand without lag.
            manip.ManipulationType = ManipulationHandFlags.OneHanded;
            manip.EnableConstraints = true;
            manip.SmoothingFar = false;
            manip.SmoothingNear = false;
        }

        /// <summary>
        /// X and Z rotation are always locked and Y is locked too unless allowY is set. For
        /// example, allowRotation false gives X|Y|Z, which means no rotation at all. The constraint
        /// applies only to near interaction, with one or two hands.
        /// </summary>
        private static void SetupAxisConstraints(RotationAxisConstraint axis, bool allowY)
        {
            axis.HandType = ManipulationHandFlags.OneHanded | ManipulationHandFlags.TwoHanded;
            axis.ProximityType = ManipulationProximityFlags.Near;
            AxisFlags constraints = AxisFlags.XAxis | AxisFlags.ZAxis;
            if (!allowY)
            {
                constraints = constraints | AxisFlags.YAxis;
            }

            axis.ConstraintOnRotation = constraints;
        }
        
        /// <summary>
        /// When canBeMoved is false, all three axes are locked; otherwise zero leaves movement free
        /// on every axis.
        /// </summary>
        private static void SetUpMovementConstraints(MoveAxisConstraint axis, bool canBeMoved)
        {
            if (!canBeMoved)
            {
                axis.ConstraintOnMovement = AxisFlags.XAxis | AxisFlags.YAxis | AxisFlags.ZAxis;   
                return;
            }
            axis.ConstraintOnMovement = 0;
        }

        /// <summary>
        /// The limits are set only when the constraint is newly added, so an existing
        /// MinMaxScaleConstraint keeps its own range. Minimum and maximum both at 1 keep the scale
        /// from changing.
        /// </summary>
        private void SetupScaleConstraints(ObjectManipulator manip)
        {
            if (!manip.TryGetComponent(out MinMaxScaleConstraint scaleConstraint))
            {
                scaleConstraint = manip.gameObject.AddComponent<MinMaxScaleConstraint>();
                scaleConstraint.ScaleMaximum = 1f;
                scaleConstraint.ScaleMinimum = 1f;
            }
        }


        private void SetupEvents(ObjectManipulator manip, UniversalMapLocatable mapLocatable)
        {
            //cleanup
            manip.OnHoverEntered.RemoveAllListeners();
            // Clearing first stops repeated InitComponent calls from doubling events and sounds.
            // It also drops any non-persistent listeners that other components added to these four
            // events.
            manip.OnHoverExited.RemoveAllListeners();
            manip.OnManipulationStarted.RemoveAllListeners();
            manip.OnManipulationEnded.RemoveAllListeners();


            //Environment events
            manip.OnHoverEntered.AddListener(_ => { mapLocatable.EventHandler.InvokeEvent(EventType.OnHoverStart); });
            manip.OnHoverExited.AddListener(_ => { mapLocatable.EventHandler.InvokeEvent(EventType.OnHoverEnd); });
            // Grab start and end forward the manipulator's HostTransform as the event payload,
            // while hover events carry none.
            manip.OnManipulationStarted.AddListener(_ => { mapLocatable.EventHandler.InvokeEvent(EventType.GrabStart, manip.HostTransform); });
            manip.OnManipulationEnded.AddListener(_ => { mapLocatable.EventHandler.InvokeEvent(EventType.GrabEnd, manip.HostTransform); });


            //Sound
            manip.OnManipulationStarted.AddListener(data =>
            {
                // The audio source is looked up on every play rather than cached.
                manip.GetComponent<StaticAudioSource>().PlaySound(_manipulationStartAudioClip);
            });

            manip.OnManipulationEnded.AddListener(data =>
            {
                manip.GetComponent<StaticAudioSource>().PlaySound(_manipulationEndAudioClip);
            });
        }

        private void InitSound()
        {
            // The clips are reloaded whenever either one is null. If a resource is not found,
            // Resources.Load returns null, so the load is tried again on the next init.
            if (_manipulationEndAudioClip == null || _manipulationStartAudioClip == null)
            {
                _manipulationStartAudioClip = Resources.Load<AudioClip>("MRTK_Move_Start_Trimmed");
                _manipulationEndAudioClip = Resources.Load<AudioClip>("Grab_Release");
            }
        }
    }
}
