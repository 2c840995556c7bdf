// Stand-in for Unity's UnityEngine.Collider (physics module): a shape whose world bounds Physics queries test; no simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public bool providesContacts { get; set; }
        public int layerOverridePriority { get; set; }
        public LayerMask includeLayers { get; set; }
        public LayerMask excludeLayers { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// Unity's material getter hands back a per-collider copy of the shared material; here it
        /// is the shared material itself, so edits reach every collider using it.
        /// </summary>
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// Always null here; Unity returns the articulation body the collider is attached to.
        /// </summary>
        public ArticulationBody attachedArticulationBody => null;
        public bool hasModifiableContacts { get; set; }

        /// <summary>Local-space box of the shape (center, size) before the transform.</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds => gameObject == null ? default : TransformBounds(transform.localToWorldMatrix, LocalBounds);

        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ex = new Vector3(
                System.Math.Abs(m.m00) * e.x + System.Math.Abs(m.m01) * e.y + System.Math.Abs(m.m02) * e.z,
                System.Math.Abs(m.m10) * e.x + System.Math.Abs(m.m11) * e.y + System.Math.Abs(m.m12) * e.z,
                System.Math.Abs(m.m20) * e.x + System.Math.Abs(m.m21) * e.y + System.Math.Abs(m.m22) * e.z);
            return new Bounds(c, ex * 2f);
        }

        internal bool Active => !m_Destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy && !gameObject.IsPrefabAsset;

        /// <summary>Ray test against this collider's shape (in local space where the shape is a box, sphere or capsule approximation).</summary>
        internal virtual bool IntersectRay(Ray worldRay, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 lo = toLocal.MultiplyPoint3x4(worldRay.origin);
            Vector3 ld = toLocal.MultiplyVector(worldRay.direction);
            float scale = ld.magnitude;
            if (scale < 1e-12f) return false;
            var localRay = new Ray(lo, ld);
            Bounds b = LocalBounds;
            if (!b.IntersectRay(localRay, out float localDist)) return false;
            Vector3 localPoint = localRay.GetPoint(localDist);
            Vector3 worldPoint = transform.localToWorldMatrix.MultiplyPoint3x4(localPoint);
            float dist = Vector3.Distance(worldRay.origin, worldPoint);
            if (dist > maxDistance) return false;
            Vector3 localNormal = BoxNormal(b, localPoint);
            hit = new RaycastHit(this, worldPoint, transform.TransformDirection(localNormal).normalized, dist);
            return true;
        }

        internal static Vector3 BoxNormal(Bounds b, Vector3 p)
        {
            Vector3 d = p - b.center;
            Vector3 e = b.extents;
            float bx = e.x > 0 ? System.Math.Abs(d.x) / e.x : 0, by = e.y > 0 ? System.Math.Abs(d.y) / e.y : 0, bz = e.z > 0 ? System.Math.Abs(d.z) / e.z : 0;
            if (bx >= by && bx >= bz) return new Vector3(System.Math.Sign(d.x) == 0 ? 1 : System.Math.Sign(d.x), 0, 0);
            if (by >= bz) return new Vector3(0, System.Math.Sign(d.y) == 0 ? 1 : System.Math.Sign(d.y), 0);
            return new Vector3(0, 0, System.Math.Sign(d.z) == 0 ? 1 : System.Math.Sign(d.z));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            if (!Active) { hitInfo = default; return false; }
            return IntersectRay(ray, maxDistance, out hitInfo);
        }

        /// <summary>
        /// The closest point is taken on the local bounding box of the shape, whereas Unity uses
        /// the collider's actual shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            return transform.TransformPoint(LocalBounds.ClosestPoint(local));
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }
}
