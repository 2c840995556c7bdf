// Stand-in for Amplify Impostors' AmplifyImpostors.Triangulator (impostor-baking plug-in): triangulates a simple polygon by ear clipping.
using System.Collections.Generic;
using UnityEngine;

namespace AmplifyImpostors
{
    /// <summary>
    /// Triangulates a simple (non-self-intersecting) polygon given as its outline points in order,
    /// either winding. Triangulate returns index triples into the given points, each triangle wound
    /// clockwise in the plane of the points (x right, y up), so a mesh built on the XZ plane faces up.
    /// Fewer than three points give no triangles.
    /// </summary>
    public class Triangulator
    {
        private readonly Vector2[] _points;

        public Triangulator(Vector2[] points)
        {
            _points = points ?? new Vector2[0];
        }

        public int[] Triangulate()
        {
            int n = _points.Length;
            var indices = new List<int>();
            if (n < 3)
                return indices.ToArray();

            // Work on a counter-clockwise ring of point indices.
            var ring = new List<int>(n);
            if (SignedArea() > 0f)
                for (int i = 0; i < n; i++) ring.Add(i);
            else
                for (int i = n - 1; i >= 0; i--) ring.Add(i);

            int guard = 2 * n;
            int v = 0;
            while (ring.Count > 2)
            {
                if (guard-- <= 0)
                    break; // degenerate outline: no ear left

                int count = ring.Count;
                int u = (v + count - 1) % count;
                int w = (v + 1) % count;
                if (IsEar(ring, u, v, w))
                {
                    // Counter-clockwise (a, b, c) is emitted as clockwise (a, c, b).
                    indices.Add(ring[u]);
                    indices.Add(ring[w]);
                    indices.Add(ring[v]);
                    ring.RemoveAt(v);
                    guard = 2 * ring.Count;
                    if (v >= ring.Count) v = 0;
                }
                else
                {
                    v = (v + 1) % count;
                }
            }

            return indices.ToArray();
        }

        private float SignedArea()
        {
            float area = 0f;
            for (int p = _points.Length - 1, q = 0; q < _points.Length; p = q++)
                area += _points[p].x * _points[q].y - _points[q].x * _points[p].y;
            return area * 0.5f;
        }

        private bool IsEar(List<int> ring, int u, int v, int w)
        {
            Vector2 a = _points[ring[u]], b = _points[ring[v]], c = _points[ring[w]];
            // Convex corner of a counter-clockwise ring.
            if (Cross(a, b, c) <= Mathf.Epsilon)
                return false;
            for (int i = 0; i < ring.Count; i++)
            {
                if (i == u || i == v || i == w)
                    continue;
                Vector2 p = _points[ring[i]];
                // A repeated corner (such as a closing point equal to the first) does not block the ear.
                if (p == a || p == b || p == c)
                    continue;
                if (InsideTriangle(a, b, c, p))
                    return false;
            }
            return true;
        }

        private static float Cross(Vector2 a, Vector2 b, Vector2 c) =>
            (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

        private static bool InsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 p) =>
            Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f;
    }
}
