// Stand-in for Unity's UnityEngine.XR.MeshChangeState: how a mesh chunk changed.
namespace UnityEngine.XR
{
    public enum MeshChangeState
    {
        Added,
        Updated,
        Removed,
        Unchanged,
    }
}
