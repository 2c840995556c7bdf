// Stand-in for Unity's UnityEngine.XR.ARSubsystems.ITrackable: session-relative data of an AR trackable.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    public interface ITrackable
    {
        TrackableId trackableId { get; }

        Pose pose { get; }

        TrackingState trackingState { get; }

        IntPtr nativePtr { get; }
    }
}
