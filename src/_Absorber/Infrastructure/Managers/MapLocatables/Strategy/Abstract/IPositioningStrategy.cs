using System;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract
{
    /// <summary>
    /// How a map locatable is positioned on the map: it takes new locations (geographic or world),
    /// reports the current location, its world point, the backing transforms on the map and the
    /// ground, and whether it is below ground. LocationMapService holds one per registered
    /// locatable and disposes it on unregistration.
    /// </summary>
    public interface IPositioningStrategy : IDisposable
    {
        IMapLocatable Owner { get; }
        bool IsBelowGround { get; }
        bool IsInitialized { get; }

        void UpdateStrategy(NetworkLocation location);
        void UpdateStrategy(Vector3 position);
        NetworkLocation GetLocation();
        void GetLocation(out double latitude, out double longitude, out double altitude, out double relativeAltitude);
        Vector3 GetLocationWorld();
        Transform GetBackingTransform();
        Transform GetSurfaceBackingTransform();
    }
}
