// Stand-in for Unity's UnityEngine.XR.MeshGenerationResult: the result of a mesh generation request.
namespace UnityEngine.XR
{
    public struct MeshGenerationResult
    {
        public MeshGenerationResult(MeshId meshId, Mesh mesh, MeshCollider meshCollider, MeshGenerationStatus status, MeshVertexAttributes attributes)
        {
            MeshId = meshId;
            Mesh = mesh;
            MeshCollider = meshCollider;
            Status = status;
            Attributes = attributes;
        }

        public MeshId MeshId { get; }

        public Mesh Mesh { get; }

        public MeshCollider MeshCollider { get; }

        public MeshGenerationStatus Status { get; }

        public MeshVertexAttributes Attributes { get; }
    }
}
