// Stand-in for Unity's UnityEngine.GeometryUtility (core module): frustum planes and bounds tests with real math.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);
            return planes;
        }

        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }

        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);

        public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
        {
            // There is no length check: a longer array gets only its first six entries filled and
            // a shorter one throws IndexOutOfRangeException, whereas Unity rejects any length but
            // six.
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            planes[0] = Make(r3 + r0); // left
            planes[1] = Make(r3 - r0); // right
            planes[2] = Make(r3 + r1); // bottom
            planes[3] = Make(r3 - r1); // top
            planes[4] = Make(r3 + r2); // near
            planes[5] = Make(r3 - r2); // far
        }

        static Plane Make(Vector4 v)
        {
            var n = new Vector3(v.x, v.y, v.z);
            float len = n.magnitude;
            if (len < 1e-12f) return new Plane(Vector3.up, 0);
            return new Plane(n / len, v.w / len);
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 n = p.normal;
                Vector3 positive = new Vector3(n.x >= 0 ? bounds.max.x : bounds.min.x, n.y >= 0 ? bounds.max.y : bounds.min.y, n.z >= 0 ? bounds.max.z : bounds.min.z);
                if (p.GetDistanceToPoint(positive) < 0) return false;
            }
            return true;
        }

        public static Bounds CalculateBounds(Vector3[] positions, Matrix4x4 transform)
        {
            if (positions == null || positions.Length == 0) throw new System.ArgumentException("Zero-sized array is not allowed.");
            var b = new Bounds(transform.MultiplyPoint3x4(positions[0]), Vector3.zero);
            foreach (var p in positions) b.Encapsulate(transform.MultiplyPoint3x4(p));
            return b;
        }

        public static bool TryCreatePlaneFromPolygon(Vector3[] vertices, out Plane plane)
        {
            plane = default;
            if (vertices == null || vertices.Length < 3) return false;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 a = vertices[i], b = vertices[(i + 1) % vertices.Length];
                normal += new Vector3((a.y - b.y) * (a.z + b.z), (a.z - b.z) * (a.x + b.x), (a.x - b.x) * (a.y + b.y));
            }
            if (normal.sqrMagnitude < 1e-12f) return false;
            plane = new Plane(normal.normalized, vertices[0]);
            return true;
        }
    }
}
