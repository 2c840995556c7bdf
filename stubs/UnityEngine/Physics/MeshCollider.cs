// Stand-in for Unity's UnityEngine.MeshCollider (physics module): mesh shape; rays are tested against its triangles.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        Mesh _sharedMesh;
        bool _sharedMeshSet;
        // Unity gives a mesh collider added beside a MeshFilter that filter's mesh.
        public Mesh sharedMesh
        {
            get => _sharedMeshSet ? _sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
            set { _sharedMesh = value; _sharedMeshSet = true; }
        }
        /// <summary>
        /// Stored only: rays are tested against the triangles whether or not convex is set, while
        /// Unity tests a convex hull for a convex collider.
        /// </summary>
        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices | MeshColliderCookingOptions.UseFastMidphase;

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);

        internal override bool IntersectRay(Ray worldRay, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var mesh = sharedMesh;
            if (mesh == null) return false;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Vector3 lo = toLocal.MultiplyPoint3x4(worldRay.origin);
            Vector3 ld = toLocal.MultiplyVector(worldRay.direction);
            if (!LocalBounds.IntersectRay(new Ray(lo, ld))) return false;
            var verts = mesh.vertices;
            bool found = false;
            float best = float.MaxValue;
            for (int sub = 0; sub < mesh.subMeshCount; sub++)
            {
                if (mesh.GetTopology(sub) != MeshTopology.Triangles) continue;
                var tris = mesh.GetTriangles(sub);
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = toWorld.MultiplyPoint3x4(verts[tris[i]]);
                    Vector3 b = toWorld.MultiplyPoint3x4(verts[tris[i + 1]]);
                    Vector3 c = toWorld.MultiplyPoint3x4(verts[tris[i + 2]]);
                    if (RayTriangle(worldRay, a, b, c, out float t, out float u, out float v) && t <= maxDistance && t < best)
                    {
                        best = t;
                        found = true;
                        Vector3 n = Vector3.Cross(b - a, c - a).normalized;
                        hit = new RaycastHit(this, worldRay.GetPoint(t), n, t) { triangleIndex = i / 3, barycentricCoordinate = new Vector3(1 - u - v, u, v) };
                    }
                }
            }
            return found;
        }

        internal static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t, out float u, out float v)
        {
            t = u = v = 0;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            // Both windings pass this test, so back faces are hit whatever
            // Physics.queriesHitBackfaces says; in Unity that defaults to false, and back faces
            // are then skipped.
            if (System.Math.Abs(det) < 1e-9f) return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            u = Vector3.Dot(s, p) * inv;
            if (u < 0 || u > 1) return false;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(ray.direction, q) * inv;
            if (v < 0 || u + v > 1) return false;
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0;
        }
    }
}
