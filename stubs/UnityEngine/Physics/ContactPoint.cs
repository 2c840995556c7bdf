// Stand-in for Unity's UnityEngine.ContactPoint (physics module): one contact of a Collision.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
            this.separation = separation;
            // Always zero here; Unity reports the impulse applied at this contact.
            impulse = Vector3.zero;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Vector3 impulse { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
        public float separation { get; }
    }
}
