/*
 * Abstract contract for map pins: geographic location, altitude and its reference, real-world
 * scaling, off-map visibility and positioning state.
 */
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using UnityEngine;

namespace _Absorber.Core.Maps.Pins.Abstract;

public abstract class AbsorberMapPinBase : MonoBehaviour
{
    public abstract bool HasBeenFullyPositioned { get; protected set; }
    public abstract double Altitude { get; set; }
    public abstract LatLon Location { get; set; }
    public abstract AltitudeReference AltitudeReference { get; set; }
    public abstract bool UseRealWorldScale { get; set; }
    public abstract bool ShowOutsideMapBounds { get; set; }
    /// <summary>
    /// The only member with a default implementation, which subclasses may override.
    /// </summary>
    public virtual GameObject Pin { get; set; }
}
