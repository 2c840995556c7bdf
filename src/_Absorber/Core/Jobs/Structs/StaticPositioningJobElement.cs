/*
 * Per-item data: a transform and its fixed latitude, longitude and altitude.
 */
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct StaticPositioningJobElement
    {
        public Transform Backing;
        public LatLonAlt Location;
    }
}
