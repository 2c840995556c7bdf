// Stand-in for Shapes' PolylinePoint (vector shape rendering library): one point of a polyline with its colour and thickness.
using UnityEngine;

namespace Shapes
{
    [System.Serializable]
    public struct PolylinePoint
    {
        public Vector3 point;
        public Color color;
        public float thickness;

        public PolylinePoint(Vector3 point)
        {
            this.point = point;
            color = Color.white;
            thickness = 1f;
        }

        public PolylinePoint(Vector3 point, Color color, float thickness = 1f)
        {
            this.point = point;
            this.color = color;
            this.thickness = thickness;
        }
    }
}
