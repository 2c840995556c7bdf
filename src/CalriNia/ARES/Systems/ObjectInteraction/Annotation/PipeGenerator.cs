using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    /// <summary>
    /// Builds a tube mesh along a list of points: one ring of vertices around each point,
    /// oriented along the path, joined to the next ring by quads. GeneratePipeData computes the
    /// vertices and triangles; ModifyMesh writes them to the mesh of this object's MeshFilter.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class PipeGenerator : MonoBehaviour
    {
        public List<Vector3> points = new List<Vector3>();
        public float pipeRadius = 0.01f;
        public int pipeSegments = 8;
        public Material pipeMaterial;

        private readonly List<Vector3> _vertices = new List<Vector3>();
        private readonly List<Vector3> _normals = new List<Vector3>();
        private readonly List<int> _triangles = new List<int>();
        private Mesh _mesh;

        public IReadOnlyList<Vector3> Vertices => _vertices;
        public IReadOnlyList<int> Triangles => _triangles;

        /// <summary>
        /// Recomputes rings and triangles from the points. Repeated points are skipped; fewer
        /// than two distinct points give no geometry.
        /// </summary>
        public void GeneratePipeData()
        {
            _vertices.Clear();
            _normals.Clear();
            _triangles.Clear();

            var path = new List<Vector3>();
            foreach (Vector3 point in points)
            {
                if (path.Count == 0 || (path[path.Count - 1] - point).sqrMagnitude > 1e-12f)
                {
                    path.Add(point);
                }
            }

            if (path.Count < 2)
            {
                return;
            }

            int segments = Mathf.Max(3, pipeSegments);
            Vector3 previousSide = Vector3.zero;
            for (int i = 0; i < path.Count; i++)
            {
                Vector3 direction = i == 0 ? path[1] - path[0]
                    : i == path.Count - 1 ? path[i] - path[i - 1]
                    : (path[i + 1] - path[i]).normalized + (path[i] - path[i - 1]).normalized;
                if (direction.sqrMagnitude < 1e-12f)
                {
                    direction = path[i] - path[i - 1];
                }
                direction.Normalize();

                // The side vector is carried from ring to ring so the tube does not twist.
                Vector3 side = i == 0 ? Vector3.Cross(direction, Mathf.Abs(direction.y) < 0.99f ? Vector3.up : Vector3.right)
                    : previousSide - Vector3.Dot(previousSide, direction) * direction;
                if (side.sqrMagnitude < 1e-12f)
                {
                    side = Vector3.Cross(direction, Vector3.right);
                }
                side.Normalize();
                previousSide = side;
                Vector3 up = Vector3.Cross(direction, side);

                for (int s = 0; s < segments; s++)
                {
                    float angle = 2f * Mathf.PI * s / segments;
                    Vector3 normal = Mathf.Cos(angle) * side + Mathf.Sin(angle) * up;
                    _vertices.Add(path[i] + normal * pipeRadius);
                    _normals.Add(normal);
                }
            }

            for (int i = 0; i < path.Count - 1; i++)
            {
                int ring = i * segments;
                int next = ring + segments;
                for (int s = 0; s < segments; s++)
                {
                    int s1 = (s + 1) % segments;
                    _triangles.Add(ring + s);
                    _triangles.Add(next + s);
                    _triangles.Add(ring + s1);
                    _triangles.Add(ring + s1);
                    _triangles.Add(next + s);
                    _triangles.Add(next + s1);
                }
            }
        }

        /// <summary>
        /// Writes the last generated data to the mesh and assigns the pipe material.
        /// </summary>
        public void ModifyMesh()
        {
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            if (_mesh == null)
            {
                _mesh = new Mesh { name = "Pipe" };
                meshFilter.sharedMesh = _mesh;
            }

            _mesh.Clear();
            _mesh.vertices = _vertices.ToArray();
            _mesh.normals = _normals.ToArray();
            _mesh.triangles = _triangles.ToArray();

            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer != null && pipeMaterial != null)
            {
                meshRenderer.sharedMaterial = pipeMaterial;
            }
        }
    }
}
