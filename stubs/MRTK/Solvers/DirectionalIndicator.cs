// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.DirectionalIndicator: points from the view toward a target.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class DirectionalIndicator : Solver
    {
        [SerializeField]
        private Transform directionalTarget;

        [SerializeField]
        private float viewOffset = 0.3f;

        public Transform DirectionalTarget
        {
            get => directionalTarget;
            set => directionalTarget = value;
        }

        public float ViewOffset
        {
            get => viewOffset;
            set => viewOffset = value;
        }

        /// <summary>
        /// Unlike MRTK, which hides the indicator while the target is in view, this stub always
        /// places it: one metre along the origin's forward plus ViewOffset toward the target.
        /// </summary>
        public override void SolverUpdate()
        {
            Transform origin = SolverHandler != null ? SolverHandler.TransformTarget : null;
            if (origin == null || directionalTarget == null)
            {
                return;
            }

            Vector3 direction = (directionalTarget.position - origin.position).normalized;
            GoalPosition = origin.position + origin.forward * 1f + direction * viewOffset;
            GoalRotation = direction != Vector3.zero ? Quaternion.LookRotation(direction, Vector3.up) : GoalRotation;
        }
    }
}
