// Stand-in for Unity's UnityEngine.MeshRenderer (core module): draws nothing; its bounds come from the MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
        public Mesh enlightenVertexStream { get; set; }
        /// <summary>
        /// Always 0 in this stub; in Unity it is the first submesh that static batching assigns to
        /// this renderer, which is 0 only when the renderer is not batched.
        /// </summary>
        public int subMeshStartIndex => 0;
        public float scaleInLightmap { get; set; } = 1f;
        public ReceiveGI receiveGI { get; set; }
        public bool stitchLightmapSeams { get; set; }

        internal override Bounds LocalDrawBounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public enum ReceiveGI
    {
        Lightmaps = 1,
        LightProbes = 2
    }
}
