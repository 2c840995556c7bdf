// Stand-in for Unity's UnityEngine.Physics (physics module): ray, line, sphere and overlap queries against the scene's colliders (box/sphere/mesh shapes, other shapes by bounds); no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSyncTransforms { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static SimulationMode simulationMode { get; set; }
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static float bounceThreshold { get; set; } = 2f;
        public static float sleepThreshold { get; set; } = 0.005f;
        public static int defaultSolverIterations { get; set; } = 6;
        public static int defaultSolverVelocityIterations { get; set; } = 1;
        public static float defaultMaxAngularSpeed { get; set; } = 7f;
        public static bool reuseCollisionCallbacks { get; set; } = true;

        /// <summary>
        /// Both do nothing here, as nothing is simulated; in Unity, Simulate advances the physics
        /// scene by the step and SyncTransforms pushes transform changes to it.
        /// </summary>
        public static void SyncTransforms() { }
        public static void Simulate(float step) { }

        public static void IgnoreCollision(Collider collider1, Collider collider2) => IgnoreCollision(collider1, collider2, true);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            var key = Pair(collider1.GetInstanceID(), collider2.GetInstanceID());
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => s_IgnoredPairs.Contains(Pair(collider1.GetInstanceID(), collider2.GetInstanceID()));

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = Pair(layer1, layer2);
            if (ignore) s_IgnoredLayers.Add(key); else s_IgnoredLayers.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_IgnoredLayers.Contains(Pair(layer1, layer2));

        static (int, int) Pair(int a, int b) => a < b ? (a, b) : (b, a);

        // ---- candidate colliders ----

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction qti) => Candidates(Object.LiveObjects(), layerMask, qti);

        static IEnumerable<Collider> Candidates(IEnumerable<Object> objects, int layerMask, QueryTriggerInteraction qti)
        {
            bool hitTriggers = qti == QueryTriggerInteraction.Collide || (qti == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var o in objects)
            {
                if (!(o is Collider c) || !c.Active) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                yield return c;
            }
        }

        static List<RaycastHit> AllHits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction qti)
            => AllHits(Object.LiveObjects(), ray, maxDistance, layerMask, qti);

        /// <summary>The ray's hits among the given objects' colliders (a batch of queries looks at one snapshot of the scene's).</summary>
        internal static List<RaycastHit> AllHits(IEnumerable<Object> objects, Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 1e-12f) return hits;
            foreach (var c in Candidates(objects, layerMask, qti))
                if (c.IntersectRay(ray, maxDistance, out var h)) hits.Add(h);
            // Hits are sorted nearest first here; Unity leaves the order of RaycastAll and
            // RaycastNonAlloc results undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // ---- Raycast ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = AllHits(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => AllHits(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(AllHits(ray, maxDistance, layerMask, queryTriggerInteraction), results);

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastNonAlloc(new Ray(origin, direction), results, maxDistance, layerMask, queryTriggerInteraction);

        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // ---- Linecast ----

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = end - start;
            return Raycast(start, dir, out hitInfo, dir.magnitude, layerMask, queryTriggerInteraction);
        }

        // ---- SphereCast (bounds inflated by the radius) ----

        static List<RaycastHit> SphereHits(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Candidates(layerMask, qti))
            {
                // Each collider's world bounds, grown by the radius on every side, stand in for a
                // swept sphere, so hits can come earlier than Unity's shape sweep, and the normal
                // is always the reversed ray direction.
                Bounds b = c.bounds;
                b.Expand(radius * 2f);
                if (b.IntersectRay(ray, out float d) && d <= maxDistance)
                {
                    Vector3 p = c.ClosestPointOnBounds(ray.GetPoint(d));
                    hits.Add(new RaycastHit(c, p, -ray.direction, d));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray, radius, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = SphereHits(ray, radius, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereHits(ray, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction);

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(SphereHits(ray, radius, maxDistance, layerMask, queryTriggerInteraction), results);

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastNonAlloc(new Ray(origin, direction), radius, results, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Orientation is ignored and the box becomes a sphere with radius equal to its
        /// half-diagonal, cast through SphereCast; Unity sweeps the oriented box itself.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(new Ray(center, direction), halfExtents.magnitude, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// The capsule becomes a sphere at its midpoint whose radius adds half the segment length,
        /// unlike Unity, which sweeps the capsule shape.
        /// </summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(new Ray((point1 + point2) * 0.5f, direction), radius + (point2 - point1).magnitude * 0.5f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // ---- overlaps ----

        static List<Collider> SphereOverlap(Vector3 position, float radius, int layerMask, QueryTriggerInteraction qti)
            => Candidates(layerMask, qti).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToList();

        /// <summary>
        /// The rotated query box is replaced by its axis-aligned bounds and compared with collider
        /// bounds, so corners outside the real box still count; Unity tests the oriented box
        /// against actual shapes.
        /// </summary>
        static List<Collider> BoxOverlap(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction qti)
        {
            if (orientation == default(Quaternion)) orientation = Quaternion.identity;
            Bounds box = Collider.TransformBounds(Matrix4x4.TRS(center, orientation, Vector3.one), new Bounds(Vector3.zero, halfExtents * 2f));
            return Candidates(layerMask, qti).Where(c => c.bounds.Intersects(box)).ToList();
        }

        /// <summary>
        /// A collider counts when its world bounds lie within the radius, not its real shape as in
        /// Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereOverlap(position, radius, layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => FillColliders(SphereOverlap(position, radius, layerMask, queryTriggerInteraction), results);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereOverlap(position, radius, layerMask, queryTriggerInteraction).Count > 0;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => BoxOverlap(center, halfExtents, orientation, layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => FillColliders(BoxOverlap(center, halfExtents, orientation, mask, queryTriggerInteraction), results);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => BoxOverlap(center, halfExtents, orientation, layermask, queryTriggerInteraction).Count > 0;

        /// <summary>
        /// The capsule is reduced to the box enclosing both end spheres and tested against collider
        /// bounds; Unity tests the capsule shape.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var b = new Bounds(point0, Vector3.zero);
            b.Encapsulate(point1);
            b.Expand(radius * 2f);
            return Candidates(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(b)).ToArray();
        }

        static int FillColliders(List<Collider> list, Collider[] results)
        {
            int n = Math.Min(list.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = list[i];
            return n;
        }

        /// <summary>
        /// The point is projected onto the collider's local bounding box scaled by lossyScale, not
        /// onto its shape as Unity does.
        /// </summary>
        public static Vector3 ClosestPoint(Vector3 point, Collider collider, Vector3 position, Quaternion rotation)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = collider.transform.lossyScale;
            Bounds lb = collider.LocalBounds;
            lb = new Bounds(Vector3.Scale(lb.center, scale), Vector3.Scale(lb.size, scale));
            return position + rotation * lb.ClosestPoint(local);
        }

        /// <summary>
        /// The given positions and rotations are ignored in favour of the colliders' current world
        /// bounds, unlike Unity, which uses the passed poses; distance is the smallest axis
        /// overlap.
        /// </summary>
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            Bounds a = colliderA.bounds, b = colliderB.bounds;
            direction = Vector3.zero;
            distance = 0;
            if (!a.Intersects(b)) return false;
            Vector3 d = a.center - b.center;
            direction = d.sqrMagnitude > 0 ? d.normalized : Vector3.up;
            Vector3 overlap = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
            distance = Math.Min(overlap.x, Math.Min(overlap.y, overlap.z));
            return true;
        }
    }
}
