/*
 * When the component is reset in the editor, rewrites the attached mesh so that no vertex is
 * shared between triangles. It then colors the three corners of each triangle red, green and blue.
 * The split must come first, because the coloring assumes that every consecutive group of three
 * vertices is one triangle.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MeshDataBuilder : MonoBehaviour
{
    void Reset()
    {
        GenerateMeshData();
    }

    private void GenerateMeshData()
    {
        // sharedMesh is edited in place, so every object that uses this mesh asset sees the
        // change.
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        SplitMesh(mesh);
        SetVertexColors(mesh);
    }

    private void SplitMesh(Mesh mesh)
    {
        int[] indices = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uvs = mesh.uv;
        Vector3[] splittedVertices;
        Vector3[] splittedNormals;
        Vector2[] splittedUvs;

        int indicesCount = indices.Length;

        splittedVertices = new Vector3[indicesCount];
        splittedNormals = new Vector3[indicesCount];
        splittedUvs = new Vector2[indicesCount];

        // Each index slot becomes its own vertex, and the index is rewritten to point at it. A
        // cube with 24 vertices and 36 indices ends with 36 vertices and indices 0 to 35, and
        // without UVs the new UV array stays zero-filled.
        for (int index = 0; index < indicesCount; index++)
        {
            splittedVertices[index] = vertices[indices[index]];
            splittedNormals[index] = normals[indices[index]];
            if (uvs.Length != 0)
            {
                splittedUvs[index] = uvs[indices[index]];
            }
            indices[index] = index;
        }

        mesh.vertices = splittedVertices;
        mesh.normals = splittedNormals;
        mesh.uv = splittedUvs;
        mesh.triangles = indices;
    }

    private void SetVertexColors(Mesh mesh)
    {
        var colors = new[]
        {
            new Color(1, 0, 0),
            new Color(0, 1, 0),
            new Color(0, 0, 1)
        };

        var colors32 = new Color32[mesh.vertices.Length];

        for (int i = 0; i < colors32.Length; i += 3)
        {
            colors32[i] = colors[0];
            colors32[i + 1] = colors[1];
            colors32[i + 2] = colors[2];
        }

        mesh.colors32 = colors32;
    }
}
