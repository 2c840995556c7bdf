// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.GeoBoundingBoxBuilder (map SDK): grows a bounding box around points and boxes.
using System;
using System.Collections.Generic;

namespace Microsoft.Geospatial
{
    public class GeoBoundingBoxBuilder
    {
        private double _minLat = double.PositiveInfinity;
        private double _maxLat = double.NegativeInfinity;
        private double _minLon = double.PositiveInfinity;
        private double _maxLon = double.NegativeInfinity;

        public GeoBoundingBoxBuilder()
        {
        }

        public GeoBoundingBoxBuilder(IEnumerable<LatLon> points)
        {
            foreach (var point in points) Grow(point);
        }

        public bool IsEmpty => double.IsPositiveInfinity(_minLat);

        public GeoBoundingBoxBuilder Grow(LatLon point)
        {
            _minLat = Math.Min(_minLat, point.LatitudeInDegrees);
            _maxLat = Math.Max(_maxLat, point.LatitudeInDegrees);
            _minLon = Math.Min(_minLon, point.LongitudeInDegrees);
            _maxLon = Math.Max(_maxLon, point.LongitudeInDegrees);
            return this;
        }

        /// <summary>Grows around a point given longitude first, as the project's callers pass it.</summary>
        public GeoBoundingBoxBuilder Grow(double longitude, double latitude) => Grow(new LatLon(latitude, longitude));

        public GeoBoundingBoxBuilder Grow(LatLonAlt point) => Grow(point.LatLon);

        public GeoBoundingBoxBuilder Grow(GeoBoundingBox box)
        {
            Grow(box.BottomLeft);
            return Grow(box.TopRight);
        }

        public GeoBoundingBoxBuilder Grow(IEnumerable<LatLon> points)
        {
            foreach (var point in points) Grow(point);
            return this;
        }

        public GeoBoundingBox ToGeoBoundingBox()
        {
            if (IsEmpty) return default;
            return new GeoBoundingBox(new LatLon(_minLat, _minLon), new LatLon(_maxLat, _maxLon));
        }
    }
}
