/*
 * Exposes a prefab's UI, model-render and event-handler children. MarkerManager instantiates
 * marker models under RenderContainer and sets location authority on that transform. The accessors
 * are virtual, so a subclass may return other objects.
 */
using _Absorber.Core.Events.Absorber;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Marker
{
    public class MarkerSkeletonContainer : MonoBehaviour
    {
        [SerializeField] private GameObject uiContainer;
        [SerializeField] private GameObject modelRendererContainer;
        [SerializeField] private AbsorberEventHandler eventHandler;

        public virtual GameObject UIContainer => uiContainer;
        public virtual GameObject RenderContainer => modelRendererContainer;
        public virtual AbsorberEventHandler EventHandler => eventHandler;
    }
}
