/*
 * Holds the vertex, triangle and normal arrays read from a Mesh and can write them back onto any
 * Mesh.
 */
using UnityEngine;


namespace UtilityBox
{
    public class MeshData
    {
        public Vector3[] MeshVertices;

        public int[] MeshTriangles;

        public Vector3[] MeshNormals;

        public MeshData(Mesh mesh)
        {
            MeshVertices = mesh.vertices;
            MeshTriangles = mesh.triangles;
            MeshNormals = mesh.normals;

        }

        public Mesh SetMeshProperty(Mesh mesh)
        {
            // Vertices are assigned first so that the triangle indices assigned next refer to the
            // new vertex array.
            mesh.vertices = MeshVertices;
            mesh.triangles = MeshTriangles;
            mesh.normals = MeshNormals;

            return mesh;
        }
    }
}
