/*
 * Builds new features and adds them to the owning collection, handing back only their ids. A point
 * feature is built from one location; a feature from an existing geometry is first checked against
 * a minimum position count for its type. Both paths take their properties from
 * GetFeatureProperties on the base tool, given a default name.
 */
using System;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Network.FeatureCollections;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    [AbsLog("")]
    public class FeatureObjectCreationTool : BaseFeatureObjectTool
    {
        public FeatureObjectCreationTool(NetworkFeatureCollection collectionOwner) : base(collectionOwner)
        {
        }

        public DynamicFeatureId CreatePointFeature(NetworkLocation pointLocation)
        {
            var properties = GetFeatureProperties(DefaultPointFeatureName);
            var geometry = new DynamicFeatureGeometry(pointLocation);

            var feature = new DynamicFeature(new NativeFeature(properties, geometry));
            // The feature enters the collection before its id is returned, so the caller holds
            // only the id.
            CollectionOwner.AddFeatureEntry(feature);
            return feature.Id;
        }

        public DynamicFeatureId CreateFeatureFromGeometry(DynamicFeatureGeometry geometry)
        {
            if (!ValidateGeometry(geometry))
            {
                // Failure returns this id instead of throwing. For example, a line with one
                // position fails its length test, and nothing is added.
                return DynamicFeatureId.InvalidId;
            }

            // Every geometry type is named with the point default here, whatever its actual type.
            var properties = GetFeatureProperties(DefaultPointFeatureName);
            var feature = new DynamicFeature(new NativeFeature(properties, geometry));
            CollectionOwner.AddFeatureEntry(feature);
            return feature.Id;
        }

        /// <summary>
        /// Minimum counts are 1 for a point (exactly), 2 for a line and 3 for a ring. An unknown
        /// type throws instead of returning false.
        /// </summary>
        private static bool ValidateGeometry(DynamicFeatureGeometry geometry)
        {
            // Points need exactly one position, so a two-position point is rejected.
            return geometry.GeometryType switch
            {
                DynamicFeatureGeometryType.Point => geometry.Positions.Length == 1,
                DynamicFeatureGeometryType.Line => geometry.Positions.Length >= 2,
                DynamicFeatureGeometryType.Polygon => geometry.Positions.Length >= 3,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
