// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.RadialView: keeps the object in front of the target within a
// distance range.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class RadialView : Solver
    {
        [SerializeField]
        private RadialViewReferenceDirection referenceDirection = RadialViewReferenceDirection.FacingWorldUp;

        [SerializeField]
        private float minDistance = 1f;

        [SerializeField]
        private float maxDistance = 2f;

        [SerializeField]
        private float minViewDegrees = 0f;

        [SerializeField]
        private float maxViewDegrees = 30f;

        [SerializeField]
        private float aspectV = 1f;

        [SerializeField]
        private bool ignoreDistanceClamp = false;

        [SerializeField]
        private bool useFixedVerticalPosition = false;

        [SerializeField]
        private float fixedVerticalPosition = -0.4f;

        [SerializeField]
        private bool orientToReferenceDirection = false;

        public RadialViewReferenceDirection ReferenceDirection
        {
            get => referenceDirection;
            set => referenceDirection = value;
        }

        public float MinDistance
        {
            get => minDistance;
            set => minDistance = value;
        }

        public float MaxDistance
        {
            get => maxDistance;
            set => maxDistance = value;
        }

        public float MinViewDegrees
        {
            get => minViewDegrees;
            set => minViewDegrees = value;
        }

        public float MaxViewDegrees
        {
            get => maxViewDegrees;
            set => maxViewDegrees = value;
        }

        public float AspectV
        {
            get => aspectV;
            set => aspectV = value;
        }

        public bool IgnoreDistanceClamp
        {
            get => ignoreDistanceClamp;
            set => ignoreDistanceClamp = value;
        }

        public bool UseFixedVerticalPosition
        {
            get => useFixedVerticalPosition;
            set => useFixedVerticalPosition = value;
        }

        public float FixedVerticalPosition
        {
            get => fixedVerticalPosition;
            set => fixedVerticalPosition = value;
        }

        public bool OrientToReferenceDirection
        {
            get => orientToReferenceDirection;
            set => orientToReferenceDirection = value;
        }

        /// <summary>
        /// MinViewDegrees, MaxViewDegrees and AspectV are never read here. The goal always sits
        /// straight along the forward, whereas MRTK's RadialView lets the object stay anywhere
        /// inside that view cone and moves it only once it leaves. Example: a target at the origin
        /// facing +z with the object 3 m away gives a goal of (0, 0, 2) under the defaults.
        /// </summary>
        public override void SolverUpdate()
        {
            Transform target = SolverHandler != null ? SolverHandler.TransformTarget : null;
            if (target == null)
            {
                return;
            }

            Vector3 origin = target.position;
            Vector3 forward = target.forward;
            if (referenceDirection != RadialViewReferenceDirection.ObjectOriented)
            {
                forward.y = 0;
                if (forward.sqrMagnitude < 1e-6f) forward = Vector3.forward;
                forward.Normalize();
            }

            Vector3 toObject = WorkingPosition - origin;
            float distance = toObject.magnitude;
            if (!ignoreDistanceClamp)
            {
                distance = Mathf.Clamp(distance, minDistance, maxDistance);
            }

            Vector3 goal = origin + forward * distance;
            if (useFixedVerticalPosition)
            {
                goal.y = origin.y + fixedVerticalPosition;
            }

            GoalPosition = goal;
            Vector3 look = goal - origin;
            GoalRotation = look.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(orientToReferenceDirection ? forward : look, Vector3.up) : GoalRotation;
        }
    }
}
