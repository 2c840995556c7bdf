/*
 * Defines a constraint for the scale part of an MRTK manipulation, with serialized per-axis flags
 * and a local-space switch exposed through matching properties. ConstraintType marks it as
 * applying to scaling. ApplyConstraint receives the pose by reference, so anything it writes there
 * replaces the pose the manipulation proposes.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public class ScaleAxisConstraint : TransformConstraint
    {
        [SerializeField]
        [EnumFlags]
        [Tooltip("Constrain rotation about an axis")]
        private AxisFlags constraintOnScale = default;

        [Tooltip("Check if object rotation should be in local space of object being manipulated instead of world space.")]
        [SerializeField]
        private bool useLocalSpaceForConstraint = false;

        public AxisFlags ConstraintOnScale
        {
            get => constraintOnScale;
            set => constraintOnScale = value;
        }

        public bool UseLocalSpaceForConstraint
        {
            get => useLocalSpaceForConstraint;
            set => useLocalSpaceForConstraint = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Scale;

        public override void ApplyConstraint(ref MixedRealityTransform pose)
        {
        }
    }
}
