// Stand-in for Shapes' Rectangle (vector shape rendering library): a centred rectangle in the local XY plane; bounds only.
using UnityEngine;

namespace Shapes
{
    /// <summary>
    /// The rectangle is always centred here; Shapes' Rectangle also offers a corner Pivot and
    /// rounded corners.
    /// </summary>
    public class Rectangle : ShapeRenderer
    {
        [SerializeField] private float width = 1f;
        [SerializeField] private float height = 1f;
        [SerializeField] private float thickness = 0.125f;

        public float Width
        {
            get => width;
            set
            {
                width = value;
                MarkDirty();
            }
        }

        public float Height
        {
            get => height;
            set
            {
                height = value;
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

        protected override Bounds GetBounds() => new Bounds(Vector3.zero, new Vector3(Mathf.Abs(width) + thickness, Mathf.Abs(height) + thickness, 0));
    }
}
