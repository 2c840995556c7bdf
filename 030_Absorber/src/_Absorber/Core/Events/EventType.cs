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
        OnDamaged = 1 << 12,
        OnPreDespawn = 1 << 13,
        OnPreDestroy = 1 << 14,
        ReceiveKill = 1 << 15,
        SendKill = 1 << 16,
        PositionMessage = 1 << 17,
        DamageStateChange = 1 << 18,
        DamageStateUpdated = 1 << 19,
        LocatableWasMoved = 1 << 20,
        LocatableRotationWasChanged = 1 << 21,
        LocatableSelectedVisualState = 1 << 22,
        MapLocatableUpdated = 1 << 23,
        MAP_LOCATABLE_DESTROYED = 1 << 24,
        MAP_LOCATABLE_REMOVED = 1 << 25,
        Enable = 1 << 26,
        Disable = 1 << 27,
        NetworkEnd = 1 << 28
    }
}
