/*
 * Builds a map region from a GeoJSON file in the Regions folder under the file server path.
 * LoadFromFile reads the file, merges the coordinates of all features into one point list,
 * triangulates them into a TriangulatedPolygon and computes the tile id. LoadPointsFromFile copies
 * the points and polygon of such a result into an existing region.
 */
using System.Linq;
using System.Threading.Tasks;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using _Absorber.Infrastructure.Maps.Region.Polygon;
using _Absorber.Settings.Raw;
using NetTopologySuite.Features;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    [CreateAssetMenu(fileName = "MapRegionData", menuName = "ScriptableObjects/Map/MapRegionData", order = 3)]
    public class MapRegion : MapFeature
    {
        public TriangulatedPolygon polygonArea;

        /// <summary>
        /// Because this is async void, callers cannot await it, and the fields change only after
        /// the file read has finished.
        /// </summary>
        public async void LoadPointsFromFile(string jsonName)
        {

            MapRegion result = await LoadFromFile(jsonName);
            // A missing file leaves this region's points and polygon unchanged.
            if (result == null)
            {
                return;
            }

            featurePoints = result.featurePoints;
            // The region takes the loaded result's polygon; one is built from the points only when
            // the result has none.
            polygonArea = result.polygonArea;
            if (result.polygonArea == null)
            {
                polygonArea = CreateInstance<TriangulatedPolygon>();
                polygonArea.LoadLocationFromList(featurePoints);
            }
        }

        public static async Task<MapRegion> LoadFromFile(string jsonName)
        {
            // For a jsonName of "a.json", the path becomes FileServerPath/Regions/a.json.
            string fullPath = System.IO.Path.Combine(System.IO.Path.Combine(DataPath.FileServerPath, "Regions"), jsonName);
            if (!System.IO.File.Exists(fullPath))
            {
                return null;
            }
            var json = await System.IO.File.ReadAllTextAsync(fullPath);

            {
                // The coordinates of every feature's geometry are merged into one list of points.
                // Y becomes latitude and X becomes longitude.
                var points = json
                    .Deserialize()
                    .SelectMany(x => x.Geometry.Coordinates)
                    .Select(c => new Location()
                    {
                        Latitude = c.Y,
                        Longitude = c.X,
                    })
                    .ToList();
                // The region is a new ScriptableObject instance that exists only in memory; it is
                // not saved as an asset.
                var mapRegion = CreateInstance<MapRegion>();
                mapRegion.featurePoints = points;
                mapRegion.polygonArea = CreateInstance<TriangulatedPolygon>();
                mapRegion.polygonArea.LoadLocationFromList(points);
                mapRegion.CalculateTileId();
                return mapRegion;
            }
        }
    }
}
