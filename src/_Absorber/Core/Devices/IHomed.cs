/*
 * Gives a type a settable home location on the map.
 */
using _Absorber.Core.Maps.Locations;

namespace _Absorber.Core.Devices
{
    public interface IHomed
    {
        Location HomeLocation { get; set; }
    }
}
