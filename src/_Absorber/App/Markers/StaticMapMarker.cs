/*
 * A Marker that, after base setup in Awake, takes its map position from the serialized vector,
 * writing x, y and z to MapCoords as latitude, longitude and altitude.
 */
using _Absorber.Infrastructure.Managers.Marker;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using UnityEngine;

namespace _Absorber.App.Markers
{
    public class StaticMapMarker : Marker
    {
        [SerializeField] Vector3 latLonAlt = new(34.979866f, 31.833511f, 0);
        public override void Awake()
        {
            base.Awake();
            ActiveMap.Current.MapCoordinatesToWorldSpace(latLonAlt);
            MapCoords.Latitude = latLonAlt.x;
            MapCoords.Longitude = latLonAlt.y;
            MapCoords.Altitude = latLonAlt.z;
        }
    }
}
