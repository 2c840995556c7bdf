using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Runtime.AresBasicHandVisualizer
{
    /// <summary>
    /// Visualizer of a rigged hand that keeps the latest joint poses of its hand. Each entry of
    /// JointsTransformInfos is indexed by TrackedHandJoint and holds the joint's world position
    /// and rotation; a joint that was never tracked stays at zero position and identity
    /// rotation. IsCollided records whether the hand currently touches a model. It is the visualizer of its hand's controller (the
    /// object of the hand visualizer prefab the MRTK profile names) and hears the hand joints while it is enabled.
    /// </summary>
    public class ARESRiggedHandVisualizer : MonoBehaviour, IMixedRealityHandJointHandler, IMixedRealityControllerVisualizer
    {
        [SerializeField]
        [Tooltip("Hand whose joints this visualizer follows. None follows any hand.")]
        private Handedness _handedness = Handedness.None;

        private readonly TransformInfo[] _jointsTransformInfos =
            CreateEmptyJoints(Enum.GetValues(typeof(TrackedHandJoint)).Length);

        public Handedness Handedness
        {
            get => _handedness;
            set => _handedness = value;
        }

        public TransformInfo[] JointsTransformInfos => _jointsTransformInfos;

        public bool IsCollided { get; set; }

        public GameObject GameObjectProxy => gameObject;

        public IMixedRealityController Controller { get; set; }

        private void OnEnable()
        {
            CoreServices.InputSystem?.RegisterHandler<IMixedRealityHandJointHandler>(this);
        }

        private void OnDisable()
        {
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityHandJointHandler>(this);
        }

        public void OnHandJointsUpdated(InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>> eventData)
        {
            if (eventData?.InputData == null)
            {
                return;
            }

            if (_handedness != Handedness.None && eventData.Handedness != _handedness)
            {
                return;
            }

            UpdateJoints(eventData.InputData);
        }

        /// <summary>
        /// Writes the given joint poses; joints missing from the dictionary keep their last pose.
        /// </summary>
        public void UpdateJoints(IDictionary<TrackedHandJoint, MixedRealityPose> jointPoses)
        {
            foreach (KeyValuePair<TrackedHandJoint, MixedRealityPose> joint in jointPoses)
            {
                int index = (int)joint.Key;
                if (index < 0 || index >= _jointsTransformInfos.Length)
                {
                    continue;
                }

                _jointsTransformInfos[index].LocalPosition = joint.Value.Position;
                _jointsTransformInfos[index].LocalRotation = joint.Value.Rotation;
                _jointsTransformInfos[index].LocalScale = Vector3.one;
                _jointsTransformInfos[index].IsActive = true;
            }
        }

        private static TransformInfo[] CreateEmptyJoints(int count)
        {
            var joints = new TransformInfo[count];
            for (int i = 0; i < count; i++)
            {
                joints[i].LocalRotation = Quaternion.identity;
                joints[i].LocalScale = Vector3.one;
            }

            return joints;
        }
    }
}
