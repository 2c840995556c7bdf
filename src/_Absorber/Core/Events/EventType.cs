/*
 * Each member from OnInsideMap onward is a distinct single bit of a long, so several event kinds
 * combine into one mask and are tested with bitwise AND.
 */
using System;

namespace _Absorber.Core.Events
{
    /// <summary>
    /// Flags. OnOutsideMap is 0, so a flag test for it always passes. Compare with == when checking
    /// it.
    /// </summary>
    [Flags]
    public enum EventType : long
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
        NetworkEnd = 1 << 28,
        Hover = 1L << 29,
        Select = 1L << 30,
        /// <summary>
        /// Bits 31 and up need the 1L shift: as an int, 1 &lt;&lt; 31 is int.MinValue, which widens
        /// to a long with all upper 32 bits set.
        /// </summary>
        MoveUpdate = 1L << 31,
        /// <summary>
        /// An int shift count is masked to five bits, so an int 1 &lt;&lt; 32 would equal 1 and
        /// collide with OnInsideMap.
        /// </summary>
        CreateEnd = 1L << 32,
        MovePublished = 1L << 33,
        OnPositionSet = 1L << 34,
        OnTeleport = 1L << 35,
        Kill = 1L << 36,
        TrackedObjectLost = 1L << 37,
        TrackedObjectGain = 1L << 38,
        PipIn = 1L << 39,
        PipOut = 1L << 40,
        RealisticFpv = 1L << 41,
        Fpv = 1L << 42,
        UI_FreezeLens = 1L << 43,
        UI_UnFreezeLens = 1L << 44,
        SendStartRender = 1L << 45,
        Touch = 1L << 46,
        TouchExit = 1L << 47,
        UIVisible = 1L << 48,
        UIClosed = 1L << 49,
        OPTICAL_PIP_ACTIVATE = 1L << 50,
        OPTICAL_PIP_DEACTIVATE = 1L << 51,
        Hide = 1L << 52,
        Show = 1L << 53,
        /// <summary>
        /// Bits 55 to 62 are still free; using bit 63 would make the value negative.
        /// </summary>
        Reset = 1L << 54
    }
}
