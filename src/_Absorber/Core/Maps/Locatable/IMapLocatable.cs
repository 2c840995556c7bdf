/*
 * Object with map coordinates and an owning component; UpdateLocationOnMap moves it smoothly
 * unless false is passed.
 */
using _Absorber.Core.Maps.Locations;
using UnityEngine;

namespace _Absorber.Core.Maps.Locatable
{
    public interface IMapLocatable
    {
        Component Owner { get; }
        Location MapCoords { get; }
        void UpdateLocationOnMap(Location location, bool smoothMovement = true);
    }
}
