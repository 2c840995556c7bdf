/*
 * Mirrors articulated hand tracking between users. Initialize builds per-hand lookup tables from
 * joint type to joint container out of the inspector collections. It wraps each hand's joints in a
 * HandControllerSyncData at that hand's container index, then subscribes to hand-joint events if
 * the instance is local. Each joint event writes the tracked world pose onto the matching used
 * joints, while remote instances show their hand renderers and never subscribe. Terminate
 * unsubscribes and destroys the object after a delay.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser
{
    public class HandControllerSync : ControllerSync, IMixedRealityHandJointHandler
    {
        [SerializeField]
        private List<HandJointCollectionContainer> _handCollections;

        [SerializeField]
        private SkinnedMeshRenderer _rightHandRenderer;

        [SerializeField]
        private SkinnedMeshRenderer _leftHandRenderer;

        [SerializeField]
        private Animator _rightHandAnimator;

        [SerializeField]
        private Animator _leftHandAnimator;
        /// <summary>
        /// Joint-type lookups filled by SetupHandMap and read by OnHandJointsUpdated; separate
        /// tables let the same joint type exist once per hand.
        /// </summary>
        private Dictionary<TrackedHandJoint, HandJointContainer> _rightJoints = new Dictionary<TrackedHandJoint, HandJointContainer>();
        private Dictionary<TrackedHandJoint, HandJointContainer> _leftJoints = new Dictionary<TrackedHandJoint, HandJointContainer>();

        public override void Initialize(BinarySerializationProvider serializationProvider, float sendRate, bool isLocal)
        {
            base.Initialize(serializationProvider, sendRate, isLocal);
            SetupHandMap();
            RegisterHands();
        }

        public override void Terminate()
        {
            UnregisterHands();
            Destroy(gameObject, 0.5f);
        }

        private void SetupHandMap()
        {
            // Clearing keeps a repeated Initialize from mixing in containers left over from an
            // earlier call.
            _rightJoints.Clear();
            _leftJoints.Clear();

            foreach (HandJointCollectionContainer collection in _handCollections)
            {
                Handedness handedness = collection.Handedness;
                // Right casts to 2 and Left to 1; a collection marked with any other handedness
                // adds nothing and creates no sync data.
                int containerArrayIndex = (int)handedness;

                if (handedness == Handedness.Right)
                {
                    foreach (HandJointContainer jointContainer in collection.JointContainers)
                    {
                        TrackedHandJoint trackedHandJoint = jointContainer.JointType;
                        // A repeated joint type overwrites the earlier container, so the last one
                        // listed wins.
                        _rightJoints[trackedHandJoint] = jointContainer;
                    }

                    // The joint array comes from the whole table, so a second collection of the
                    // same handedness replaces this sync data with one covering both collections.
                    // Received poses are matched to joints by index, so sender and receiver must
                    // list joints in the same order.
                    ControllerSynchronizationContainers[containerArrayIndex] = new HandControllerSyncData(InterpolationRate, SerializationProvider, Handedness.Right,
                        _rightJoints.Values.ToArray(), _rightHandAnimator);
                }

                if (handedness == Handedness.Left)
                {
                    foreach (HandJointContainer jointContainer in collection.JointContainers)
                    {
                        TrackedHandJoint trackedHandJoint = jointContainer.JointType;
                        _leftJoints[trackedHandJoint] = jointContainer;
                    }

                    ControllerSynchronizationContainers[containerArrayIndex] = new HandControllerSyncData(InterpolationRate, SerializationProvider, Handedness.Left,
                        _leftJoints.Values.ToArray(), _leftHandAnimator);
                }
            }
        }

        private void RegisterHands()
        {
            _rightHandRenderer.enabled = !IsLocal;
            _leftHandRenderer.enabled = !IsLocal;

            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.RegisterHandler<IMixedRealityHandJointHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        private void UnregisterHands()
        {
            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.UnregisterHandler<IMixedRealityHandJointHandler>(this);
            CoreServices.InputSystem.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        public void OnHandJointsUpdated(InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>> eventData)
        {
            Handedness handedness = eventData.Handedness;
            Dictionary<TrackedHandJoint, HandJointContainer> containerMap;

            switch (handedness)
            {
                case Handedness.Left:
                    containerMap = _leftJoints;
                    break;
                case Handedness.Right:
                    containerMap = _rightJoints;
                    break;
                default:
                    return;
            }

            IDictionary<TrackedHandJoint, MixedRealityPose> hand = eventData.InputData;

            foreach (TrackedHandJoint trackedHandJoint in hand.Keys)
            {
                // Joints the input reports but the rig does not map are skipped, and so are joints
                // whose container is marked unused.
                if (!containerMap.ContainsKey(trackedHandJoint))
                    continue;

                HandJointContainer container = containerMap[trackedHandJoint];

                if (!container.Used)
                    continue;

                MixedRealityPose trackedHandJointPose = hand[trackedHandJoint];
                // The tracked pose is in world space, so it goes through SetGlobalTransformValues,
                // which also applies the joint's offsets.
                container.SetGlobalTransformValues(trackedHandJointPose.Position, trackedHandJointPose.Rotation);
            }
        }
    }
}
