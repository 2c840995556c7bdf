/*
 * Contract for the geographic map. It covers centre position, zoom, elevation scale and
 * dimensions, plus conversions between world positions and coordinates. A second interface builds
 * map pins and takes them back. Coordinate order varies between methods, so check each signature.
 */
using System.Threading;
using _Absorber.Core.Maps.Locations;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Core.Maps.Absorber
{
    public interface IAbsorberMap
    {
        float LocalMapBaseHeight { get; set; }
        float ElevationScale { get; set; }
        double ElevationBaseline { get; }
        
        Location GetMapCenterLatLong();
        float GetBaseBoardHeight();
        float GetMaxZoom();
        float GetMinZoom();
        /// <summary>
        /// Longitude comes before latitude here and in the out-parameter GetPosition, unlike
        /// SetMapStateSmooth.
        /// </summary>
        void SetPosition(double lng, double lat);
        /// <summary>
        /// Returns floats, so it is less precise than the overload with double out parameters.
        /// </summary>
        Vector2 GetPosition();
        void GetPosition(out double lng, out double lat);
        void SetZoomLevel(float zoom);
        float GetZoomLevel();
        /// <summary>
        /// Latitude comes first; the default token is CancellationToken.None, which never cancels,
        /// and curveIndex defaults to -1.
        /// </summary>
        UniTask SetMapStateSmooth(double lat, double lon, float zoom, float timescale, int curveIndex = -1, CancellationToken token = new());
        Vector3 GetWorldPositionWithElevation(Vector2 lnglat);
        Vector2 GetCoordsByWorldPosition(Vector3 position);
        Vector4 GetCoordsByWorldPositionWithAlt(Vector3 position);
        void GetCoordsByWorldPosition(Vector3 position, out double lng, out double lat);
        Vector2 GetTopLeftCoordinates();
        Vector2 GetBottomRightCoordinates();


        /// <summary>
        /// The box is passed as top-left x and y, then bottom-right x and y.
        /// </summary>
        float GetBestElevationYScale(double tlx, double tly, double brx, double bry);
        Vector3 CalculateWorldDeltaBetweenLocations(Location before, Location after);
        Vector3 LocationToWorldPoint(Location loc);
        Vector2 GetMapDimensions();
        void SetDimensions(Vector2 newDimensions);
        Collider GetBoundingCollider();
        void SetMapDetailLevel(float detailLevel);
        float GetMapDetail();
    }
    
    /// <summary>
    /// Pins come out through BuildPin and go back through ReturnPin; SetActiveMap takes the
    /// concrete AbsorberMap rather than this interface.
    /// </summary>
    public interface IMapPinFactory
    {
        void SetPinPrefab(GameObject prefab);
        void SetActiveMap(AbsorberMap map);
        Pins.Abstract.AbsorberMapPinBase BuildPin();
        Pins.Abstract.AbsorberMapPinBase BuildPin(LatLon location, double altitude, string name = "pin");
        void ReturnPin(Pins.Abstract.AbsorberMapPinBase pin);
    }
}
