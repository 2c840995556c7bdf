// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.BaseSpatialAwarenessObject: an observed object's id and scene objects.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public abstract class BaseSpatialAwarenessObject
    {
        public int Id { get; set; }

        public GameObject GameObject { get; set; }

        public MeshRenderer Renderer { get; set; }

        public MeshFilter Filter { get; set; }
    }
}
