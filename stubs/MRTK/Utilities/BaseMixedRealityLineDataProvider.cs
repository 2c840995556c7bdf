// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.BaseMixedRealityLineDataProvider: a line defined by points in the
// object's local space; subclasses give the points.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [ExecuteAlways]
    public abstract class BaseMixedRealityLineDataProvider : MonoBehaviour
    {
        [SerializeField]
        [Range(0f, 1f)]
        private float lineStartClamp = 0f;

        [SerializeField]
        [Range(0f, 1f)]
        private float lineEndClamp = 1f;

        [SerializeField]
        private bool loops = false;

        public float LineStartClamp
        {
            get => lineStartClamp;
            set => lineStartClamp = Mathf.Clamp01(value);
        }

        public float LineEndClamp
        {
            get => lineEndClamp;
            set => lineEndClamp = Mathf.Clamp01(value);
        }

        public virtual bool Loops
        {
            get => loops;
            set => loops = value;
        }

        public abstract int PointCount { get; }

        public Vector3 FirstPoint
        {
            get => GetPoint(0);
            set => SetPoint(0, value);
        }

        public Vector3 LastPoint
        {
            get => GetPoint(PointCount - 1);
            set => SetPoint(PointCount - 1, value);
        }

        public float UnClampedWorldLength => GetUnClampedWorldLengthInternal();

        public Vector3 GetPoint(float normalizedLength)
        {
            float clamped = Mathf.Lerp(lineStartClamp, lineEndClamp, Mathf.Clamp01(normalizedLength));
            // No line distorters are applied to the sampled point in this stub, unlike MRTK's
            // provider.
            return transform.TransformPoint(GetPointInternal(clamped));
        }

        public Vector3 GetUnClampedPoint(float normalizedLength) => transform.TransformPoint(GetPointInternal(Mathf.Clamp01(normalizedLength)));

        public Vector3 GetPoint(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= PointCount)
            {
                Debug.LogError("Invalid point index");
                return Vector3.zero;
            }

            return transform.TransformPoint(GetPointInternal(pointIndex));
        }

        public void SetPoint(int pointIndex, Vector3 point)
        {
            if (pointIndex < 0 || pointIndex >= PointCount)
            {
                Debug.LogError("Invalid point index");
                return;
            }

            SetPointInternal(pointIndex, transform.InverseTransformPoint(point));
        }

        protected abstract void SetPointInternal(int pointIndex, Vector3 point);

        protected abstract Vector3 GetPointInternal(float normalizedLength);

        protected abstract Vector3 GetPointInternal(int pointIndex);

        protected abstract float GetUnClampedWorldLengthInternal();
    }
}
