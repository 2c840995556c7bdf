// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.Orbital: keeps the object at a fixed offset from the target.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class Orbital : Solver
    {
        [SerializeField]
        private Vector3 localOffset = new Vector3(0, -1, 1);

        [SerializeField]
        private Vector3 worldOffset = Vector3.zero;

        public Vector3 LocalOffset
        {
            get => localOffset;
            set => localOffset = value;
        }

        public Vector3 WorldOffset
        {
            get => worldOffset;
            set => worldOffset = value;
        }

        /// <summary>
        /// The goal copies the target's full rotation; this stub has none of the orientation types
        /// or angle stepping found in MRTK's Orbital.
        /// </summary>
        public override void SolverUpdate()
        {
            Transform target = SolverHandler != null ? SolverHandler.TransformTarget : null;
            if (target == null)
            {
                return;
            }

            Quaternion rotation = target.rotation;
            GoalPosition = target.position + rotation * localOffset + worldOffset;
            GoalRotation = rotation;
        }
    }
}
