// Stand-in for Unity's UnityEngine.XR.ARSubsystems.BoundedPlane: a detected plane with pose, extents and classification.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    public struct BoundedPlane : ITrackable, IEquatable<BoundedPlane>
    {
        public BoundedPlane(TrackableId trackableId, TrackableId subsumedBy, Pose pose, Vector2 center, Vector2 size,
            PlaneAlignment alignment, TrackingState trackingState, IntPtr nativePtr, PlaneClassification classification)
        {
            this.trackableId = trackableId;
            this.subsumedById = subsumedBy;
            this.pose = pose;
            this.center = center;
            this.size = size;
            this.alignment = alignment;
            this.trackingState = trackingState;
            this.nativePtr = nativePtr;
            this.classification = classification;
        }

        public TrackableId trackableId { get; }

        public TrackableId subsumedById { get; }

        public Pose pose { get; }

        public Vector2 center { get; }

        public Vector2 size { get; }

        public Vector2 extents => size * 0.5f;

        public float width => size.x;

        public float height => size.y;

        public Vector3 normal => pose.up;

        public PlaneAlignment alignment { get; }

        public TrackingState trackingState { get; }

        public IntPtr nativePtr { get; }

        public PlaneClassification classification { get; }

        /// <summary>
        /// Equality and the hash use only trackableId here, while AR Foundation compares every
        /// field of the plane.
        /// </summary>
        public bool Equals(BoundedPlane other) => trackableId == other.trackableId;

        public override bool Equals(object obj) => obj is BoundedPlane other && Equals(other);

        public override int GetHashCode() => trackableId.GetHashCode();
    }
}
