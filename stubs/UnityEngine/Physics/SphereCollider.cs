// Stand-in for Unity's UnityEngine.SphereCollider (physics module): sphere shape for Physics queries.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);

        internal override bool IntersectRay(Ray worldRay, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 oc = worldRay.origin - c;
            float b = Vector3.Dot(oc, worldRay.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (disc < 0) return false;
            float sq = (float)Math.Sqrt(disc);
            float t = -b - sq;
            // A ray that starts inside the sphere hits at distance 0 here, while Unity's raycasts
            // do not report colliders that contain the ray origin.
            if (t < 0) t = cc <= 0 ? 0 : -b + sq;
            if (t < 0 || t > maxDistance) return false;
            Vector3 p = worldRay.GetPoint(t);
            Vector3 n = (p - c).sqrMagnitude > 0 ? (p - c).normalized : -worldRay.direction;
            hit = new RaycastHit(this, p, n, t);
            return true;
        }
    }
}
