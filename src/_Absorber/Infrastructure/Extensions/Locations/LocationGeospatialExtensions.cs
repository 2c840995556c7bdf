/*
 * Converts a Location into geospatial LatLon or LatLonAlt values. A null location gives zero
 * coordinates and zero altitude instead of throwing.
 */
using _Absorber.Core.Maps.Locations;
using Microsoft.Geospatial;

namespace _Absorber.Infrastructure.Extensions.Locations
{
	public static class LocationGeospatialExtensions
	{
		public static LatLon LocationToGeoLatLon(this Location loc) => new(loc?.Latitude ?? 0d, loc?.Longitude ?? 0d);
		public static LatLonAlt LocationToGeoLatLonAlt(this Location loc) => new(loc.LocationToGeoLatLon(), loc?.Altitude ?? 0f);
	}
}
