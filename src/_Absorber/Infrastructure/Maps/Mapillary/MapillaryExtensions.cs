/*
 * Converts a Mapillary image query result into a NetTopologySuite FeatureCollection with one point
 * feature per image. Each feature carries the image id and a tag chosen from the geometry type.
 */
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;

namespace _Absorber.Infrastructure.Maps.Mapillary
{
    public static class MapillaryExtensions
    {
        private const string MapillaryImageKey = "MapillaryImage";
        private const string PointGeometryKey = "Point";
        private const string LineGeometryKey = "LineString";
        public static FeatureCollection ToFeatureCollection(this MapillaryImageQueryResult imgQueryResult)
        {
            // Images are converted in the order of Data, and the collection keeps that order.
            var features = imgQueryResult.Data.Select((x) => ToFeatureObject(x)).ToList();
            FeatureCollection fc = new FeatureCollection();
            foreach (var feature in features)
            {
                fc.Add(feature);
            }

            return fc;
        }

        private static Feature ToFeatureObject(this MapillaryImage img)
        {
            // The first two coordinates are read as longitude and then latitude, matching GeoJSON
            // order, and narrowed to float before the point is built.
            float longitude = (float)img.ComputedGeometry.Coordinates[0],
                latitude = (float)img.ComputedGeometry.Coordinates[1];
            Point geom = new Point(longitude, latitude); 
            var attributeValues = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"id", img.Id}, 
            };
            
            // Type matching ignores case. Points are tagged MapillaryImage, LineStrings are tagged
            // LineString, and any other type gets no AbsTag attribute.
            if (img.ComputedGeometry.Type.Equals(PointGeometryKey,System.StringComparison.OrdinalIgnoreCase))
            {
                attributeValues["AbsTag"] = MapillaryImageKey;
            }
            else if (img.ComputedGeometry.Type.Equals(LineGeometryKey,System.StringComparison.OrdinalIgnoreCase))
            {
                attributeValues["AbsTag"] = LineGeometryKey;
            }
            
            var attributes = new AttributesTable(attributeValues);

            return new Feature(geom,attributes);
        }
    }
}
