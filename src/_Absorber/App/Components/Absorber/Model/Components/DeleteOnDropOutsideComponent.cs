/*
 * Makes a map locatable delete itself when the user drops it outside the active map. It hooks into
 * the locatable's grab-to-move behavior, creating and registering one if none is attached, and on
 * each drop checks the render container's position against the map bounds.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Core.Singleton;
using UnityEngine;
using MapLocatableManager = _Absorber.Infrastructure.Managers.MapLocatables.MapLocatableManager;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "DeleteOnDropOutsideComponent", menuName = "ScriptableObjects/Factory/Components/Subcomponents/DeleteOnDropOutsideComponent", order = 3)]
    public class DeleteOnDropOutsideComponent : MapLocatableComponent
    {
        [SerializeField] private AudioClip dropClip;
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // An existing behavior is reused so the locatable keeps a single set of grab
            // subscriptions; a new one takes the blueprint's default location authority.
            if (!mapLocatable.TryGetMapLocatableComponent(out GrabToMoveComponent.GrabToMoveBehavior grabOnDrop))
            {
                grabOnDrop = new GrabToMoveComponent.GrabToMoveBehavior(mapLocatable, blueprint.defaultLocationAuthority);
                mapLocatable.RegisterMapLocatableComponent(grabOnDrop, false);
            }
            // Both outcomes are routed here, so the bounds check alone decides deletion, whether
            // or not the grab-end checks passed.
            grabOnDrop.OnFailedMove += ()=> OnDropOutside(mapLocatable);
            grabOnDrop.OnSuccessfulMove += () => OnDropOutside(mapLocatable);
        }

        private void OnDropOutside(UniversalMapLocatable owner)
        {
            if (ActiveMap.Current.IsInBounds(owner.RenderContainer.transform.position))
            {
                return;
            }

            // The clip is optional and plays at the world origin just before the locatable is
            // destroyed.
            if (dropClip != null)
            {
                StaticAudioPlayer.PlaySound(dropClip, Vector3.zero);
            }
            
            MapLocatableManager.Instance.DestroyMapLocatable(owner);
        }
    }
}
