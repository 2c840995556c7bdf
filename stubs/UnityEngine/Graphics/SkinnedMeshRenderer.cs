// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer (core module): mesh, bones and blend-shape weights as data; BakeMesh copies the bind-pose mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_BlendWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        public bool forceMatrixRecalculationPerRender { get; set; }

        internal override Bounds LocalDrawBounds => sharedMesh != null ? sharedMesh.bounds : default;

        public float GetBlendShapeWeight(int index) => m_BlendWeights.TryGetValue(index, out var w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => m_BlendWeights[index] = value;

        public void BakeMesh(Mesh mesh) => BakeMesh(mesh, false);

        public void BakeMesh(Mesh mesh, bool useScale)
        {
            // useScale, bones and blend shape weights are all ignored here, while Unity bakes the
            // skinned and blended pose.
            if (mesh == null || sharedMesh == null) return;
            sharedMesh.CopyAssetStateTo(mesh);
        }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }
}
