/*
 * Carries one controller's networked state: a visibility flag plus a pose payload that a subclass
 * defines, writes and reads through the serialization provider. On the receiving side,
 * ApplyReceivedValues turns the time since its previous call into an interpolation factor and
 * hands it to the subclass. DefaultControllerSyncData then shows or hides the visualizer and eases
 * the local transform toward the last pose read by FromBytes. The visibility flag and the pose sit
 * under separate locks, so serialization, deserialization and application can run from different
 * threads.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public abstract class ControllerSyncData : ISynchronizable
    {
        /// <summary>
        /// Guards only the visibility flag; the pose in the subclass has its own lock.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Set only by the second constructor. With the parameterless constructor it stays 0, so
        /// every interpolation factor is 0 and Lerp leaves the transform where it is.
        /// </summary>
        private readonly float _interpolationRate;
        /// <summary>
        /// Starts at 0, so the first ApplyReceivedValues measures the elapsed time from Time.time
        /// zero.
        /// </summary>
        private float _lastAppliedTime;
        private bool _isControllerVisible;

        protected ControllerSyncData() { }

        protected ControllerSyncData(float interpolationRate)
        {
            _interpolationRate = interpolationRate;
        }

        public bool IsControllerVisible
        {
            get
            {
                lock (_lock)
                {
                    return _isControllerVisible;
                }
            }
            set
            {
                lock (_lock)
                {
                    _isControllerVisible = value;
                }
            }
        }

        public abstract byte[] ToBytes(BinarySerializationProvider serializationProvider);
        public abstract void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes);

        public void ApplyReceivedValues()
        {
            // Example: rate 10 and 0.02 s since the last call give 10 * 0.02 * 0.5 = 0.1, which
            // moves the transform 10% of the way. Vector3.Lerp and Quaternion.Lerp clamp t to [0,
            // 1], so a long gap (rate 10, 0.5 s gives 2.5) snaps straight to the received pose.
            var interpolationTimeFactor = _interpolationRate * (Time.time - _lastAppliedTime) * 0.5f;
            // Stored before the subclass call so the next delta is measured from this call.
            _lastAppliedTime = Time.time;
            ApplyReceivedValues(interpolationTimeFactor);
        }

        protected abstract void ApplyReceivedValues(float interpolationFactor);
    }

    [Serializable]
    public class DefaultControllerSyncData : ControllerSyncData, ISynchronizable
    {
        /// <summary>
        /// Both are null when the parameterless constructor is used, and ApplyReceivedValues then
        /// returns early.
        /// </summary>
        private readonly Transform _controllerTransform;
        private readonly GameObject _controllerVisualizer;
        /// <summary>
        /// Holds the default Pose until the first FromBytes.
        /// </summary>
        private Pose _lastReceivedPose;
        private readonly object _poseLock = new object();

        public DefaultControllerSyncData() { }

        public DefaultControllerSyncData(float interpolationRate, Transform controllerTransform, GameObject controllerVisualizer) : base(interpolationRate)
        {
            _controllerTransform = controllerTransform;
            _controllerVisualizer = controllerVisualizer;
        }

        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            lock (_poseLock)
            {
                // Visibility is serialized before the transform check; when the transform is
                // missing or destroyed, those bytes are dropped and null is returned instead of a
                // payload.
                var isVisibleBytes = serializationProvider.ToBytes(IsControllerVisible);

                if (!_controllerTransform)
                {
                    return null;
                }

                var pose = new Pose(_controllerTransform.localPosition, _controllerTransform.localRotation);
                var poseBytes = serializationProvider.ToBytes(pose);

                // Wire order is the visibility bool, then the local pose, and FromBytes must read
                // them in that same order.
                var buffer = new ByteBuffer(isVisibleBytes, poseBytes);
                return buffer.Array;
            }
        }

        public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            lock (_poseLock)
            {
                // The IsControllerVisible setter takes _lock inside _poseLock, so the locks are
                // always nested in this order.
                IsControllerVisible = serializationProvider.ReadBool(ref bytes);
                _lastReceivedPose = serializationProvider.ReadPose(ref bytes);
            }
        }

        protected override void ApplyReceivedValues(float interpolationFactor)
        {
            lock (_poseLock)
            {
                // Unity's overloaded bool conversion treats destroyed objects as false, so a
                // torn-down controller is skipped.
                if (!_controllerTransform || !_controllerVisualizer)
                {
                    return;
                }

                // SetActive is called only on a change, not every frame.
                if (_controllerVisualizer.activeSelf != IsControllerVisible)
                {
                    _controllerVisualizer.SetActive(IsControllerVisible);
                }

                // While hidden, the transform is not moved, although FromBytes keeps storing new
                // poses.
                if (!IsControllerVisible)
                {
                    return;
                }

                var lastReceivedPosition = _lastReceivedPose.position;
                // Works in local space, matching the localPosition and localRotation that ToBytes
                // sends.
                _controllerTransform.localPosition = Vector3.Lerp(_controllerTransform.localPosition, lastReceivedPosition, interpolationFactor);

                var lastReceivedRotation = _lastReceivedPose.rotation;
                _controllerTransform.localRotation = Quaternion.Lerp(_controllerTransform.localRotation, lastReceivedRotation, interpolationFactor);
            }
        }
    }
}
