// Stand-in for Unity's UnityEngine.XR.MeshGenerationStatus: the outcome of a mesh generation request.
namespace UnityEngine.XR
{
    public enum MeshGenerationStatus
    {
        Success,
        InvalidMeshId,
        GenerationAlreadyInProgress,
        Canceled,
        UnknownError,
    }
}
