// Stand-in for Shapes' Polyline (vector shape rendering library): an ordered list of points with a thickness; bounds only.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    /// <summary>
    /// This stub keeps only points and thickness; Shapes' Polyline also has Closed and Joins
    /// properties.
    /// </summary>
    public class Polyline : ShapeRenderer
    {
        public List<PolylinePoint> points = new List<PolylinePoint>();

        [SerializeField] private float thickness = 0.125f;

        public float Thickness
        {
            get => thickness;
            set
            {
                thickness = value;
                MarkDirty();
            }
        }

        public int Count => points.Count;

        public void AddPoint(Vector3 position)
        {
            points.Add(new PolylinePoint(position));
            MarkDirty();
        }

        public void AddPoint(PolylinePoint point)
        {
            points.Add(point);
            MarkDirty();
        }

        public void SetPoints(IEnumerable<Vector3> positions)
        {
            points.Clear();
            foreach (var position in positions) points.Add(new PolylinePoint(position));
            MarkDirty();
        }

        public void SetPoints(IEnumerable<PolylinePoint> newPoints)
        {
            points.Clear();
            points.AddRange(newPoints);
            MarkDirty();
        }

        protected override Bounds GetBounds()
        {
            if (points.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var bounds = new Bounds(points[0].point, Vector3.zero);
            foreach (var p in points) bounds.Encapsulate(p.point);
            bounds.Expand(thickness);
            return bounds;
        }
    }
}
