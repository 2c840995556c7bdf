/*
 * Holds the inspector-serializable joint containers used by hand syncing, plus a single-controller
 * sync. HandJointContainer binds one tracked joint type to a transform. It exposes the transform's
 * local pose for interpolation and a world-pose setter that applies stored offsets.
 * UnspecificControllerSync puts one DefaultControllerSyncData at the Handedness.None index and
 * subscribes to pose events only on a local instance, copying poses of handedness None onto its
 * one transform. Remote instances show the visualizer instead.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;
using System;

namespace CalriNia.ARES.Systems.MultiUser
{
    /// <summary>
    /// Groups one hand's joint containers as set in the inspector; HandControllerSync reads both
    /// properties when building its lookup tables.
    /// </summary>
    [System.Serializable]
    public class HandJointCollectionContainer
    {
        [SerializeField]
        private Handedness _handedness;
        public List<HandJointContainer> JointContainers => _jointContainers;

        [SerializeField]
        private List<HandJointContainer> _jointContainers;

        public Handedness Handedness => _handedness;
    }

    [System.Serializable]
    public class HandJointContainer
    {
        [SerializeField]
        private bool _used;

        [SerializeField]
        private TrackedHandJoint _jointType;

        [SerializeField]
        private Transform _targetJointTransform;

        [SerializeField]
        private Vector3 _offsetPosition;

        [SerializeField]
        private Quaternion _offsetRotation;
        public TrackedHandJoint JointType => _jointType;
        /// <summary>
        /// When false, live tracking skips this joint, though it still takes part in the sent and
        /// received pose arrays.
        /// </summary>
        public bool Used => _used;

        public Vector3 OffsetPosition => _offsetPosition;

        public Quaternion OffsetRotation => _offsetRotation;

        /// <summary>
        /// Local space, unlike SetGlobalTransformValues, so sent and received values are relative
        /// to the joint's parent.
        /// </summary>
        public Vector3 Position
        {
            get { return _targetJointTransform.localPosition; }
            set { _targetJointTransform.localPosition = value; }
        }

        public Quaternion Rotation
        {
            get { return _targetJointTransform.localRotation; }
            set { _targetJointTransform.localRotation = value; }
        }

        public void SetGlobalTransformValues(Vector3 position, Quaternion rotation)
        {
            if (_targetJointTransform)
            {
                // Rotation is set first because the position step turns the offset by the new
                // rotation. With a 90-degree turn about Y, an offset of (0, 0, 0.01) becomes
                // (0.01, 0, 0) in world space.
                _targetJointTransform.rotation = rotation * OffsetRotation;
                _targetJointTransform.position = position + _targetJointTransform.rotation * OffsetPosition;
            }
        }
    }

    public class UnspecificControllerSync : ControllerSync, IMixedRealityInputHandler<MixedRealityPose>
    {
        [SerializeField]
        private Transform _controllerTransform;

        [SerializeField]
        private GameObject _controllerVisualizer;

        public override void Initialize(BinarySerializationProvider serializationProvider, float sendRate, bool isLocal)
        {
            base.Initialize(serializationProvider, sendRate, isLocal);
            RegisterController();

            // Handedness.None casts to 0, the only container this class fills.
            int controllerContainerIndex = (int)Handedness.None;
            ControllerSynchronizationContainers[controllerContainerIndex] = new DefaultControllerSyncData(InterpolationRate, _controllerTransform, _controllerVisualizer);
        }

        public override void Terminate()
        {
            UnregisterController();
            Destroy(gameObject, 0.5f);
        }

        private void RegisterController()
        {
            _controllerVisualizer.SetActive(!IsLocal);

            // Remote instances only display the visualizer and never subscribe; the same check in
            // UnregisterController keeps removal matched to registration.
            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        private void UnregisterController()
        {
            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.UnregisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
            CoreServices.InputSystem.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        public void OnInputChanged(InputEventData<MixedRealityPose> eventData)
        {
            //set handedness to none when buildin custom (not MRTK) input system
            if (eventData.Handedness != Handedness.None)
                return;

            if (_controllerTransform)
            {
                _controllerTransform.position = eventData.InputData.Position;
                _controllerTransform.rotation = eventData.InputData.Rotation;
            }
        }
    }
}
