// Stand-in for Unity's UnityEngine.XR.MeshInfo: a mesh chunk and its change state.
namespace UnityEngine.XR
{
    public struct MeshInfo
    {
        public MeshId MeshId { get; set; }

        public MeshChangeState ChangeState { get; set; }

        public int PriorityHint { get; set; }
    }
}
