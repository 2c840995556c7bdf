// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.Solver: computes a goal pose each frame; the SolverHandler applies it.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    [RequireComponent(typeof(SolverHandler))]
    public abstract class Solver : MonoBehaviour
    {
        [SerializeField]
        private bool updateLinkedTransform = false;

        [SerializeField]
        private float moveLerpTime = 0.1f;

        [SerializeField]
        private float rotateLerpTime = 0.1f;

        [SerializeField]
        private float scaleLerpTime = 0;

        [SerializeField]
        private bool maintainScaleOnInitialization = true;

        [SerializeField]
        private bool smoothing = true;

        [SerializeField]
        private float lifetime = 0;

        protected SolverHandler SolverHandler;

        private float currentLifetime;

        public bool UpdateLinkedTransform
        {
            get => updateLinkedTransform;
            set => updateLinkedTransform = value;
        }

        public float MoveLerpTime
        {
            get => moveLerpTime;
            set => moveLerpTime = value;
        }

        public float RotateLerpTime
        {
            get => rotateLerpTime;
            set => rotateLerpTime = value;
        }

        public float ScaleLerpTime
        {
            get => scaleLerpTime;
            set => scaleLerpTime = value;
        }

        public bool MaintainScaleOnInitialization
        {
            get => maintainScaleOnInitialization;
            set => maintainScaleOnInitialization = value;
        }

        public bool Smoothing
        {
            get => smoothing;
            set => smoothing = value;
        }

        public float Lifetime
        {
            get => lifetime;
            set => lifetime = value;
        }

        public Vector3 GoalPosition { get; set; }

        public Quaternion GoalRotation { get; set; } = Quaternion.identity;

        public Vector3 GoalScale { get; set; } = Vector3.one;

        public Vector3 WorkingPosition
        {
            get => updateLinkedTransform ? GoalPosition : transform.position;
            protected set
            {
                if (updateLinkedTransform) GoalPosition = value;
                else transform.position = value;
            }
        }

        public Quaternion WorkingRotation
        {
            get => updateLinkedTransform ? GoalRotation : transform.rotation;
            protected set
            {
                if (updateLinkedTransform) GoalRotation = value;
                else transform.rotation = value;
            }
        }

        public Vector3 WorkingScale
        {
            get => updateLinkedTransform ? GoalScale : transform.localScale;
            protected set
            {
                if (updateLinkedTransform) GoalScale = value;
                else transform.localScale = value;
            }
        }

        protected virtual void Awake()
        {
            GoalPosition = transform.position;
            GoalRotation = transform.rotation;
            GoalScale = maintainScaleOnInitialization ? transform.localScale : Vector3.one;
            SolverHandler = GetComponent<SolverHandler>();
        }

        protected virtual void OnEnable()
        {
            if (SolverHandler == null)
            {
                SolverHandler = GetComponent<SolverHandler>();
            }

            SolverHandler?.RegisterSolver(this);
            currentLifetime = 0;
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
            SolverHandler?.UnregisterSolver(this);
        }

        public abstract void SolverUpdate();

        public void SolverUpdateEntry()
        {
            if (lifetime > 0)
            {
                currentLifetime += SolverHandler != null ? SolverHandler.DeltaTime : Time.deltaTime;
                if (currentLifetime >= lifetime)
                {
                    enabled = false;
                    return;
                }
            }

            SolverUpdate();
        }

        public virtual void SnapTo(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            SnapGoalTo(position, rotation, scale);
            WorkingPosition = position;
            WorkingRotation = rotation;
            WorkingScale = scale;
        }

        public virtual void SnapGoalTo(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            GoalPosition = position;
            GoalRotation = rotation;
            GoalScale = scale;
        }

        public virtual void AddOffset(Vector3 offset)
        {
            GoalPosition += offset;
        }

        /// <summary>Moves the working pose to the goal at once (this stand-in does not smooth).</summary>
        public void UpdateWorkingToGoal()
        {
            UpdateWorkingPositionToGoal();
            UpdateWorkingRotationToGoal();
            UpdateWorkingScaleToGoal();
        }

        /// <summary>
        /// Smoothing and MoveLerpTime have no effect here; MRTK passes them to SmoothTo when
        /// Smoothing is on.
        /// </summary>
        public void UpdateWorkingPositionToGoal()
        {
            WorkingPosition = GoalPosition;
        }

        /// <summary>
        /// RotateLerpTime is ignored in the same way.
        /// </summary>
        public void UpdateWorkingRotationToGoal()
        {
            WorkingRotation = GoalRotation;
        }

        /// <summary>
        /// ScaleLerpTime is ignored in the same way.
        /// </summary>
        public void UpdateWorkingScaleToGoal()
        {
            WorkingScale = GoalScale;
        }

        public static Vector3 SmoothTo(Vector3 source, Vector3 goal, float deltaTime, float lerpTime)
        {
            return Vector3.Lerp(source, goal, lerpTime.Equals(0.0f) ? 1f : deltaTime / lerpTime);
        }

        public static Quaternion SmoothTo(Quaternion source, Quaternion goal, float deltaTime, float lerpTime)
        {
            return Quaternion.Slerp(source, goal, lerpTime.Equals(0.0f) ? 1f : deltaTime / lerpTime);
        }
    }
}
