/*
 * Builds a WFS GetFeature request URL for one feature type, limited to an area around the current
 * map view. The constructor appends fixed query parameters and the typeNames and bbox expansions
 * to the template. It registers the feature name and a shared five-element box list as
 * substitutes. Each Format call recomputes the bounds from the active map, writes them into that
 * list under a lock, and lets the base formatter expand the template.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Microsoft.Geospatial;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Layers
{
    internal class GetFeatureFormatter : DefaultUrlTemplateFormatter
    {
        private const string FeatureNameKey = "typeNames";
        private const string BoundBoxKey = "bbox";
        private const string GetFeaturesFormat = "&service=wfs&version=2.0.0&request=GetFeature&outputFormat=application/json{&typeNames}{&bbox}";
        private readonly float _boundsSizeExpansion;
        private readonly object _secondLock = new object();
        /// <summary>
        /// Order is minimum longitude, minimum latitude, maximum longitude, maximum latitude, then
        /// the CRS name as the fifth value.
        /// </summary>
        private readonly List<object> _boxList = new List<object> { 0, 0, 0, 0, "EPSG:4326" };

        public GetFeatureFormatter(string template, string apiKey, string featureName, string extensions = null,
            IEnumerable<UrlExtensionEntry> extensionList = null, float boundsSizeExpansion = 1.5f) : base(
            template + GetFeaturesFormat + extensions, apiKey, extensionList)
        {
            Substitutes.Add(FeatureNameKey, featureName);
            Substitutes.Add(BoundBoxKey, _boxList);
            _boundsSizeExpansion = boundsSizeExpansion;
        }

        public override string Format()
        {
            // When no map is valid and loaded, GetBounds returns null and the default
            // GeoBoundingBox value is used instead.
            var bounds = GetBounds().GetValueOrDefault();
            // The list is shared across calls, so writing it and expanding the template under one
            // lock stops another thread from changing the box in between.
            lock (_secondLock)
            {
                _boxList[0] = bounds.BottomLeft.LongitudeInDegrees;
                _boxList[1] = bounds.BottomLeft.LatitudeInDegrees;
                _boxList[2] = bounds.TopRight.LongitudeInDegrees;
                _boxList[3] = bounds.TopRight.LatitudeInDegrees;
                Substitutes[BoundBoxKey] = _boxList;
                return base.Format();
            }
        }

        private GeoBoundingBox? GetBounds()
        {
            if (!ActiveMap.ActiveMap.IsValidAndLoaded) return null;
            var topLeftCoordinates = ActiveMap.ActiveMap.Current.GetTopLeftCoordinates();
            var mapCenter = ActiveMap.ActiveMap.Current.GetMapCenterLatLong();
            // Gives the half-extent with x as longitude and y as latitude, as the subtraction
            // pairs them. For example, centre (lon 10, lat 50) and top-left (9, 51) give (1, -1),
            // which becomes (1.5, -1.5) after the default expansion of 1.5.
            var boundSize =
                new UnityEngine.Vector2((float)mapCenter.Longitude, (float)mapCenter.Latitude) - topLeftCoordinates;
            boundSize *= _boundsSizeExpansion;
            var builder = new GeoBoundingBoxBuilder();
            // Only latitude is clamped to ±85°. Growing the builder with both corners gives the
            // same box whatever the signs; the example above yields longitude 8.5 to 11.5 and
            // latitude 48.5 to 51.5.
            builder.Grow(new LatLon(
                Math.Clamp(mapCenter.Latitude + boundSize[1], -85d, 85d),
                mapCenter.Longitude + boundSize[0]));
            builder.Grow(new LatLon(
                Math.Clamp(mapCenter.Latitude - boundSize[1], -85d, 85d), mapCenter.Longitude - boundSize[0]));
            return builder.ToGeoBoundingBox();
        }
    }
}
