/*
 * Adds a region visualization to a map locatable by instantiating a configured prefab under the
 * locatable's render container.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    [CreateAssetMenu(
        fileName = "Map Region Visualization", 
        menuName = "ScriptableObjects/Factory/Components/Map/MapRegionVisualizationComponent",
        order = 0)]
    public class MapRegionVisualizationComponent : MapLocatableComponent
    {
        [SerializeField] private GameObject  mapRegionVisualizationPrefab;
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // With worldPositionStays set to false, the prefab keeps its local transform relative
            // to the container; the blueprint is not read.
            Instantiate(mapRegionVisualizationPrefab, mapLocatable.RenderContainer.transform, false);
        }
    }
}
