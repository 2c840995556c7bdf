using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using AmplifyImpostors;
using Sirenix.OdinInspector;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Polygon
{
    /// <summary>
    /// A polygon edited as a list of map locations, with a lazily computed centre and a save and
    /// load link to a PolygonData asset.
    /// </summary>
    [Serializable]
    public class PolygonArea
    {
        [SerializeField] private PolygonData polygonData;

        [SerializeField, PropertyOrder(-1)]
        private List<Location> points;

        private Location centerPoint;

        public List<Location> Points => points;
        public Location CenterPoint
        {
            get
            {
                // The centre is computed on first read, and that call also reorders points as a
                // side effect.
                if (centerPoint == null)
                {
                    CalculatePolygon();
                }
                return centerPoint;
            }
            private set => centerPoint = value;
        }

        /// <summary>
        /// Save the point data to the scriptable object
        /// </summary>
        [Button(order:1, name: "Save")]
        public void SaveData() => polygonData.OverwriteSavedLocations(points);

        /// <summary>
        /// Load the point data from the scriptable object
        /// </summary>
        [Button(order:2)]
        public void LoadData() => points = polygonData.LoadSavedLocations();

        /// <summary>
        /// Calculates the center point of a polygon, then orders the locations by the shortest distance to them
        /// </summary>
        public void CalculatePolygon()
        {
            // The centre is the plain average of the vertices, not an area centroid. An empty list
            // divides by zero, which gives NaN for the double sums.
            double sumLat = 0;
            double sumLong = 0;
            float sumAlt = 0;
            foreach (var location in points)
            {
                sumLat += location.Latitude;
                sumLong += location.Longitude;
                sumAlt += location.Altitude;
            }

            CenterPoint = new Location
            {
                Latitude = sumLat / points.Count,
                Longitude = sumLong / points.Count,
                Altitude = sumAlt / points.Count
            };

            // This runs after the averaging because OrderByDistance empties the points list as it
            // builds the new one.
            points = new List<Location>(points);
            points = OrderByDistance();
        }

        public bool IsInPolygon(Location location)
        {
            // For each edge from points[i] to points[i+1], this takes the cross product of the
            // edge with the vector to the location. The closing edge from the last point back to
            // the first is included.
            var signs = points.Skip(1).Concat(points.Take(1)).Select((p, i) => 
                ((location.Longitude - points[i].Longitude) * (p.Latitude - points[i].Latitude)) - (location.Latitude - points[i].Latitude) * (p.Longitude - points[i].Longitude)).ToList();

            // A zero cross product means the location lies on the line through an edge, and that
            // counts as inside.
            if (signs.Any(p => p == 0))
                return true;

            for (var i = 1; i < signs.Count(); i++)
            {
                // Two adjacent signs that disagree mean the location is on opposite sides of two
                // edges. With consistent signs the result is inside only for a convex, ordered
                // ring.
                if ((signs[i] * signs[i - 1]) < 0) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the euclidean distance between two points
        /// </summary>
        /// <param name="p1">point 1 form the region</param>
        /// <param name="p2">point 2 to find the distance</param>
        private double Distance(Location p1, Location p2)
        {
            // This treats latitude and longitude degrees as flat x and y, with no scaling by
            // latitude.
            return Math.Sqrt(Math.Pow(p2.Latitude - p1.Latitude, 2) + Math.Pow(p2.Longitude - p1.Longitude, 2));
        }

        /// <summary>
        /// Orders the list of points by the shortest distance from one another
        /// </summary>
        private List<Location> OrderByDistance()
        {
            // This is a greedy nearest-neighbour chain starting at the first point. It removes
            // every point from points as it goes, so the caller must replace the list with the
            // result.
            List<Location> orderedList = new List<Location>();

            if (points.Count > 0)
            {
                var loc = points[0];
                while (points.Count > 1)
                {
                    orderedList.Add(loc);
                    // Remove takes out the first equal element, so duplicate locations are
                    // consumed one at a time.
                    points.Remove(loc);
                    int index = 0;
                    double dist = double.MaxValue;
                    for (int i = 0; i < points.Count; i++)
                    {
                        double newDist = Distance(loc, points[i]);
                        if (newDist < dist)
                        {
                            index = i;
                            dist = newDist;
                        }
                    }

                    loc = points[index];
                }
                orderedList.Add(loc);
                return orderedList;
            }
            // An empty input returns an empty list.
            return orderedList;
        }

        /// <summary>
        /// Add a location to the point list
        /// </summary>
        [Button(order:3, Name = "Add Location"), PropertySpace(SpaceAfter = 5)]
        public void AddPoint(Location newLocation) => points.Add(newLocation);


        /// <summary>
        /// Add a position to the point list
        /// </summary>
        [Button(order:4, Name = "Add La Center Position"), PropertySpace(SpaceAfter = 5)]
        public void AddPoint(UnityEngine.Vector3 newLocation) => points.Add(MonoBehaviourSingleton<LocationMapService>.Instance
            .WorldToMapLocation(newLocation));
    }
}
