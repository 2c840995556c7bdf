// Stand-in for Unity's UnityEngine.XR.ARSubsystems.PlaneDetectionMode: which plane orientations are detected.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum PlaneDetectionMode
    {
        None = 0,
        Horizontal = 1 << 0,
        Vertical = 1 << 1,
        NotAxisAligned = 1 << 2,
    }
}
