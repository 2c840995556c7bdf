/*
 * Adds a HideAtZoomBehavior to a map locatable's render container and passes it the locatable, a
 * zoom cutoff and a reversed flag taken from the asset.
 */
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.App.Components.Absorber.Model.Components.Support;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "HideAtZoomLevelComponent", menuName =  "ScriptableObjects/Factory/Components/HideAtZoomLevel", order = 4)]
    public class HideAtZoomLevelComponent : MapLocatableComponent
    {
        [SerializeField] private float zoomCutoff = 12.001f;
        [SerializeField] private bool reversed = false;
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Headless runs return before the behavior is added, so nothing there reacts to zoom.
            if (PlatformUtils.IsRunningHeadless)
                return;

            HideAtZoomBehavior hideBehavior = mapLocatable.RenderContainer.AddComponent<HideAtZoomBehavior>();
            hideBehavior.Init(mapLocatable, zoomCutoff, reversed);
        }
    }
}
