// Stand-in for Unity's UnityEngine.BoxCollider (physics module): box shape for Physics queries.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }
}
