// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARPlaneMeshGenerators: builds a plane's mesh (a triangle fan) from its boundary.
using System.Collections.Generic;
using Unity.Collections;

namespace UnityEngine.XR.ARFoundation
{
    public static class ARPlaneMeshGenerators
    {
        /// <summary>Fills the mesh with the boundary polygon in plane space; false (mesh left alone) when the polygon is degenerate.</summary>
        public static bool GenerateMesh(Mesh mesh, Pose pose, NativeArray<Vector2> convexPolygon, float areaTolerance = 1e-6f)
        {
            if (mesh == null || !convexPolygon.IsCreated || convexPolygon.Length < 3)
            {
                return false;
            }

            float area = 0f;
            for (int i = 0; i < convexPolygon.Length; i++)
            {
                Vector2 a = convexPolygon[i];
                Vector2 b = convexPolygon[(i + 1) % convexPolygon.Length];
                area += a.x * b.y - b.x * a.y;
            }

            if (Mathf.Abs(area * 0.5f) < areaTolerance)
            {
                return false;
            }

            var vertices = new List<Vector3>(convexPolygon.Length + 1);
            var normals = new List<Vector3>(convexPolygon.Length + 1);
            Vector2 center = Vector2.zero;
            foreach (Vector2 point in convexPolygon)
            {
                center += point;
            }

            center /= convexPolygon.Length;
            vertices.Add(new Vector3(center.x, 0f, center.y));
            foreach (Vector2 point in convexPolygon)
            {
                vertices.Add(new Vector3(point.x, 0f, point.y));
            }

            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector3.up);
            }

            var indices = new List<int>(convexPolygon.Length * 3);
            for (int i = 1; i <= convexPolygon.Length; i++)
            {
                indices.Add(0);
                indices.Add(i);
                indices.Add(i == convexPolygon.Length ? 1 : i + 1);
            }

            mesh.Clear();
            // Only vertices, normals and triangles are set here, while the AR Foundation generator
            // also fills texture coordinates.
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetTriangles(indices, 0);
            mesh.RecalculateBounds();
            return true;
        }
    }
}
