// Stand-in for Unity's UnityEngine.XR.ARSubsystems.XRAnchor: session-relative data of an anchor.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    public struct XRAnchor : ITrackable
    {
        public XRAnchor(TrackableId trackableId, Pose pose, TrackingState trackingState, IntPtr nativePtr)
        {
            this.trackableId = trackableId;
            this.pose = pose;
            this.trackingState = trackingState;
            this.nativePtr = nativePtr;
        }

        public TrackableId trackableId { get; }

        public Pose pose { get; }

        public TrackingState trackingState { get; }

        public IntPtr nativePtr { get; }
    }
}
