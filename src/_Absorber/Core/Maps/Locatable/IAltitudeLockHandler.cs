/*
 * Told when altitude is locked, with the locked network location, and when it is unlocked.
 */
using _Absorber.Core.Network.Primatives;

namespace _Absorber.Core.Maps.Locatable
{
    public interface IAltitudeLockHandler
    {
        void OnAltitudeLocked(NetworkLocation lockedLocation);
        void OnAltitudeUnlocked();
    }
}
