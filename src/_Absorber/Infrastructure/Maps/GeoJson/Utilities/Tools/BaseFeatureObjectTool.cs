/*
 * Holds the property values and default names shared by the feature tools, and turns them into a
 * complete DynamicFeatureProperties, with defaults filled in, whenever an edit or a new feature
 * needs one.
 */
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Network.FeatureCollections;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    public abstract class BaseFeatureObjectTool
    {
        /// <summary>
        /// The edit tool picks one of these names by geometry type.
        /// </summary>
        public const string DefaultPointFeatureName = "Point";
        public const string DefaultLineFeatureName = "Line";
        public const string DefaultPolygonFeatureName = "Polygon";
        protected const float DefaultSurfaceOffset = 0.0f;

        /// <summary>
        /// The collection the tool's features belong to; subclasses report their changes to it.
        /// </summary>
        protected NetworkFeatureCollection CollectionOwner { get; }

        /// <summary>
        /// Each property is nullable, and null means GetFeatureProperties supplies a default.
        /// </summary>
        [OdinSerialize] public DynamicFeatureNameProperty? NameProperty { get; set; }
        [OdinSerialize] public DynamicFeatureColorProperty? ColorProperty { get; set; }
        [OdinSerialize] public DynamicFeatureStrokeProperty? StrokeProperty { get; set; }
        [OdinSerialize] public DynamicFeatureDescriptionProperty? DescriptionProperty { get; set; }
        [OdinSerialize] public DynamicFeatureAssetReference? AssetReferenceProperty { get; set; }

        protected BaseFeatureObjectTool(NetworkFeatureCollection collectionOwner)
        {
            CollectionOwner = collectionOwner;
        }

        /// <summary>
        /// A null or whitespace-only name is replaced by defaultName, keeping the existing scale,
        /// or 1.0 if there was none: a blank name with scale 2 becomes defaultName at scale 2.
        /// Without an argument, defaultName is "Unnamed Feature".
        /// </summary>
        protected DynamicFeatureProperties GetFeatureProperties(string defaultName = "Unnamed Feature")
        {
            var syncedNameProperty = NameProperty is null
                                     || string.IsNullOrWhiteSpace(NameProperty.Value.Name.ToString())
                ? new DynamicFeatureNameProperty(defaultName, NameProperty is null ? 1.0f : NameProperty.Value.Scale)
                : NameProperty.Value;

            // An unset colour becomes a two-entry array, blue then red.
            var syncedColorProperty = ColorProperty ??
                                      new DynamicFeatureColorProperty(
                                          new Color[]
                                          {
                                              Color.blue, Color.red
                                          });

            var syncedStrokeProperty = StrokeProperty ?? new DynamicFeatureStrokeProperty();
            // Asset and description fall back to their types' default values.
            var syncedAssetReferenceProperty = AssetReferenceProperty ?? default;
            var syncedDescriptionProperty = DescriptionProperty ?? default;

            return new DynamicFeatureProperties
            {
                NameProperty = syncedNameProperty, ColorProperty = syncedColorProperty,
                StrokeProperty = syncedStrokeProperty, DescriptionProperty = syncedDescriptionProperty,
                AssetProperty = syncedAssetReferenceProperty
            };
        }
    }
}
