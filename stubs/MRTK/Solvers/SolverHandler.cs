// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.SolverHandler: finds the tracked target (head, hand joint,
// controller or an override transform) and runs the object's solvers after each frame.
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class SolverHandler : MonoBehaviour
    {
        [SerializeField]
        private TrackedObjectType trackedTargetType = TrackedObjectType.Head;

        [SerializeField]
        private Handedness trackedHandedness = Handedness.Both;

        [SerializeField]
        private TrackedHandJoint trackedHandJoint = TrackedHandJoint.Palm;

        [SerializeField]
        private Transform transformOverride;

        /// <summary>
        /// AdditionalOffset and AdditionalRotation are only stored in this stub and never reach the
        /// tracked target or the solvers, while MRTK's SolverHandler applies them as the local
        /// offset and rotation of the tracking target it creates under the tracked transform.
        /// </summary>
        [SerializeField]
        private Vector3 additionalOffset;

        [SerializeField]
        private Vector3 additionalRotation;

        [SerializeField]
        private bool updateSolvers = true;

        private readonly List<Solver> solvers = new List<Solver>();
        private Transform trackingTarget;

        public TrackedObjectType TrackedTargetType
        {
            get => trackedTargetType;
            set
            {
                trackedTargetType = value;
                RefreshTrackedObject();
            }
        }

        public Handedness TrackedHandedness
        {
            get => trackedHandedness;
            set
            {
                trackedHandedness = value;
                RefreshTrackedObject();
            }
        }

        public TrackedHandJoint TrackedHandJoint
        {
            get => trackedHandJoint;
            set
            {
                trackedHandJoint = value;
                RefreshTrackedObject();
            }
        }

        public Transform TransformOverride
        {
            get => transformOverride;
            set
            {
                transformOverride = value;
                RefreshTrackedObject();
            }
        }

        public Vector3 AdditionalOffset
        {
            get => additionalOffset;
            set => additionalOffset = value;
        }

        public Vector3 AdditionalRotation
        {
            get => additionalRotation;
            set => additionalRotation = value;
        }

        public bool UpdateSolvers
        {
            get => updateSolvers;
            set => updateSolvers = value;
        }

        public Handedness CurrentTrackedHandedness { get; private set; } = Handedness.None;

        public Transform TransformTarget
        {
            get
            {
                if (trackingTarget == null)
                {
                    RefreshTrackedObject();
                }

                return trackingTarget;
            }
        }

        public float DeltaTime { get; private set; }

        public IReadOnlyList<Solver> Solvers => solvers;

        internal void RegisterSolver(Solver solver)
        {
            if (!solvers.Contains(solver))
            {
                solvers.Add(solver);
            }
        }

        internal void UnregisterSolver(Solver solver)
        {
            solvers.Remove(solver);
        }

        protected virtual void Start()
        {
            RefreshTrackedObject();
        }

        protected virtual void LateUpdate()
        {
            DeltaTime = Time.deltaTime;
            if (!updateSolvers)
            {
                return;
            }

            if (trackingTarget == null)
            {
                RefreshTrackedObject();
            }

            foreach (Solver solver in solvers.ToArray())
            {
                if (solver != null && solver.enabled)
                {
                    solver.SolverUpdateEntry();
                    if (!solver.UpdateLinkedTransform)
                    {
                        solver.UpdateWorkingToGoal();
                    }
                }
            }
        }

        public void RefreshTrackedObject()
        {
            trackingTarget = null;
            CurrentTrackedHandedness = Handedness.None;
            switch (trackedTargetType)
            {
                case TrackedObjectType.Head:
                    Camera main = CameraCache.Main;
                    trackingTarget = main != null ? main.transform : null;
                    break;
                case TrackedObjectType.CustomOverride:
                    trackingTarget = transformOverride;
                    break;
                case TrackedObjectType.HandJoint:
                // In this stub ControllerRay is resolved like HandJoint, through the hand joint
                // service, while MRTK's SolverHandler follows the controller's line pointer ray
                // for this type.
                case TrackedObjectType.ControllerRay:
                    IMixedRealityHandJointService jointService = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>();
                    if (jointService == null)
                    {
                        break;
                    }

                    foreach (Handedness hand in new[] { Handedness.Left, Handedness.Right })
                    {
                        if ((trackedHandedness & hand) != 0 && jointService.IsHandTracked(hand))
                        {
                            trackingTarget = jointService.RequestJointTransform(trackedHandJoint, hand);
                            CurrentTrackedHandedness = hand;
                            break;
                        }
                    }

                    break;
            }
        }
    }
}
