/*
 * Attaches a field-of-view visual to a map locatable's render container, raised by a configurable
 * height.
 */
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "FieldOfViewComponent", menuName =  "ScriptableObjects/Factory/Components/FieldOfViewComponent", order = 10)]
    public class FieldOfViewComponent : MapLocatableComponent
    {
        [SerializeField] private GameObject FoVPrefab;
        [SerializeField] private float yOffset = 1;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Nothing is created at the lowest quality level, without a prefab, or when running
            // headless.
            if (QualitySettings.GetQualityLevel() == 0 || FoVPrefab == null)
                return;

            if (PlatformUtils.IsRunningHeadless)
                return;

            GameObject renderContainer = mapLocatable.RenderContainer;

            var Fov = Object.Instantiate(FoVPrefab, renderContainer.transform);
            // The offset adds to the prefab's own local position: a prefab at local y 0.2 with
            // yOffset 1 ends at y 1.2.
            Fov.transform.localPosition += Vector3.up * yOffset;
        }
    }
}
