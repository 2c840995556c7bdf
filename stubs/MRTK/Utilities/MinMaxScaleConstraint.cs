// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MinMaxScaleConstraint: clamps the scale between a minimum and a maximum.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MinMaxScaleConstraint : TransformConstraint
    {
        [SerializeField]
        private float scaleMinimum = 0.2f;

        [SerializeField]
        private float scaleMaximum = 2f;

        [SerializeField]
        private bool relativeToInitialState = true;

        private Vector3 initialScale = Vector3.one;

        public float ScaleMinimum
        {
            get => scaleMinimum;
            set => scaleMinimum = value;
        }

        public float ScaleMaximum
        {
            get => scaleMaximum;
            set => scaleMaximum = value;
        }

        public bool RelativeToInitialState
        {
            get => relativeToInitialState;
            set => relativeToInitialState = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Scale;

        protected virtual void Awake()
        {
            initialScale = transform.localScale;
        }

        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            Vector3 min = relativeToInitialState ? initialScale * scaleMinimum : Vector3.one * scaleMinimum;
            Vector3 max = relativeToInitialState ? initialScale * scaleMaximum : Vector3.one * scaleMaximum;
            Vector3 scale = transform.Scale;
            scale.x = Mathf.Clamp(scale.x, min.x, max.x);
            scale.y = Mathf.Clamp(scale.y, min.y, max.y);
            scale.z = Mathf.Clamp(scale.z, min.z, max.z);
            transform.Scale = scale;
        }
    }
}
