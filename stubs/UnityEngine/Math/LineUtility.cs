// Stand-in for Unity's UnityEngine.LineUtility (core module): line simplification (Ramer-Douglas-Peucker).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class LineUtility
    {
        /// <summary>Keeps the points that lie further than tolerance from the simplified line; the ends always stay.</summary>
        public static void Simplify(List<Vector3> points, float tolerance, List<Vector3> simplifiedPoints)
        {
            simplifiedPoints.Clear();
            // A null points list just leaves simplifiedPoints empty in this stub, unlike Unity,
            // which throws ArgumentNullException for a null points argument.
            if (points == null || points.Count == 0) return;
            if (points.Count < 3)
            {
                simplifiedPoints.AddRange(points);
                return;
            }

            var keep = new bool[points.Count];
            keep[0] = keep[points.Count - 1] = true;
            var stack = new Stack<(int first, int last)>();
            stack.Push((0, points.Count - 1));
            while (stack.Count > 0)
            {
                var (first, last) = stack.Pop();
                float maxDistance = 0f;
                int index = -1;
                for (int i = first + 1; i < last; i++)
                {
                    float d = DistanceToSegment(points[i], points[first], points[last]);
                    if (d > maxDistance)
                    {
                        maxDistance = d;
                        index = i;
                    }
                }

                if (index < 0 || maxDistance <= tolerance) continue;
                keep[index] = true;
                stack.Push((first, index));
                stack.Push((index, last));
            }

            for (int i = 0; i < points.Count; i++)
                if (keep[i]) simplifiedPoints.Add(points[i]);
        }

        static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float lengthSq = ab.sqrMagnitude;
            if (lengthSq <= 0f) return Vector3.Distance(p, a);
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSq);
            return Vector3.Distance(p, a + ab * t);
        }
    }
}
