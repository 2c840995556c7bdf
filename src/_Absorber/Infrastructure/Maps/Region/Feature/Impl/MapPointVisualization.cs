/*
 * Shows a point feature only as a label: Init records the feature and its owning locatable, then
 * builds the visualization at once.
 */
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    public class MapPointVisualization : MapFeatureVisualization
    {
        public override void Init(MapFeature ownerFeature, UniversalMapLocatable ownerLocatable)
        {
            feature = ownerFeature;
            owner = ownerLocatable;
                   
            BuildVisualization();
        }

        public override void BuildVisualization()
        {
            // Without a label prefab, nothing is built for the point.
            if (labelPrefab != null)
            {
                BuildLabel();
            }
        }
    }
}
