// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.BezierDataProvider: a cubic Bezier line of four control points.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class BezierDataProvider : BaseMixedRealityLineDataProvider
    {
        [SerializeField]
        private Vector3[] controlPoints = { Vector3.zero, new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), Vector3.right };

        public override int PointCount => 4;

        protected override Vector3 GetPointInternal(float normalizedDistance)
        {
            float t = normalizedDistance;
            float u = 1f - t;
            return u * u * u * controlPoints[0] + 3f * u * u * t * controlPoints[1] + 3f * u * t * t * controlPoints[2] + t * t * t * controlPoints[3];
        }

        protected override Vector3 GetPointInternal(int pointIndex) => controlPoints[pointIndex];

        protected override void SetPointInternal(int pointIndex, Vector3 point)
        {
            controlPoints[pointIndex] = point;
        }

        protected override float GetUnClampedWorldLengthInternal()
        {
            float length = 0f;
            Vector3 last = GetUnClampedPoint(0f);
            for (int i = 1; i <= 16; i++)
            {
                Vector3 current = GetUnClampedPoint(i / 16f);
                length += Vector3.Distance(last, current);
                last = current;
            }

            return length;
        }
    }
}
