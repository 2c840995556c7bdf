/*
 * Snapshot of transform states and renderer material arrays, built once in the constructor and
 * exposed through read-only dictionaries.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SceneManagement
{
    public class SourceImportStates
    {
        public readonly ReadOnlyDictionary<Transform, TransformInfo> TransformStates;
        public readonly ReadOnlyDictionary<Renderer, Material[]> OriginalMaterials;
        public SourceImportStates(IEnumerable<Transform> transforms, IEnumerable<Renderer> renderers)
        {
            Dictionary<Transform, TransformInfo> transformStates = new Dictionary<Transform, TransformInfo>();
            foreach(Transform t in transforms)
            {
                // Assigned through the indexer, so a transform listed twice overwrites its entry
                // instead of throwing.
                transformStates[t] = new TransformInfo(t);
            }
            // The wrapped dictionaries are local to the constructor, so nothing outside can change
            // the entries.
            TransformStates = new ReadOnlyDictionary<Transform, TransformInfo>(transformStates);
            Dictionary<Renderer, Material[]> originalMaterials = new Dictionary<Renderer, Material[]>();
            foreach(Renderer r in renderers)
            {
                originalMaterials[r] = r.sharedMaterials;
            }
            OriginalMaterials = new ReadOnlyDictionary<Renderer, Material[]>(originalMaterials);
        }
    }
}
