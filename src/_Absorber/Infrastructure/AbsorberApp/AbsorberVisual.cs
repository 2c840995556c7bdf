/*
 * Marks a model's visual root and caches its renderers and LOD group, so callers can move every
 * rendered object to another layer in one call.
 */
using System;
using System.Collections.Immutable;
using UnityEngine;

namespace _Absorber.Infrastructure.AbsorberApp
{
    [DisallowMultipleComponent]
    public class AbsorberVisual : MonoBehaviour
    {
        /// <summary>
        /// Builds a new immutable copy on each access, or returns null if the array was never
        /// serialized.
        /// </summary>
        public ImmutableArray<Renderer>? Renderers => renderers?.ToImmutableArray();
        [SerializeField] private Renderer[] renderers;
        
        public LODGroup LodGroup => lodGroup;
        [SerializeField] private LODGroup lodGroup;
        
        public void ChangeLayer(int layer)
        {
            if (renderers == null)
                throw new ArgumentNullException(nameof(renderers), $"AbsorberVisual on {gameObject.name} did not have its renderers serialized!");

            foreach (var r in renderers)
                r.gameObject.layer = layer;
        }

        /// <summary>
        /// Runs in the editor when the component changes and refreshes renderers from all children,
        /// inactive ones included. An already assigned LOD group is kept.
        /// </summary>
        public void OnValidate()
        {
            renderers = GetComponentsInChildren<Renderer>(true);
            if (lodGroup == null)
                lodGroup = GetComponentInChildren<LODGroup>(true);
        }
    }
}
