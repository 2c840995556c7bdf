/*
 * Turns a closed outline into a solid extruded mesh. The outline is put into one winding order,
 * projected onto the XZ plane and triangulated; the triangles become a top cap and a reversed
 * bottom cap, and each edge gets two wall triangles. No vertex is shared, so each corner has its
 * own position, colour and index, and the recalculated normals are per face. Corner colours cycle
 * red, green, blue within each triangle, and alpha is 0 on the bottom cap and 1 elsewhere.
 */
using AmplifyImpostors;
using System;
using System.Linq;
using UnityEngine;
using ZLinq;

namespace _Absorber.Infrastructure.Utility.MeshUtils
{
    public static class MeshGenerationHelper
    {
        /// <summary>
        /// Creates a flat 2D mesh with only 2 edges deep.
        /// </summary>
        /// <param name="polyLine">Verts in unity space</param>
        /// <param name="extrudeDist">The distance to extrude the wall downward</param>
        /// <param name="shouldExtrudeUp">Should extrude both directions</param>
        /// <returns></returns>
        public static Mesh PolyLineToPolyMesh(Vector3[] polyLine, float extrudeDist, bool shouldExtrudeUp = false)
        {
            // Shoelace sum in XZ, which is twice the signed area. For (0,0),(1,0),(0,1) as x,z it
            // gives 0 + 1 + 0 = 1 and the order is kept; the reverse order gives -1 and is
            // flipped, so caps and walls always get the same facing.
            float winding = 0f;
            for (int i = 0; i < polyLine.Length; i++)
            {
                Vector3 curr = polyLine[i];
                Vector3 next = polyLine[(i + 1) % polyLine.Length];
                winding += (curr.x * next.z - next.x * curr.z);
            }

            if (winding < 0f)
            {
                polyLine = polyLine.AsValueEnumerable().Reverse().ToArray();
            }

            // Project 2D
            var verts2D = polyLine.AsValueEnumerable().Select(x => new Vector2(x.x, x.z)).ToArray();

            // Generate indices
            var tris = new Triangulator(verts2D).Triangulate();

            // Allocate data arrays
            var indices  = new int[tris.Length * 2 + verts2D.Length * 6];
            var vertCols = new Color[tris.Length * 2 + verts2D.Length * 6];
            var mesh     = new Mesh();
            // Needs one vertex per triangle corner for each cap plus six per outline edge; a
            // square triangulated into 6 indices needs 6 + 6 + 4 × 6 = 36.
            var vertices = new Vector3[tris.Length * 2 + verts2D.Length * 6];

            // Sets the top height unless extruding up: extrudeDist 5 puts the top at y 0.5 and the
            // bottom at y -5. With shouldExtrudeUp the top keeps the outline's own y.
            var polyWidth = extrudeDist / 10f;
            
            // Generate top and bottom
            var index = 0;
            // i steps by 3 from 0, so GetColor gives each triangle's three corners red, green and
            // blue.
            for (var i = 0; i < tris.Length; i += 3)
            {
                // Top
                int vertIndex = tris[i];
                Vector3 vert = polyLine[vertIndex];
                if (!shouldExtrudeUp)
                    vert.y = polyWidth;
                vertices[index] = vert;
                indices[index] = index;
                var color = GetColor(i);
                color.a = 1f;
                vertCols[index] =
                    color;
                ++index;

                vertIndex = tris[i + 1];
                vert = polyLine[vertIndex];
                if (!shouldExtrudeUp)
                    vert.y = polyWidth;
                vertices[index] = vert;
                indices[index] = index;
                color = GetColor(i + 1);
                color.a = 1f;
                vertCols[index] =
                    color;
                ++index;

                vertIndex = tris[i + 2];
                vert = polyLine[vertIndex];
                if (!shouldExtrudeUp)
                    vert.y = polyWidth;
                vertices[index] = vert;
                indices[index] = index;
                color = GetColor(i + 2);
                color.a = 1f;
                vertCols[index] =
                    color;
                ++index;
            }

            // Walking backwards takes each triangle's corners in reverse, so the bottom faces away
            // from the top. Starting at tris.Length - 1 and stepping by 3 assumes a multiple of 3;
            // for 6 indices it visits i = 5 and then 2, colouring corners blue, green, red.
            for (int i = tris.Length - 1; i >= 0; i -= 3)
            {
                // Bottom
                int vertIndex = tris[i];
                Vector3 vert = polyLine[vertIndex];
                vert.y = -extrudeDist;
                vertices[index] = vert;
                indices[index] = index;
                Color color = GetColor(i);
                color.a = 0f;
                vertCols[index] =
                    color;
                ++index;

                vertIndex = tris[i - 1];
                vert = polyLine[vertIndex];
                vert.y = -extrudeDist;
                vertices[index] = vert;
                indices[index] = index;
                color = GetColor(i - 1);
                color.a = 0f;
                vertCols[index] =
                    color;
                ++index;

                vertIndex = tris[i - 2];
                vert = polyLine[vertIndex];
                vert.y = -extrudeDist;
                vertices[index] = vert;
                indices[index] = index;
                color = GetColor(i - 2);
                color.a = 0f;
                vertCols[index] =
                    color;
                ++index;
            }

            // Generate sides
            {
                // Setup indexing pairs
                var len = polyLine.Length;
                // The modulo adds the closing edge from the last point back to the first. v1 and
                // v2 are the top corners; v3 and v4 are the bottom ones.
                for (int i = 0; i < len; i++)
                {
                    var j = ((i + 1) % len);
                    Vector3 v1 = polyLine[i];
                    if (!shouldExtrudeUp)
                        v1.y = polyWidth;
                    Vector3 v2 = polyLine[j];
                    if (!shouldExtrudeUp)
                        v2.y = polyWidth;
                    Vector3 v3 = polyLine[i];
                    v3.y = -extrudeDist;

                    Vector3 v4 = polyLine[j];
                    v4.y = -extrudeDist;

                    // The quad becomes (v1, v2, v3) and (v2, v4, v3). index is a multiple of 3
                    // here, so the offsets give green, red, blue and then red, green, blue,
                    // keeping three distinct colours per triangle.
                    vertices[index] = v1;
                    indices[index] = index;
                    vertCols[index] = GetColor(index + 1);
                    ++index;
                    vertices[index] = v2;
                    indices[index] = index;
                    vertCols[index] = GetColor(index - 1);
                    ++index;
                    vertices[index] = v3;
                    indices[index] = index;
                    vertCols[index] = GetColor(index);
                    ++index;

                    vertices[index] = v2;
                    indices[index] = index;
                    vertCols[index] = GetColor(index);
                    ++index;
                    vertices[index] = v4;
                    indices[index] = index;
                    vertCols[index] = GetColor(index);
                    ++index;
                    vertices[index] = v3;
                    indices[index] = index;
                    vertCols[index] = GetColor(index);
                    ++index;
                }
            }
            
            mesh.vertices   = vertices;
            mesh.triangles  = indices;
            mesh.colors     = vertCols;
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();

            return mesh;
        }

        /// <summary>
        /// Maps index mod 3 to red, green or blue, so 4 gives green. A negative index leaves a
        /// negative remainder and reaches the throw.
        /// </summary>
        private static Color GetColor(int index)
        {
            switch (index % 3)
            {
                case 0:
                    return Color.red;
                
                case 1:
                    return Color.green;
                
                case 2:
                    return Color.blue;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
