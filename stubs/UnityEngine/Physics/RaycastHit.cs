// Stand-in for Unity's UnityEngine.RaycastHit (physics module): the result of a Physics ray query.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            barycentricCoordinate = Vector3.zero;
            triangleIndex = -1;
        }

        public Collider collider => m_Collider;
        public int colliderInstanceID => m_Collider != null ? m_Collider.GetInstanceID() : 0;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        /// <summary>
        /// Texture and lightmap coordinates are always zero here, where Unity reads them from the
        /// hit triangle of a MeshCollider, and articulationBody is always null.
        /// </summary>
        public ArticulationBody articulationBody => null;
        public Vector2 textureCoord => Vector2.zero;
        public Vector2 textureCoord2 => Vector2.zero;
        public Vector2 lightmapCoord => Vector2.zero;
    }
}
