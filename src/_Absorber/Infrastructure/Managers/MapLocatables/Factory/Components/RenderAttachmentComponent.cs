/*
 * A factory component asset that instantiates the configured prefab as a child of the locatable's
 * render container on init. It keeps no per-locatable state, so one asset can serve many
 * locatables, and each call adds a new instance.
 */
using _Absorber.Core.Events;
using _Absorber.Infrastructure.Extensions.BindableDestroy;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components {
    [CreateAssetMenu(fileName = "RenderAttachment", menuName = "ScriptableObjects/Factory/Components/RenderAttachment", order = 1)]
    public class RenderAttachmentComponent : MapLocatableComponent {
        [Header("Simply Creates and Attached the prefab to the RenderContainer")]
        public GameObject prefabToAttach;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable) {
            Instantiate(prefabToAttach, mapLocatable.RenderContainer.transform);
        }
    }
}
