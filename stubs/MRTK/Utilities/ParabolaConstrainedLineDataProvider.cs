// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ParabolaConstrainedLineDataProvider: a parabolic arc between a start and an end point that rises to a set height.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class ParabolaConstrainedLineDataProvider : BaseMixedRealityLineDataProvider
    {
        [SerializeField]
        private Vector3 startPoint = Vector3.zero;

        [SerializeField]
        private Vector3 endPoint = Vector3.forward;

        [SerializeField]
        private float height = 1f;

        public float Height
        {
            get => height;
            set => height = value;
        }

        public override int PointCount => 2;

        protected override Vector3 GetPointInternal(float normalizedDistance)
        {
            // Straight from start to end, lifted by height at the middle and by nothing at the ends.
            float t = normalizedDistance;
            return Vector3.Lerp(startPoint, endPoint, t) + Vector3.up * (4f * height * t * (1f - t));
        }

        protected override Vector3 GetPointInternal(int pointIndex) => pointIndex == 0 ? startPoint : endPoint;

        protected override void SetPointInternal(int pointIndex, Vector3 point)
        {
            if (pointIndex == 0) startPoint = point;
            else endPoint = point;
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
