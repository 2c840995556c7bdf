using System;

namespace _Absorber.Core.Events
{
    /// <summary>
    /// Flags. OnOutsideMap is 0, so a flag test for it always passes. Compare with == when checking
    /// it.
    /// </summary>
    [Flags]
    public enum EventType
    {
        OnOutsideMap = 0,
        OnInsideMap = 1 << 0,
        OnHoverStart = 1 << 1,
        OnHoverEnd = 1 << 2,
        SensorStateChange = 1 << 3,
        OnRTL = 1 << 4,
        GpsRecieved = 1 << 5,
        GPSLost = 1 << 6,
        GrabStart = 1 << 7,
        GrabEnd = 1 << 8,
        ToggleVideo = 1 << 9,
        OnDestroy = 1 << 10,
        OnDespawn = 1 << 11,
        OnDamaged = 1 << 12
    }
}
