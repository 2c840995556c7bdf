// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MeshSmoother: requests smoothed normals for a mesh (kept as a flag).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MeshSmoother : MonoBehaviour
    {
        [SerializeField]
        private bool smoothNormalsOnAwake = false;

        public bool SmoothNormalsRequested { get; private set; }

        protected virtual void Awake()
        {
            if (smoothNormalsOnAwake)
            {
                SmoothNormals();
            }
        }

        public void SmoothNormals()
        {
            SmoothNormalsRequested = true;
        }
    }
}
