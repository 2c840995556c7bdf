// Stand-in for Unity's UnityEngine.BoxCollider (physics module): box shape for Physics queries.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3? m_Center, m_Size;

        // Unity fits a box collider added beside a mesh to that mesh's bounds.
        public Vector3 center { get => m_Center ?? MeshBounds.center; set => m_Center = value; }
        public Vector3 size { get => m_Size ?? MeshBounds.size; set => m_Size = value; }

        Bounds MeshBounds => GetComponent<MeshFilter>()?.sharedMesh is Mesh mesh ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);

        internal override Bounds LocalBounds => new Bounds(center, size);
    }
}
