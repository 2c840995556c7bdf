/*
 * Adds a line visual under the locatable's UI container. The grounded prefab is used when the
 * blueprint's default location authority is Ground, and the altitude prefab otherwise.
 */
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.Render;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "AltitudeLine", menuName = "ScriptableObjects/Factory/Components/AltitudeLine", order = 1)]
    public class AltitudeLineComponent : MapLocatableComponent
    {
        public GameObject AltitudeLinePrefab;
        public GameObject GroundedLinePrefab;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            var pickedPrefab = blueprint.defaultLocationAuthority == LocationAuthority.Ground
                ? GroundedLinePrefab
                : AltitudeLinePrefab;
            var component = Instantiate(pickedPrefab, mapLocatable.UIContainer.transform);
            component.SetActive(true);

            var renderScale = mapLocatable.UIContainer.transform.localScale;
            // The container scale is inverted so the line keeps its prefab size. For example, a
            // container scale of (2, 2, 0.5) gives the line a local scale of (0.5, 2 becomes 0.5,
            // 2), that is (0.5, 0.5, 2).
            component.transform.localScale = new Vector3(1f/renderScale.x, 1f/renderScale.y, 1f/renderScale.z);
            
            // MatchPosition pins the line exactly onto the chaser container with zero offset.
            var matchPosition = component.AddComponent<MatchPosition>();
            matchPosition.SetTarget(mapLocatable.ChaserContainer.transform, Vector3.zero);
            matchPosition.MatchType = MatchLogic.Exact;

            // The render layer element is optional and is only linked to the primary element when
            // the prefab has one.
            var detailsRenderLayerElement = component.GetComponent<RenderLayerElement>();
            if (detailsRenderLayerElement != null)
            {
                detailsRenderLayerElement.SetElementParent(mapLocatable.PrimaryRenderLayerElement);
            }
        }
    }
}
