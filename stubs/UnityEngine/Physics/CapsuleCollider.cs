// Stand-in for Unity's UnityEngine.CapsuleCollider (physics module): capsule shape (tested by its box) for Physics queries.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = System.Math.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }
}
