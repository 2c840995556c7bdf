/*
 * Splits a polygon given as geographic locations into triangles and samples random locations
 * inside it, weighted by area. LoadLocationFromList stores the points as nodes and triangulates
 * them with latitude as x and longitude as y. It stores each index triple as a Triangle, then
 * calls PolygonArea so the running area totals are cached. GetRandomLocation uses those totals to
 * pick a triangle in proportion to its area, then draws a uniform point inside it. All areas and
 * side tests treat latitude and longitude as flat planar coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using AmplifyImpostors;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = System.Random;

namespace _Absorber.Infrastructure.Maps.Region.Polygon
{
    [CreateAssetMenu(fileName = "TriangulatedPolygon", menuName = "ScriptableObjects/TriangulatedPoly", order = 10)]
    public class TriangulatedPolygon : ScriptableObject
    {
        /// <summary>
        /// Wraps a Location so that triangles can hold it; equality is decided by the == operator
        /// on Location.
        /// </summary>
        [Serializable]
        public struct LocationNode : IEquatable<LocationNode>
        {
            public Location location;

            /// <summary>
            /// Returns the counterclockwise angle in radians, within [0, 2π), from the direction
            /// toward p2 to the direction toward p3, seen from this node, with longitude as x and
            /// latitude as y. Example: with p2 one unit east and p3 one unit north, the angle is
            /// π/2 − 0 = π/2; swapping them gives −π/2, which is lifted to 3π/2.
            /// </summary>
            public double GetAngleBetween(LocationNode p2, LocationNode p3)
            {
                var angle1 = Math.Atan2(p3.location.Latitude - location.Latitude,
                    p3.location.Longitude - location.Longitude);
                var angle2 = Math.Atan2(p2.location.Latitude - location.Latitude,
                    p2.location.Longitude - location.Longitude);

                var angle = angle1 - angle2;

                if (angle < 0)
                    angle += Math.PI * 2;

                return angle;
            }

            public static LocationNode ConvertFromLocation(Location loc) => new LocationNode
            {
                location = loc
            };

            /// <summary>
            /// Only latitude and longitude are copied; altitude is not carried over.
            /// </summary>
            public static Location ConvertToLocation(LocationNode loc) => new Location
            {
                Latitude = loc.location.Latitude,
                Longitude = loc.location.Longitude
            };

            public bool Equals(LocationNode other)
            {
                return location == other.location;
            }
        }

        [Serializable]
        public struct Triangle
        {
            /// <summary>
            /// A single generator serves all triangles, and GetRandomPoint draws both of its
            /// coordinates from it.
            /// </summary>
            private static readonly Random SharedRandom = new Random();

            public LocationNode p1, p2, p3;

            private double triangleArea;
            /// <summary>
            /// The area is computed on the first read and kept; a zero-area triangle is recomputed
            /// on every read because the cache test is &lt;= 0.
            /// </summary>
            public double TriangleArea
            {
                get
                {
                    if (triangleArea <= 0)
                        triangleArea = this.Area();
                    return triangleArea;
                }
            }

            public bool Contains(LocationNode location)
            {
                return p1.Equals(location) || p2.Equals(location) || p3.Equals(location);
            }

            /// <summary>
            /// Calculates the area of the triangle
            /// </summary>
            public double Area() => Area(p1.location.Latitude, p1.location.Longitude, 
                p2.location.Latitude, p2.location.Longitude, p3.location.Latitude, p3.location.Longitude);

            /// <summary>
            /// Returns the Area of a triangle described via 3 <see cref="Location"/>s
            /// </summary>
            /// <param name="x1">lat</param>
            /// <param name="y1">long</param>
            /// <param name="x2">lat</param>
            /// <param name="y2">long</param>
            /// <param name="x3">lat</param>
            /// <param name="y3">long</param>
            public static double Area(double x1, double y1, double x2, double y2, double x3, double y3) =>
                Math.Abs((x1 * (y2 - y3) + x2 * (y3 - y1) + x3 * (y1 - y2)) / 2.0);

            /// <summary>
            /// Returns the Area of a triangle described via 3 <see cref="Location"/>s
            /// </summary>
            public static double Area(Location p1, Location p2, Location p3) => Area(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude, p3.Latitude, p3.Longitude);

            /// <summary>
            /// Returns a random point within this triangle
            /// </summary>
            public Location GetRandomPoint()
            {
                Location resultLocation = new Location();
                
                // v0 and v1 are the edges from p1 to p2 and from p1 to p3, split into their
                // latitude and longitude parts.
                var v0Lat = p2.location.Latitude - p1.location.Latitude;
                var v1Lat = p3.location.Latitude - p1.location.Latitude;
                
                var v0Long = p2.location.Longitude - p1.location.Longitude;
                var v1Long = p3.location.Longitude - p1.location.Longitude;
                
                var rand = SharedRandom;
                // Since x and y each lie in [0, 1), p1 + x·v0 + y·v1 falls inside the
                // parallelogram spanned by the two edges, which has twice the triangle's area.
                var x = rand.NextDouble();
                var y = rand.NextDouble();
                
                resultLocation.Latitude = x * v0Lat + y * v1Lat + p1.location.Latitude;
                resultLocation.Longitude = x * v0Long + y * v1Long + p1.location.Longitude;
                
                // Comparing the orientation of (result, p2, p3) with that of (p1, p2, p3) tells
                // whether the sample lies on p1's side of edge p2–p3. Samples in the far half of
                // the parallelogram are rejected and the draw repeats by recursion. For example, x
                // = y = 0.75 lands beyond the edge because x + y > 1.
                if (IsInside(resultLocation, p2.location, p3.location) != IsInside(p1.location, p2.location, p3.location))
                {
                    return GetRandomPoint();
                }
                
                return resultLocation;
            }

            /// <summary>
            /// Checks if a point is within this triangle
            /// </summary>
            /// <param name="p1Loc">Vector0</param>
            /// <param name="p2Loc">Vector1</param>
            /// <param name="p3Loc">Vector2</param>
            public bool IsInside(Location p1Loc, Location p2Loc, Location p3Loc)
            {
                // Returns true when the three locations turn one way, meaning a positive cross
                // product with latitude first; it tests orientation rather than containment.
                return (p2Loc.Latitude - p1Loc.Latitude) * (p3Loc.Longitude - p1Loc.Longitude) >
                       (p2Loc.Longitude - p1Loc.Longitude) * (p3Loc.Latitude - p1Loc.Latitude);
            }

            /// <summary>
            /// The point is inside when it does not lie on opposite sides of any two edges, so
            /// points on an edge count as inside.
            /// </summary>
            public bool IsInside(Location point)
            {
                /* Check which side of each edge the point lies on */
                double d1 = (p1.location.Latitude - point.Latitude) * (p2.location.Longitude - point.Longitude) -
                            (p1.location.Longitude - point.Longitude) * (p2.location.Latitude - point.Latitude);
                double d2 = (p2.location.Latitude - point.Latitude) * (p3.location.Longitude - point.Longitude) -
                            (p2.location.Longitude - point.Longitude) * (p3.location.Latitude - point.Latitude);
                double d3 = (p3.location.Latitude - point.Latitude) * (p1.location.Longitude - point.Longitude) -
                            (p3.location.Longitude - point.Longitude) * (p1.location.Latitude - point.Latitude);

                // A point strictly inside gives three values of one sign, so the result is true. A
                // point outside flips at least one sign, which mixes positives and negatives, so
                // the result is false.
                return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
            }
        }

        /// <summary>
        /// Holds the nodes in the order they were loaded; the triangulator's indices refer to
        /// positions in this list.
        /// </summary>
        [SerializeField] public List<LocationNode> currentPoints = new List<LocationNode>();
        /// <summary>
        /// Each triangle holds three nodes copied out of currentPoints.
        /// </summary>
        [SerializeField] public List<Triangle> activeTriangles = new List<Triangle>();
        /// <summary>
        /// Running sum of the triangle areas in activeTriangles order; PolygonArea fills it and
        /// GetRandomTriangle searches it.
        /// </summary>
        [SerializeField] private List<double> cummArea = new List<double>();
        /// <summary>
        /// Stays negative until PolygonArea has run; any positive value is returned as the cached
        /// total.
        /// </summary>
        [SerializeField] private double totalArea = -1;

        /// <summary>
        /// Creates a polygon from a list of locations
        /// </summary>
        public static TriangulatedPolygon LoadLocationList(List<Location> input)
        {
            // A freshly created instance starts with empty lists before the locations are loaded.
            TriangulatedPolygon poly = CreateInstance<TriangulatedPolygon>();
            poly.LoadLocationFromList(input);

            return poly;
        }

        /// <summary>
        /// Calculates the total area of the polygon and caches the cumulative area of its triangles
        /// </summary>
        public double PolygonArea()
        {
            // Once a positive total is cached, neither it nor cummArea is rebuilt on later calls;
            // a total of zero is recomputed on every call.
            if (totalArea > 0)
                return totalArea;
            
            double total = 0;
            cummArea.Clear();
            foreach (var tri in activeTriangles)
            {
                var area = tri.Area();
                total = total + area;
                // Example: triangle areas of 2, 1 and 3 give a cummArea of 2, 3, 6 and a total of
                // 6.
                cummArea.Add(total);
            }

            totalArea = total;
            return totalArea;
        }

        /// <summary>
        /// Returns a random triangle that describes the polygon
        /// </summary>
        /// <returns>
        /// <see cref="Triangle"/>
        /// </returns>
        public Triangle GetRandomTriangle()
        {
            double polyArea = PolygonArea();
            // Draws a value in [0, total] and returns the first triangle whose running total
            // exceeds it, so each triangle is picked in proportion to its area. With a cummArea of
            // 2, 3, 6, a draw of 2.5 skips the first triangle (2.5 ≥ 2) and returns the second.
            var rand = UnityEngine.Random.Range(0, (float)polyArea);
            for (int i = 0; i < activeTriangles.Count; i++)
            {
                if (rand < cummArea[i])
                {
                    return activeTriangles[i];
                }
            }
            
            // A default Triangle is returned when no running total exceeds the draw, for example
            // when there are no triangles.
            return new Triangle();
        }

        public Location GetRandomLocation()
        {
            var tri = GetRandomTriangle();
            return tri.GetRandomPoint();
        }

        /// <summary>
        /// Loads all of the points in the polygon into an output list
        /// </summary>
        public void LoadLocationsToList(out List<Location> output)
        {
            // Builds a new list on every call, in currentPoints order.
            List<Location> result = new List<Location>();
            foreach (var point in currentPoints)
            {
                result.Add(point.location);
            }

            output = result;
        }

        /// <summary>
        /// Loads a list of locations into a polygon and begins the triangulation process
        /// </summary>
        public void LoadLocationFromList(List<Location> input)
        {
            // New nodes are appended after any already in currentPoints, and the whole list is
            // then triangulated.
            foreach (var location in input)
            {
                currentPoints.Add(LocationNode.ConvertFromLocation
                    (location));
            }

            // Latitude becomes x and longitude becomes y, converted to float for the triangulator.
            Vector2[] points = currentPoints.Select(lla =>
                    new Vector2
                    {
                        x = (float)lla.location.Latitude, y = (float)lla.location.Longitude
                    })
                .ToArray();

            Triangulator trg = new Triangulator(points);

            // Triangulate returns vertex indices in groups of three, one group per triangle.
            var tris = trg.Triangulate();

            for (int i = 0; i < tris.Length; i += 3)
            {
                var p1 = currentPoints[tris[i]];
                var p2 = currentPoints[tris[i + 1]];
                var p3 = currentPoints[tris[i + 2]];
                activeTriangles.Add(new Triangle()
                {
                    p1 = p1,
                    p2 = p2,
                    p3 = p3
                });
            }

            //pre-load cached data
            PolygonArea();
        }
    }
}
