// Stand-in for Shapes' Disc (vector shape rendering library): a disc or ring of a radius in the local XY plane; bounds only.
using UnityEngine;

namespace Shapes
{
    public class Disc : ShapeRenderer
    {
        [SerializeField] private float radius = 1f;
        [SerializeField] private float thickness = 0.125f;

        public float Radius
        {
            get => radius;
            set
            {
                radius = value;
                MarkDirty();
            }
        }

        public float Thickness
        {
            get => thickness;
            set
            {
                thickness = value;
                MarkDirty();
            }
        }

        protected override Bounds GetBounds()
        {
            var size = 2 * Mathf.Abs(radius) + thickness;
            return new Bounds(Vector3.zero, new Vector3(size, size, 0));
        }
    }
}
