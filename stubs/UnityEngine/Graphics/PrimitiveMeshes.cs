// Stand-in for Unity's built-in primitive meshes (engine internals): cube, quad, plane, UV sphere, cylinder and capsule geometry of Unity's sizes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PrimitiveMeshes
    {
        internal static Mesh Create(PrimitiveType type)
        {
            // No tangents are set on any mesh built here, whereas Unity's built-in primitive
            // meshes come with tangents.
            Mesh m = type switch
            {
                PrimitiveType.Cube => Cube(),
                PrimitiveType.Quad => Grid(1, 1f, false),
                PrimitiveType.Plane => Grid(10, 10f, true),
                PrimitiveType.Sphere => Revolve(0.5f, 0f, 16, 24, true),
                PrimitiveType.Capsule => Revolve(0.5f, 1f, 16, 24, true),
                _ => Revolve(0.5f, 2f, 1, 24, false)
            };
            m.name = type.ToString();
            m.RecalculateBounds();
            return m;
        }

        static Mesh Cube()
        {
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var uv = new List<Vector2>();
            var t = new List<int>();
            Vector3[] normals = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
            foreach (var normal in normals)
            {
                Vector3 up = Math.Abs(normal.y) > 0.5f ? Vector3.forward : Vector3.up;
                Vector3 right = Vector3.Cross(up, normal);
                int start = v.Count;
                Vector3 c = normal * 0.5f;
                v.Add(c - right * 0.5f - up * 0.5f); v.Add(c + right * 0.5f - up * 0.5f); v.Add(c + right * 0.5f + up * 0.5f); v.Add(c - right * 0.5f + up * 0.5f);
                for (int i = 0; i < 4; i++) n.Add(normal);
                uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(1, 1)); uv.Add(new Vector2(0, 1));
                t.Add(start); t.Add(start + 2); t.Add(start + 1); t.Add(start); t.Add(start + 3); t.Add(start + 2);
            }
            var m = new Mesh { vertices = v.ToArray(), normals = n.ToArray(), uv = uv.ToArray() };
            m.triangles = t.ToArray();
            return m;
        }

        /// <summary>A square grid of cells: a quad (1 unit, facing -Z) or a plane (10 units, facing +Y).</summary>
        static Mesh Grid(int cells, float size, bool horizontal)
        {
            var v = new List<Vector3>();
            var uv = new List<Vector2>();
            var t = new List<int>();
            for (int j = 0; j <= cells; j++)
                for (int i = 0; i <= cells; i++)
                {
                    float x = (i / (float)cells - 0.5f) * size, y = (j / (float)cells - 0.5f) * size;
                    v.Add(horizontal ? new Vector3(x, 0, y) : new Vector3(x, y, 0));
                    uv.Add(new Vector2(i / (float)cells, j / (float)cells));
                }
            for (int j = 0; j < cells; j++)
                for (int i = 0; i < cells; i++)
                {
                    int a = j * (cells + 1) + i, b = a + 1, c = a + cells + 1, d = c + 1;
                    if (horizontal) { t.Add(a); t.Add(c); t.Add(d); t.Add(a); t.Add(d); t.Add(b); }
                    else { t.Add(a); t.Add(c); t.Add(d); t.Add(a); t.Add(d); t.Add(b); }
                }
            var normal = horizontal ? Vector3.up : Vector3.back;
            var m = new Mesh { vertices = v.ToArray(), uv = uv.ToArray() };
            m.triangles = t.ToArray();
            var ns = new Vector3[v.Count];
            for (int i = 0; i < ns.Length; i++) ns[i] = normal;
            m.normals = ns;
            return m;
        }

        /// <summary>A surface of revolution around Y: sphere (height 0), capsule (caps + cylinder) or open cylinder with flat caps.</summary>
        static Mesh Revolve(float radius, float cylinderHeight, int rings, int segments, bool roundCaps)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            var profile = new List<Vector2>();
            if (roundCaps)
            {
                for (int r = 0; r <= rings; r++)
                {
                    float a = Mathf.PI * r / rings - Mathf.PI / 2f;
                    float y = Mathf.Sin(a) * radius + (r > rings / 2 ? cylinderHeight / 2f : -cylinderHeight / 2f);
                    profile.Add(new Vector2(Mathf.Cos(a) * radius, y));
                }
            }
            else
            {
                profile.Add(new Vector2(0, -cylinderHeight / 2f));
                profile.Add(new Vector2(radius, -cylinderHeight / 2f));
                profile.Add(new Vector2(radius, cylinderHeight / 2f));
                profile.Add(new Vector2(0, cylinderHeight / 2f));
            }
            for (int p = 0; p < profile.Count; p++)
                for (int s = 0; s <= segments; s++)
                {
                    float a = 2f * Mathf.PI * s / segments;
                    v.Add(new Vector3(Mathf.Cos(a) * profile[p].x, profile[p].y, Mathf.Sin(a) * profile[p].x));
                }
            int row = segments + 1;
            for (int p = 0; p < profile.Count - 1; p++)
                for (int s = 0; s < segments; s++)
                {
                    int a = p * row + s, b = a + 1, c = a + row, d = c + 1;
                    t.Add(a); t.Add(c); t.Add(b); t.Add(b); t.Add(c); t.Add(d);
                }
            // Only positions and triangles are set, so the sphere, capsule and cylinder have no
            // UVs in this stub, whereas Unity's built-in versions of these shapes are UV-mapped.
            var m = new Mesh { vertices = v.ToArray() };
            m.triangles = t.ToArray();
            m.RecalculateNormals();
            return m;
        }
    }
}
