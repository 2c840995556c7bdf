using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events.Absorber;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Render
{
    /// <summary>
    /// Swaps child renderers to a copy of the pip material when tracking is lost, and back to
    /// their own materials when it is regained.
    /// </summary>
    public class RendererController : MonoBehaviour
    {
        private List<Renderer> _renderers = new();
        private readonly Dictionary<Renderer, Material[]> _originalMaterials = new();

        [SerializeField] private Material _pipMaterialBase;
        private Material _pipMat;
        private AbsorberEventHandler _eventHandler;

        void Awake()
        {
            // A copy, so changes to it do not touch the shared base material asset.
            _pipMat = new Material(_pipMaterialBase);
            _eventHandler = this.GetComponentInParent<AbsorberEventHandler>();
            _eventHandler.SubscribeToEvent(EventType.TrackedObjectLost, OnPipEnabled);
            _eventHandler.SubscribeToEvent(EventType.TrackedObjectGain, OnPipDisabled);
        }

        private void OnDestroy()
        {
            // Uses the handler subscribed to in Awake, even if this object is inactive or was
            // reparented since.
            _eventHandler?.UnsubscribeToEvent(EventType.TrackedObjectLost, OnPipEnabled);
            _eventHandler?.UnsubscribeToEvent(EventType.TrackedObjectGain, OnPipDisabled);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Only renderers under this object at Start are collected; children added later are
            // not affected.
            _renderers = GetComponentsInChildren<Renderer>().ToList();
        }

        void OnPipEnabled(AbsorberEventData e)
        {
            foreach (Renderer renderer in _renderers)
            {
                Material[] materials = renderer.materials;
                // The first swap keeps the renderer's own materials so tracking gain can put them back.
                _originalMaterials.TryAdd(renderer, (Material[])materials.Clone());
                for (int index = 0; index < materials.Length; index++)
                {
                    materials[index] = _pipMat;
                }
                renderer.materials = materials;
            }
        }

        void OnPipDisabled(AbsorberEventData e)
        {
            foreach (Renderer renderer in _renderers)
            {
                if (_originalMaterials.Remove(renderer, out Material[] materials))
                    renderer.materials = materials;
            }
        }
    }
}
