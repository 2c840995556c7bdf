/*
 * Serializes and applies one hand's joint poses. ToBytes writes a visibility flag and, only when
 * visible, the local pose of each joint in array order; FromBytes reads that layout back into a
 * stored pose array. ApplyReceivedValues drives the animator's visibility flag and eases each
 * joint toward the stored pose. One lock guards all three, so reading the stored poses never
 * overlaps their replacement.
 */
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser
{
    public class HandControllerSyncData : ControllerSyncData
    {
        private const string _ANIMATOR_PARAMETER = "Visible";

        /// <summary>
        /// Hashed once per instance so each SetBool call avoids the string lookup.
        /// </summary>
        private readonly int _animatorId = Animator.StringToHash(_ANIMATOR_PARAMETER);

        private Handedness _controllerHandedness;
        private readonly Animator _handAnimator;
        private readonly HandJointContainer[] _handJoints;
        private readonly object _jointLock = new object();
        private Pose[] _lastReceivedPoses;

        public Handedness ControllerHandedness
        {
            get => _controllerHandedness;
            set => _controllerHandedness = value;
        }

        /// <summary>
        /// Leaves joints and animator unset and the handedness at its default, None.
        /// </summary>
        public HandControllerSyncData()
        {
        }

        public HandControllerSyncData(float interpolationRate, BinarySerializationProvider serializationProvider, Handedness controllerHandedness,
            HandJointContainer[] handJoints, Animator handAnimator) : base(interpolationRate)
        {
            _controllerHandedness = controllerHandedness;
            _handJoints = handJoints;
            _handAnimator = handAnimator;
        }

        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            lock (_jointLock)
            {
                byte[] visibilityState = serializationProvider.ToBytes(IsControllerVisible);

                ByteBuffer buffer;
                if (IsControllerVisible)
                {
                    // Position and Rotation are the local values of each joint transform, so the
                    // receiver applies them relative to its own rig.
                    Pose[] poses = _handJoints.Select(p => new Pose(p.Position, p.Rotation)).ToArray();

                    byte[] jointPoses = serializationProvider.ToBytes(poses);
                    buffer = new ByteBuffer(visibilityState, jointPoses);
                }
                else
                {
                    buffer = new ByteBuffer(visibilityState);
                }

                return buffer.Array;
            }
        }

        public override void FromBytes(BinarySerializationProvider serializationProvider, ref System.ArraySegment<byte> bytes)
        {
            lock (_jointLock)
            {
                IsControllerVisible = serializationProvider.ReadBool(ref bytes);
                if (IsControllerVisible)
                    _lastReceivedPoses = serializationProvider.ReadPoseArray(ref bytes);
            }
        }

        protected override void ApplyReceivedValues(float interpolationFactor)
        {
            lock (_jointLock)
            {
                if (_handAnimator)
                    _handAnimator.SetBool(_animatorId, IsControllerVisible);

                if (!IsControllerVisible)
                    return;

                // Only the shorter array is walked, so extra joints on either side stay untouched.
                int jointCount = Mathf.Min(_handJoints.Length, _lastReceivedPoses.Length);
                for (int i = 0; i < jointCount; i++)
                {
                    HandJointContainer handJoint = _handJoints[i];
                    Pose targetPose = _lastReceivedPoses[i];

                    // Each call covers the given fraction of the remaining distance: with factor
                    // 0.25, a joint at x 0 aiming for x 1 moves to 0.25, then 0.4375.
                    handJoint.Position = Vector3.Lerp(handJoint.Position, targetPose.position, interpolationFactor);
                    handJoint.Rotation = Quaternion.Lerp(handJoint.Rotation, targetPose.rotation, interpolationFactor);
                }
            }
        }
    }
}
