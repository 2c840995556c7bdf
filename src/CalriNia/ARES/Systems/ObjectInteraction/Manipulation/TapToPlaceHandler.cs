/*
 * Places an object that follows a tracked hand joint, controller ray or the head through an MRTK
 * SolverHandler and a TapToPlaceRadialView solver. Each anchor type is set up from the first
 * TapToPlaceSetupContainer whose AnchorSetupTarget matches it. Changing the anchor removes the old
 * solver component and adds and configures a new one. Activation runs in a coroutine that waits
 * for manipulation privilege. It then enables the solver handler, toggles the Interactable, pushes
 * or pops a modal input handler and raises the start or end events. Update applies anchor changes
 * made to the serialized target and copies the placed object's pose onto this transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.VeldeLin.Utilities.MRTKUtils;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngineUtils = CalriNia.VeldeLin.Utilities.UnityEngineUtils;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class TapToPlaceHandler
        : ObjectToPlaceHandler
    {
        #region Fields

        [SerializeField]
        private List<TapToPlaceSetupContainer> _tapToPlaceSetupContainers = new List<TapToPlaceSetupContainer>();

        /// <summary>
        /// Compared with CurrentAnchor each active frame; a difference triggers SetAnchor.
        /// </summary>
        [SerializeField]
        private Anchor _targetAnchor;

        /// <summary>
        /// When true, every OnEnable starts activation, which then waits for privilege.
        /// </summary>
        [SerializeField]
        private bool _startActive = true;

        public UnityEvent OnStartedManipulating;
        public UnityEvent OnEndedManipulating;
        private SolverHandler _solverHandler;
        private Interactable _interactable;
        /// <summary>
        /// Starts as None, so the first SetAnchor call finds nothing to decommission unless a
        /// container targets None.
        /// </summary>
        private Anchor _currentAnchor = Anchor.None;
        private bool _hasPrivilege;

        #endregion

        #region Events

        public override event EventHandler<bool> InTaptoPlaceMode;

        #endregion

        #region Properties

        public Anchor CurrentAnchor
        {
            get => _currentAnchor;
            set => SetAnchor(value);
        }
        public override bool IsActive
        {
            get => _isActive;
            set => SetActive(value);
        }
        public override bool HasManipulationPrivilege
        {
            get => _hasPrivilege;
            set => SetPrivilege(value);
        }

        /// <summary>
        /// Assigned only after SetupAnchor finds a matching container; until then it is null.
        /// </summary>
        public TapToPlaceRadialView AttachedSolver { get; private set; }

        public SolverHandler SolverHandler
        {
            get => GetSolverHandler();
        }
        public Interactable Interactable
        {
            get => GetInteractable();
        }
        public List<TapToPlaceSetupContainer> TapToPlaceSetupContainers
        {
            get => _tapToPlaceSetupContainers;
        }

        #endregion

        #region Methods

        public void OverwriteAllReferenceDirections(TapToPlaceRotation referenceDirection)
        {
            foreach (var setupContainer in _tapToPlaceSetupContainers)
            {
                setupContainer.ReferenceDirection = referenceDirection;
            }

            // Reassigning the current anchor removes and re-adds the solver, so the new values
            // reach the solver.
            CurrentAnchor = CurrentAnchor;
        }
        public void OverwriteRanges(float range)
        {
            foreach (var setupContainer in _tapToPlaceSetupContainers)
            {
                setupContainer.Range = range;
            }

            CurrentAnchor = CurrentAnchor;
        }
        public Vector3 GetGoalPosition()
        {
            return AttachedSolver.GetGoalPosition();
        }
        public Quaternion GetGoalRotation()
        {
            return AttachedSolver.GetGoalRotation();
        }

        private void OnEnable()
        {
            if (_startActive)
            {
                IsActive = true;
            }
        }
        protected override void Update()
        {
            base.Update();
            if (!IsActive)
            {
                return;
            }

            // Lets a change to the serialized target, for example one made in the inspector, take
            // effect at runtime.
            if (_targetAnchor != CurrentAnchor)
            {
                CurrentAnchor = _targetAnchor;
            }

            // When a separate object is placed, this transform follows its position and facing.
            if (PlacingObject != transform)
            {
                transform.position = PlacingObject.position;
                transform.forward = PlacingObject.forward;
            }
        }
        public override void OnDestroy()
        {
            StopAllCoroutines();

            // Only an active handler has pushed a modal handler, so only then is one popped.
            if (IsActive)
            {
                WithdrawModalInputPriorities();
            }

            base.OnDestroy();
        }

        private void SetPrivilege(bool value)
        {
            _hasPrivilege = value;
        }
        private IEnumerator SetActiveRoutine(bool value)
        {
            // Polls once per frame; activation or deactivation is delayed until
            // HasManipulationPrivilege is set to true.
            while (!_hasPrivilege)
            {
                yield return null;
            }

            InTaptoPlaceMode?.Invoke(this, value);
            _isActive = value;

            SolverHandler.enabled = value;

            Interactable.IsToggled = value;

            //Setup to normal 
            if (value)
            {
                // Pushes this GameObject as the modal input handler, so it receives input ahead of
                // other handlers while placing.
                GiveModalInputPriority();
            }
            else
            {
                WithdrawModalInputPriorities();
            }


            if (value)
            {
                OnStartedManipulating?.Invoke();
            }
            else
            {
                OnEndedManipulating?.Invoke();
            }

            OnActivateStateChangedCall(value);
        }
        private void SetActive(bool value)
        {
            // Each call starts its own coroutine, so calls made before privilege is granted all
            // finish later, in the order they were started.
            StartCoroutine(SetActiveRoutine(value));
        }
        private void SetAnchor(Anchor anchor)
        {
            // The old solver is removed before the new one is added, so at most one configured
            // solver from these containers sits on the placed object.
            DecommissionAnchor(CurrentAnchor);
            SetupAnchor(anchor);

            // Overrides the None that DetermineSetupContainer writes when no container matches, so
            // CurrentAnchor always ends up as the requested anchor.
            _currentAnchor = anchor;
            _targetAnchor = anchor;
        }
        private Interactable GetInteractable()
        {
            if (_interactable == null)
            {
                _interactable = GetComponent<Interactable>();
            }
            return _interactable;
        }
        private SolverHandler GetSolverHandler()
        {
            if (!_solverHandler)
            {
                // Looked up on the placed object rather than on this one, and added there when
                // missing.
                _solverHandler = PlacingObject.GetComponent<SolverHandler>();

                if (!_solverHandler)
                {
                    _solverHandler = PlacingObject.gameObject.AddComponent<SolverHandler>();
                }
            }

            return _solverHandler;
        }
        private void SetupSolverHandler(Anchor anchor)
        {
            switch (anchor)
            {
                case Anchor.Finger:
                    SolverHandler.TrackedTargetType = TrackedObjectType.HandJoint;
                    SolverHandler.TrackedHandJoint = TrackedHandJoint.IndexTip;
                    SolverHandler.TrackedHandedness = Handedness.Both;
                    break;

                case Anchor.ControllerRay:
                    SolverHandler.TrackedTargetType = TrackedObjectType.ControllerRay;
                    SolverHandler.TrackedHandedness = Handedness.Both;
                    break;

                case Anchor.Head:
                    SolverHandler.TrackedTargetType = TrackedObjectType.Head;
                    SolverHandler.TrackedHandedness = Handedness.None;
                    break;

                // Leaves the tracked target type as it was and clears only the handedness.
                case Anchor.None:
                    SolverHandler.TrackedHandedness = Handedness.None;
                    break;
            }
        }
        private bool DetermineSetupContainer(Anchor anchor, out TapToPlaceSetupContainer container)
        {
            // When several containers target the same anchor, only the first is used.
            container = TapToPlaceSetupContainers.FirstOrDefault(c => c.AnchorSetupTarget == anchor);


            if (container == null)
            {
                _currentAnchor = Anchor.None;
                return false;
            }
            else
            {
                return true;
            }
        }
        private Type GetSolverType(TapToPlaceSetupContainer container)
        {
            // Falls back to the base solver type when the container has no type set.
            return container.SolverType ?? typeof(TapToPlaceRadialView);
        }
        private void RemoveSolver(TapToPlaceSetupContainer container)
        {
            var type = GetSolverType(container);

            if (PlacingObject.GetComponent(type) is TapToPlaceRadialView radialView && radialView)
            {
                // Calls Unity's static DestroyImmediate, so the component is gone before AddSolver
                // runs in the same SetAnchor call.
                DestroyImmediate(radialView);
            }
        }
        private TapToPlaceRadialView AddSolver(TapToPlaceSetupContainer container)
        {
            var type = GetSolverType(container);
            // Returns null when the configured type is not a TapToPlaceRadialView.
            return PlacingObject.gameObject.AddComponent(type) as TapToPlaceRadialView;
        }
        private void SetupSolver(TapToPlaceRadialView solver, TapToPlaceSetupContainer container)
        {
            // Equal minimum and maximum distance keep the object at exactly Range from the tracked
            // target; zero view degrees keep it centered on the reference direction.
            solver.MinDistance = container.Range;
            solver.MaxDistance = container.Range;
            solver.MinViewDegrees = 0f;
            solver.MaxViewDegrees = 0f;

            solver.ReferenceDirection = container.ReferenceDirection;
        }
        private void DecommissionAnchor(Anchor anchor)
        {
            if (!DetermineSetupContainer(anchor, out var container))
            {
                return;
            }

            RemoveSolver(container);
        }
        private void SetupAnchor(Anchor anchor)
        {
            if (!DetermineSetupContainer(anchor, out var container))
            {
                return;
            }

            AttachedSolver = AddSolver(container);
            SetupSolver(AttachedSolver, container);
            SetupSolverHandler(anchor);
        }
        private void GiveModalInputPriority()
        {
            // Only give away if InputSystem is available
            if (CoreServices.InputSystem != null)
            {
                // Each push is matched by the pop in WithdrawModalInputPriorities, on deactivation
                // or on destroy.
                CoreServices.InputSystem.PushModalInputHandler(gameObject);
            }
        }
        private void WithdrawModalInputPriorities()
        {
            // Only take back if InputSystem is available
            if (CoreServices.InputSystem != null)
            {
                CoreServices.InputSystem.PopModalInputHandler();
            }
        }

        #endregion
    }

    /// <summary>
    /// Per-anchor placement settings, edited in the inspector and read when an anchor's solver is
    /// built.
    /// </summary>
    [Serializable]
    public class TapToPlaceSetupContainer
    {
        public Anchor AnchorSetupTarget;
        [Range(0, 10)] public float Range;
        public bool UseSurfaceMagnetism;
        [Inheritance(typeof(TapToPlaceRadialView), TypeGrouping.ByNamespaceFlat)] public SystemType SolverType;
        [Range(0, 10)] public float MinimumRangeBeforeSurfaceMagnetism;
        public LayerMask SurfaceMagnetismLayerMask;
        public TapToPlaceRotation ReferenceDirection;

        public TapToPlaceSetupContainer()
        {
            // Defaults: 1.5 units from the target, the base solver type, and 0.5 units before
            // surface magnetism, on the Default layer.
            Range = 1.5f;
            SolverType = typeof(TapToPlaceRadialView);
            MinimumRangeBeforeSurfaceMagnetism = 0.5f;
            SurfaceMagnetismLayerMask = UnityEngineUtils.UnityLayer.Default.LayerMask;
        }

        public bool IsNotFinger()
        {
            // Returns false for Finger and None, and true for any other anchor.
            return AnchorSetupTarget != Anchor.Finger && AnchorSetupTarget != Anchor.None;
        }
        private bool UseSurfaceMagnetismMode()
        {
            return UseSurfaceMagnetism;
        }
    }
}
