/*
 * Numbered interaction kinds for a map-located object. The numbers include 5 and 6 alongside
 * powers of two, and the type has no Flags attribute, so compare values for equality rather than
 * testing bits.
 */
namespace _Absorber.Core.Maps.Locatable
{
    public enum MapLocatableInteraction
    {
        OnOutsideMap = 0,
        OnInsideMap = 1,
        OnHoverStart = 2,
        OnHoverEnd = 4,
        OnContextMenuOpened = 5,
        OnContextMenuClosed = 6,
        SensorStateChange = 8,
        OnRTL = 16,
        GpsRecieved = 32,
        GPSLost = 64,
        GrabStart = 128,
        GrabEnd = 256,
        ToggleVideo = 512,
        OnDestroy = 1024,
        OnDespawn = 2048,
        OnDamaged = 4096
    }
}
