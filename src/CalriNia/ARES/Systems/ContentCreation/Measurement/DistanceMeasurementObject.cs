/*
 * Builds and maintains a two-point distance measurement: a start point and an end point joined by
 * one line segment with a length label. Creation calls AddStartPoint and then AddEndPoint. In
 * between, the end point follows a cursor transform through MRTK SolverHandler and Orbital
 * components, the label rides on that cursor, and SetPreviewVisible with ContinuousReRender
 * redraws every frame. AddEndPoint removes the solver, returns the label to the segment midpoint
 * and calls Init to finish. Stored and reported points are in MeasurementRoot-local coordinates.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class DistanceMeasurementObject : BaseMeasurementObject
    {
        [SerializeField] private ClickableMoveableMeasurementPart _startPointVisual;
        [SerializeField] private MoveableMeasurementPart _endPointVisual;
        [SerializeField] private MoveableMeasurementPart _line;
        [SerializeField] private TextMeshPro _distanceText;
        [SerializeField] private Transform _textAnchor;

        /// <summary>
        /// Transform the label follows: the cursor during creation and _textAnchor otherwise;
        /// ReRender falls back to _textAnchor when this is unset or destroyed.
        /// </summary>
        [SerializeField, Header("Debug")] private Transform _activeAnchor;

        /// <summary>
        /// Created on demand by AttachEndPointTo and destroyed by DetachEndPoint; once destroyed
        /// they test as null, so a later attach recreates them.
        /// </summary>
        [SerializeField] private SolverHandler _endPointSolverHandler;
        [SerializeField] private Orbital _endPointOrbitalSolver;

        public override List<GameObject> LineObjects => new List<GameObject>{_line.gameObject};
        public Transform StartPoint => _startPointVisual.gameObject.transform;
        public Transform EndPoint => _endPointVisual.gameObject.transform;
        /// <summary>
        /// Each set adds the handler to start-point clicks; Init removes it, so the start point
        /// cancels creation only until the measurement is completed.
        /// </summary>
        public override Action CancelMeasurementCreationAction
        {
            get => BaseCancelMeasurementCreationAction;
            set
            {
                _startPointVisual.OnPointerClickedAction += value;
                BaseCancelMeasurementCreationAction = value;
            }
        }

        /// <summary>
        /// Start and end are converted from world space to MeasurementRoot-local space; Middle and
        /// Id keep their defaults.
        /// </summary>
        public override void OnMeasurementsChanged()
        {
            var start = MeasurementRoot.InverseTransformPoint(_startPointVisual.transform.position);
            var end = MeasurementRoot.InverseTransformPoint(_endPointVisual.transform.position);

            var args = new MeasurementChangedArgs
            {
                TransformInfo = new TransformInfo(transform),
                Start = start,
                End = end
            };

            OnMeasurementsChanged(args);
        }

        /// <summary>
        /// Completes creation: stops per-frame redraw, draws once, shows every part, enables
        /// manipulation and removes the cancel handler from the start point.
        /// </summary>
        public virtual void Init()
        {
            ContinuousReRender = false;
            ReRender();
            SetVisible(true);
            EnableManipulation(true);
            _startPointVisual.OnPointerClickedAction -= CancelMeasurementCreationAction;
        }

        /// <summary>
        /// Restores a saved measurement. Init turns manipulation on, the saved IsInteractable flag
        /// then overrides it, and the saved local transform is applied last.
        /// </summary>
        public override void InitializeMeasurement(DistanceMeasurement measurement)
        {
            SetStartPointPosition(measurement.StartPoint);
            SetEndPointPosition(measurement.EndPoint);
            Init();
            EnableManipulation(measurement.IsInteractable);
            SetMeasurementObjectTransform(measurement.MeasurementObjectTransform);
        }

        private void SetMeasurementObjectTransform(TransformInfo transformInfo)
        {
            var actualTransform = transform;
            actualTransform.localPosition = transformInfo.LocalPosition;
            actualTransform.localRotation = transformInfo.LocalRotation;
            actualTransform.localScale = transformInfo.LocalScale;
        }

        public override void SetPreviewVisible(bool isVisible)
        {
            SetEndPointVisible(isVisible);
            SetLineVisible(isVisible);
            ContinuousReRender = isVisible;
        }

        protected virtual void SetVisible(bool visible)
        {
            SetStartPointVisible(visible);
            SetEndPointVisible(visible);
            SetLineVisible(visible);
            SetDeleteButtonVisible(visible);
        }

        private void SetStartPointPosition(Vector3 position)
        {
            _startPointVisual.transform.localPosition = position;
        }

        private void SetStartPointVisible(bool visible)
        {
            _startPointVisual.gameObject.SetActive(visible);
        }
        
        private void SetEndPointPosition(Vector3 position)
        {
            _endPointVisual.transform.localPosition = position;
        }

        private void SetEndPointVisible(bool visible)
        {
            _endPointVisual.gameObject.SetActive(visible);
        }

        /// <summary>
        /// The length label is shown and hidden together with the segment.
        /// </summary>
        private void SetLineVisible(bool visible)
        {
            _line.gameObject.SetActive(visible);
            _distanceText.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Makes the end point snap onto transformOverride using a SolverHandler with HandJoint
        /// tracking and that override, plus an Orbital with no lerp and no offset; existing
        /// components are reused. The label also moves onto the cursor, which triggers a redraw.
        /// </summary>
        private void AttachEndPointTo(Transform transformOverride)
        {
            if (!_endPointSolverHandler)
            {
                _endPointSolverHandler = _endPointVisual.gameObject.AddComponent<SolverHandler>();
                _endPointSolverHandler.TrackedTargetType =
                    Microsoft.MixedReality.Toolkit.Utilities.TrackedObjectType.HandJoint;
            }

            if (!_endPointOrbitalSolver)
            {
                _endPointOrbitalSolver = _endPointVisual.gameObject.AddComponent<Orbital>();
                _endPointOrbitalSolver.MoveLerpTime = 0;
                _endPointOrbitalSolver.RotateLerpTime = 0;
                _endPointOrbitalSolver.LocalOffset = Vector3.zero;
            }

            _endPointSolverHandler.TransformOverride = transformOverride;
            SetTextAnchor(transformOverride);
        }

        /// <summary>
        /// Unity defers the destruction to the end of the frame; the label returns to the midpoint
        /// anchor immediately.
        /// </summary>
        private void DetachEndPoint()
        {
            Destroy(_endPointOrbitalSolver);
            Destroy(_endPointSolverHandler);
            SetTextAnchor(_textAnchor);
        }

        /// <summary>
        /// Redraws immediately, so GetCurrentUnitsSystem must already be assigned.
        /// </summary>
        public void SetTextAnchor(Transform anchor)
        {
            _activeAnchor = anchor;
            ReRender();
        }

        /// <summary>
        /// Example: with start (0,0,0) and end (0,0,1), _textAnchor moves to (0,0.02,0.5). When it
        /// is the active anchor, the label goes to (0,0.04,0.5) and shows the world length 1 in the
        /// current unit system.
        /// </summary>
        public override void ReRender()
        {
            var start = _startPointVisual.transform.position;
            var end = _endPointVisual.transform.position;
            var lineTransform = _line.transform;

            UpdateLine(start, end, lineTransform);

            // Move text away from plane to prevent flickering, this does not affect the collider.
            var textOffset = Vector3.up * 0.02f;

            var vEndToStart = end - start;
            var middle = start + (vEndToStart / 2f);
            _textAnchor.position = middle + textOffset;

            // Covers the first redraw before any anchor is set, and a cursor anchor whose object
            // has been destroyed.
            if (!_activeAnchor)
            {
                _activeAnchor = _textAnchor;
            }

            _distanceText.transform.position = _activeAnchor.position + textOffset;
            var distanceValue = vEndToStart.magnitude;
            var distance = FloatUtilities.ToUnitString(distanceValue, "##0.##", GetCurrentUnitsSystem());
            _distanceText.text = distance;
        }

        /// <summary>
        /// Redraws so the length label is formatted again in the new unit system.
        /// </summary>
        public override void UpdateTextOnUnitSystemChanged()
        {
            ReRender();
        }

        /// <summary>
        /// Turns movement, bounding box and collider on or off together for both points and the
        /// segment.
        /// </summary>
        public override void EnableManipulation(bool enable)
        {
            _startPointVisual.Movable.enabled = enable;
            _startPointVisual.BoundingBox.enabled = enable;
            _startPointVisual.Collider.enabled = enable;

            _endPointVisual.Movable.enabled = enable;
            _endPointVisual.BoundingBox.enabled = enable;
            _endPointVisual.Collider.enabled = enable;

            _line.Movable.enabled = enable;
            _line.BoundingBox.enabled = enable;
            _line.Collider.enabled = enable;
        }

        /// <summary>
        /// Begins creation: stores the click in MeasurementRoot-local space, places both points
        /// there, shows the start point and makes the end follow the cursor.
        /// </summary>
        public override void AddStartPoint(Vector3 startPoint, Transform cursorTransform)
        {
            Measurement.StartPoint = MeasurementRoot.transform.InverseTransformPoint(startPoint);
            SetStartPointPosition(Measurement.StartPoint);
            SetEndPointPosition(Measurement.StartPoint);
            SetStartPointVisible(true);
            AttachEndPointTo(cursorTransform);
        }

        /// <summary>
        /// Fixes the end point in MeasurementRoot-local space, stops it following the cursor and
        /// finishes through Init.
        /// </summary>
        public override void AddEndPoint(Vector3 pointPosition)
        {
            Measurement.EndPoint = MeasurementRoot.transform.InverseTransformPoint(pointPosition);
            DetachEndPoint();

            SetEndPointPosition(Measurement.EndPoint);
            Init();
        }

        /// <summary>
        /// Expects at least two positions, start then end, in the points' local space; any further
        /// elements are ignored.
        /// </summary>
        public override void SetPointsOnRemoteManipulation(Vector3[] points)
        {
            var start = points[0];
            var end = points[1];

            SetStartPointPosition(start);
            SetEndPointPosition(end);
            ReRender();
            // Notify change to measurement manager to send change to the other users
            OnMeasurementsChanged();
        }
    }
}
