using CalriNia.ARES.Runtime.Systems;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using System;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementCursorObject : CalriNiaGUIElement
    {
        #region SerializedFields

        [SerializeField] private GameObject _cursorVisuals;
        [SerializeField] private SolverHandler _solverHandler;
        [SerializeField] private ExtendedOrbitalSolver _extendedOrbitalSolver;
        [SerializeField] private EnableMxInkSettingObserver _enableMxInkSettingObserver;

        #endregion

        /// <summary>
        /// The offsets run along local z. Hands sit at 0.15 from the target and MX Ink at 0.06.
        /// </summary>
        private readonly Vector3 LeftHandSolverOffset = new Vector3(0,0, 0.15f);
        private readonly Vector3 RightHandSolverOffset = new Vector3(0,0, 0.15f);
        private readonly Vector3 MxInkSolverOffset = new Vector3(0,0, 0.06f);
        private readonly Vector3 MxInkHandSolverOffset = new Vector3(0,0, 0.06f);
        private readonly Vector3 StylusSolverOffset = Vector3.zero;

        #region Properties

        private bool _isActive;
        private MeasurementCursorTarget _cursorTarget = MeasurementCursorTarget.None;
        
        public event EventHandler<bool> OnCursorVisibilityChanged;

        /// <summary>
        /// Getter of CursorTarget. Returns either MeasurementCursorTarget.HandLeft or MeasurementCursorTarget.HandRight
        /// </summary>
        public MeasurementCursorTarget CursorTarget => _cursorTarget;

        #endregion

        #region Public API

        /// <summary>
        /// Setter for the IsActive parameter.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            // The setter goes through SetActive, so the visibility event, the solver offset and
            // the visuals stay in step.
            set => SetActive(value);
        }

        /// <summary>
        /// Starts the MeasurementCursor in given handedness.
        /// </summary>
        public void Init(Handedness handedness = Handedness.Right)
        {
            // The subscription comes first so tracking changes that follow are caught. Visibility
            // is then decided from the current target before the handedness is set.
            SubscribeToTrackingEvents();
            DecideVisibility();
            SetHandedness(handedness);
        }

        /// <summary>
        /// Ensures the object is destroyed properly. Should always be called when deleting a MeasurementCursor in order to properly clean it up.
        /// </summary>
        public override void OnDestroy()
        {
            UnsubscribeFromStylusEvents();
        }

        #endregion
        
        #region Tracking

        /// <summary>
        /// Subscribes to the orbital solvers events.
        /// </summary>
        private void SubscribeToTrackingEvents()
        {
            _extendedOrbitalSolver.OnTrackedTransformFound.AddListener(EnableCursor);
            _extendedOrbitalSolver.OnTrackedTransformLost.AddListener(DisableCursor);
            _extendedOrbitalSolver.OnHandednessChanged.AddListener(HandleHandSwitch);
        }

        /// <summary>
        /// Unsubscribes from the orbital solvers events.
        /// </summary>
        private void UnsubscribeFromStylusEvents()
        {
            _extendedOrbitalSolver.OnTrackedTransformFound.RemoveListener(EnableCursor);
            _extendedOrbitalSolver.OnTrackedTransformLost.RemoveListener(DisableCursor);
            _extendedOrbitalSolver.OnHandednessChanged.RemoveListener(HandleHandSwitch);
        }

        private void EnableHandSolver()
        {
            DecideHandCursorTarget();
            // A setting value of 1 selects the MX Ink offset for the left hand and 2 selects it
            // for the right hand. Any other value uses the plain hand offset.
            if (_cursorTarget == MeasurementCursorTarget.HandLeft)
                _extendedOrbitalSolver.LocalOffset = _enableMxInkSettingObserver.KeyValue == 1 ? MxInkSolverOffset : LeftHandSolverOffset;
            else
                _extendedOrbitalSolver.LocalOffset = _enableMxInkSettingObserver.KeyValue == 2 ? MxInkHandSolverOffset : RightHandSolverOffset;
            
        }

        #endregion

        #region Visuals

        /// <summary>
        /// Enable the cursor depending on the target. Triggers when the orbital solver subscribes to the tracking of the stylus.
        /// </summary>
        private void EnableCursor(object sender, EventArgs e)
        {
            SetActive(true);
        }

        private void EnableCursor()
        {
            SetActive(true);
        }
        
        /// <summary>
        /// Disable the cursor depending on the target. Triggers when the orbital solver loses tracking of the stylus.
        /// </summary>
        private void DisableCursor(object sender, EventArgs e)
        {
            DisableCursor();
        }
        
        private void DisableCursor()
        {
            SetActive(false);
        }

        /// <summary>
        /// Hide or show visuals of the cursor as well as disabling the MeasurementCursor itself.
        /// </summary>
        private void SetActive(bool active)
        {
            // The event fires only on a real change, while the offset and visuals are reapplied on
            // every call.
            if (_isActive != active)
            {
                OnCursorVisibilityChanged?.Invoke(this, active);
            }
            
            if (active)
            {
                // The target and offset are updated before the visuals are shown.
                EnableHandSolver();
            }
            
            _isActive = active;
            _cursorVisuals.SetActive(active);
        }

        /// <summary>
        /// Checks whether the cursor target is in the scene and decides if the cursor should be visible.
        /// </summary>
        private void DecideVisibility()
        {
            if (_extendedOrbitalSolver.IsTransformTargetInScene)
                EnableCursor();
            else
                DisableCursor();
        }

        /// <summary>
        /// Checks the handedness of the MeasurementCursor and sets the cursor target accordingly.
        /// </summary>
        private void DecideHandCursorTarget()
        {
            var handedness = _solverHandler.CurrentTrackedHandedness;
            // Every handedness other than Left, including None, maps to HandRight.
            _cursorTarget = handedness == Handedness.Left ? MeasurementCursorTarget.HandLeft : MeasurementCursorTarget.HandRight;
        }

        #endregion

        /// <summary>
        /// Setter for handedness which determines how far the cursor will be from the target.
        /// </summary>
        /// <param name="handedness"> Target Handedness</param>
        public void SetHandedness(Handedness handedness)
        {
            _solverHandler.TrackedHandedness = handedness;
        }

        private void HandleHandSwitch(Handedness handedness)
        {
            // None is ignored, so losing a hand keeps the last target and offset.
            if (handedness == Handedness.None)
                return;
            
            EnableHandSolver();
        }
    }
}
