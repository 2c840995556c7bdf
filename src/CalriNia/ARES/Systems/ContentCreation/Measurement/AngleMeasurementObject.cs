/*
 * Builds and maintains an interactive three-point angle measurement: a start point, a middle point
 * at the vertex and an end point, joined by two line segments. The angle is shown on both sides of
 * the vertex as text and as a filled arc. Creation calls AddStartPoint, AddMiddlePoint and
 * AddEndPoint in that order. Until they are placed, the middle and end points follow a cursor
 * transform through MRTK SolverHandler and Orbital components, and SetPreviewVisible with
 * ContinuousReRender redraws every frame. ReRender rebuilds the plane through the three points,
 * which CalculateAngle and UpdateAngleFiller read; CalculateAngle also stores the signed angle
 * that CalculateAngleMiddleVector reads, so these calls must keep that order.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class AngleMeasurementObject : BaseMeasurementObject
    {
        /// <summary>
        /// Start point whose click cancels creation (see CancelMeasurementCreationAction) until
        /// Init unsubscribes that handler.
        /// </summary>
        [SerializeField] protected ClickableMoveableMeasurementPart _startPointVisual;
        [SerializeField] protected MoveableMeasurementPart _middlePointVisual;
        [SerializeField] protected MoveableMeasurementPart _endPointVisual;
        [SerializeField] private MoveableMeasurementPart _lineStartMiddle;
        [SerializeField] private MoveableMeasurementPart _lineMiddleEnd;
        [SerializeField] private TextMeshPro _clockwiseAngleText;
        [SerializeField] private TextMeshPro _antiClockwiseAngleText;
        [SerializeField] private Transform _clockwiseAngleTextAnchor;
        [SerializeField] private Transform _antiClockwiseAngleTextAnchor;
        /// <summary>
        /// World distance from the vertex to each angle label along the bisector of its side;
        /// default 0.06.
        /// </summary>
        [SerializeField] protected float _angleTextOffset = 0.06f;
        /// <summary>
        /// Arc showing the clockwise angle; UpdateAngleFiller places it at the vertex and turns it
        /// to the measurement plane.
        /// </summary>
        [SerializeField] private UnityCanvasAngleFiller _angleFiller;

        /// <summary>
        /// Created on demand by AttachPointTo while the middle point follows the cursor and
        /// destroyed by DetachMiddlePoint; once destroyed it tests as null, so a later attach
        /// recreates it.
        /// </summary>
        private SolverHandler _middlePointSolverHandler;
        private Orbital _middlePointOrbitalSolver;

        private SolverHandler _endPointSolverHandler;
        private Orbital _endPointOrbitalSolver;

        /// <summary>
        /// Written by CalculateAngle and read by CalculateAngleMiddleVector, so ReRender must
        /// compute the angle before the label directions.
        /// </summary>
        private float _signedAngle;
        /// <summary>
        /// Plane through middle, start and end, rebuilt at the start of each ReRender; its normal
        /// orients the signed angle and the arc.
        /// </summary>
        private Plane _measurementPlane;

        /// <summary>
        /// Direct cast of the base measurement; throws InvalidCastException if Measurement is not
        /// an AngleMeasurement.
        /// </summary>
        public AngleMeasurement AngleMeasurement => (AngleMeasurement)Measurement;

        /// <summary>
        /// Each set both stores the handler and adds it to the start point's click callback; Init
        /// removes the stored handler, so clicking the start point cancels only while the
        /// measurement is being created.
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
        /// Builds a new list on every read, with the middle-to-end segment first.
        /// </summary>
        public override List<GameObject> LineObjects => new List<GameObject>
        {
            _lineMiddleEnd.gameObject, _lineStartMiddle.gameObject
        };

        public Transform StartPoint => _startPointVisual.gameObject.transform;
        public Transform MiddlePoint => _middlePointVisual.gameObject.transform;
        public Transform EndPoint => _endPointVisual.gameObject.transform;

        /// <summary>
        /// Reports the current points converted from world space into MeasurementRoot-local space,
        /// together with this object's transform; Id is left unset here.
        /// </summary>
        public override void OnMeasurementsChanged()
        {
            var start = MeasurementRoot.InverseTransformPoint(_startPointVisual.transform.position);
            var middle = MeasurementRoot.InverseTransformPoint(_middlePointVisual.transform.position);
            var end = MeasurementRoot.InverseTransformPoint(_endPointVisual.transform.position);

            var args = new MeasurementChangedArgs
            {
                TransformInfo = new TransformInfo(transform),
                Start = start,
                End = end,
                Middle = middle
            };

            OnMeasurementsChanged(args);
        }

        /// <summary>
        /// Finishes creation: stops per-frame redraw, draws once, shows every part, enables
        /// manipulation and removes the cancel handler from the start point.
        /// </summary>
        private void Init()
        {
            ContinuousReRender = false;
            ReRender();
            SetVisible(true);
            EnableManipulation(true);
            _startPointVisual.OnPointerClickedAction -= CancelMeasurementCreationAction;
        }

        /// <summary>
        /// Restores a saved measurement, which must be an AngleMeasurement because the as-cast
        /// result is dereferenced. Init turns manipulation on, the saved IsInteractable flag then
        /// overrides it, and the saved local transform is applied last.
        /// </summary>
        public override void InitializeMeasurement(DistanceMeasurement measurement)
        {
            SetStartPointPosition(measurement.StartPoint);
            var angleMeasurement = measurement as AngleMeasurement;
            SetMiddlePointPosition(angleMeasurement.MiddlePoint);
            SetEndPointPosition(measurement.EndPoint);
            Init();
            EnableManipulation(measurement.IsInteractable);
            SetIndicatorVisible(true);
            SetLabelVisible(true);
            SetMeasurementObjectTransform(measurement.MeasurementObjectTransform);
        }

        private void SetMeasurementObjectTransform(TransformInfo transformInfo)
        {
            var thisTransform = transform;
            thisTransform.localPosition = transformInfo.LocalPosition;
            thisTransform.localRotation = transformInfo.LocalRotation;
            thisTransform.localScale = transformInfo.LocalScale;
        }

        /// <summary>
        /// Shows or hides the cursor-following parts during creation and switches per-frame redraw;
        /// the arc is touched only after HasMiddlePoint is set, since until then middle and end
        /// follow the same cursor.
        /// </summary>
        public override void SetPreviewVisible(bool isVisible)
        {
            SetMiddlePointVisible(isVisible);
            SetEndPointVisible(isVisible);
            SetLineVisible(isVisible);
            ContinuousReRender = isVisible;
            if (Measurement.HasMiddlePoint)
            {
                SetIndicatorVisible(isVisible);
            }
        }

        /// <summary>
        /// Used by Init; unlike SetPreviewVisible it also covers the start point and the delete
        /// button, and it leaves labels and arc alone.
        /// </summary>
        private void SetVisible(bool visible)
        {
            SetStartPointVisible(visible);
            SetMiddlePointVisible(visible);
            SetEndPointVisible(visible);
            SetLineVisible(visible);
            SetDeleteButtonVisible(visible);
        }

        protected virtual void SetStartPointVisible(bool visible)
        {
            _startPointVisual.gameObject.SetActive(visible);
        }

        private void SetMiddlePointVisible(bool visible)
        {
            _middlePointVisual.gameObject.SetActive(visible);
        }

        private void SetEndPointVisible(bool visible)
        {
            _endPointVisual.gameObject.SetActive(visible);
        }

        private void SetLineVisible(bool visible)
        {
            _lineStartMiddle.gameObject.SetActive(visible);
            _lineMiddleEnd.gameObject.SetActive(visible);
        }

        private void SetLabelVisible(bool visible)
        {
            _clockwiseAngleText.gameObject.SetActive(visible);
            _antiClockwiseAngleText.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Sets the position in the visual's parent space; callers pass the stored
        /// MeasurementRoot-local values or remotely received points.
        /// </summary>
        private void SetStartPointPosition(Vector3 position)
        {
            _startPointVisual.transform.localPosition = position;
        }

        private void SetMiddlePointPosition(Vector3 position)
        {
            _middlePointVisual.transform.localPosition = position;
        }

        private void SetEndPointPosition(Vector3 position)
        {
            _endPointVisual.transform.localPosition = position;
        }

        protected virtual void SetIndicatorVisible(bool value)
        {
            _angleFiller.SetActive(value);
        }

        private void AttachEndPointTo(Transform transformOverride)
        {
            AttachPointTo(PointType.End, ref _endPointOrbitalSolver, ref _endPointSolverHandler, transformOverride);
        }

        private void DetachEndPoint()
        {
            DetachPoint(_endPointOrbitalSolver, _endPointSolverHandler);
        }

        private void AttachMiddlePointTo(Transform transformOverride)
        {
            AttachPointTo(PointType.Middle, ref _middlePointOrbitalSolver, ref _middlePointSolverHandler,
                transformOverride);
        }

        private void DetachMiddlePoint()
        {
            DetachPoint(_middlePointOrbitalSolver, _middlePointSolverHandler);
        }

        /// <summary>
        /// Makes the middle or end visual follow transformOverride: adds a SolverHandler with
        /// CustomOverride tracking and an Orbital with zero lerp times and zero offset, so the
        /// point snaps onto the target without smoothing. Components already present are reused and
        /// only the target changes; the ref parameters write new components back to the caller's
        /// fields.
        /// </summary>
        private void AttachPointTo(PointType type, ref Orbital orbitalSolver, ref SolverHandler pointSolverHandler,
            Transform transformOverride)
        {
            var point = type == PointType.Middle ? _middlePointVisual : _endPointVisual;

            if (!pointSolverHandler)
            {
                pointSolverHandler = point.gameObject.AddComponent<SolverHandler>();
                pointSolverHandler.TrackedTargetType = Microsoft.MixedReality.Toolkit.Utilities.TrackedObjectType.CustomOverride;
            }

            if (!orbitalSolver)
            {
                orbitalSolver = point.gameObject.AddComponent<Orbital>();
                orbitalSolver.MoveLerpTime = 0;
                orbitalSolver.RotateLerpTime = 0;
                orbitalSolver.LocalOffset = Vector3.zero;
            }

            pointSolverHandler.TransformOverride = transformOverride;
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame; after that the fields test as null, which
        /// lets AttachPointTo rebuild them later.
        /// </summary>
        private void DetachPoint(Orbital pointSolver, SolverHandler pointSolverHandler)
        {
            Destroy(pointSolver);
            Destroy(pointSolverHandler);
        }

        public override void ReRender()
        {
            var startPoint = _startPointVisual.transform.position;
            var middlePoint = _middlePointVisual.transform.position;
            var endPoint = _endPointVisual.transform.position;

            // Unity's three-point plane uses the normalised cross(start - middle, end - middle) as
            // its normal, so the normal depends on the argument order.
            _measurementPlane = new Plane(middlePoint, startPoint, endPoint);

            UpdateLine(startPoint, middlePoint, _lineStartMiddle.transform);
            UpdateLine(middlePoint, endPoint, _lineMiddleEnd.transform);

            // Example: a signed angle of 90 gives a clockwise value of 90 and an anticlockwise
            // value of 270; the two labels always add up to 360.
            var clockwiseAngle = CalculateAngle(true);
            var antiClockwiseAngle = 360 - clockwiseAngle;

            var middleVectorClockwise = CalculateAngleMiddleVector(true);
            var middleVectorAntiClockwise = CalculateAngleMiddleVector(false);

            // Shows at most one decimal place: 270 becomes "270 °" and 123.46 becomes "123.5 °".
            _clockwiseAngleText.text = clockwiseAngle.ToString("##0.# °");
            _antiClockwiseAngleText.text = antiClockwiseAngle.ToString("##0.# °");

            // Each anchor sits _angleTextOffset from the vertex along its side's bisector; for
            // opposite arms the bisector sum is zero, so the label lands on the vertex.
            _clockwiseAngleTextAnchor.position = middlePoint +
                                                 middleVectorClockwise.normalized * _angleTextOffset;
            _antiClockwiseAngleTextAnchor.position = middlePoint +
                                                     middleVectorAntiClockwise.normalized * _angleTextOffset;

            _clockwiseAngleText.transform.position = _clockwiseAngleTextAnchor.position;
            _antiClockwiseAngleText.transform.position = _antiClockwiseAngleTextAnchor.position;

            UpdateAngleFiller(clockwiseAngle);
        }
        
        /// <summary>
        /// The angle text uses no unit formatting, so a full redraw is all that is needed.
        /// </summary>
        public override void UpdateTextOnUnitSystemChanged()
        {
            ReRender();
        }

        /// <summary>
        /// Returns a value from 0 to 360 and stores _signedAngle as a side effect. The signed angle
        /// runs from the middle-to-start arm to the middle-to-end arm about the plane normal. The
        /// clockwise value keeps non-negative results and wraps negative ones (-30 gives 330); the
        /// other value mirrors this (-30 gives 30, 30 gives 330).
        /// </summary>
        private float CalculateAngle(bool clockwiseAngle)
        {
            var mPos = _middlePointVisual.transform.position;
            var vMiddleToStart = _startPointVisual.transform.position - mPos;
            var vMiddleToEnd = _endPointVisual.transform.position - mPos;

            _signedAngle = Vector3.SignedAngle(vMiddleToStart, vMiddleToEnd, _measurementPlane.normal);


            if (clockwiseAngle)
            {
                if (_signedAngle >= 0) return _signedAngle;
                return 360 + _signedAngle;
            }

            if (_signedAngle <= 0) return -_signedAngle;
            return 360 - _signedAngle;
        }

        /// <summary>
        /// Adds the unit arm vectors to get the bisector (arms along +x and +y give (1,1,0)). The
        /// sign of _signedAngle from the preceding CalculateAngle decides which label gets the
        /// bisector and which gets its reverse, so the two labels sit on opposite sides of the
        /// vertex.
        /// </summary>
        private Vector3 CalculateAngleMiddleVector(bool clockwiseAngle)
        {
            var mPos = _middlePointVisual.transform.position;
            var vMiddleToStart = _startPointVisual.transform.position - mPos;
            var vMiddleToEnd = _endPointVisual.transform.position - mPos;
            var middleVector = vMiddleToStart.normalized + vMiddleToEnd.normalized;

            if (clockwiseAngle)
            {
                if (_signedAngle >= 0) return middleVector;
                return -1 * middleVector;
            }

            if (_signedAngle >= 0) return -1f * middleVector;
            return middleVector;
        }

        /// <summary>
        /// Fills the arc to the clockwise angle at the vertex, facing the reversed plane normal and
        /// starting along the middle-to-start arm.
        /// </summary>
        private void UpdateAngleFiller(float clockwiseAngle)
        {
            var mPos = _middlePointVisual.transform.position;
            var vMiddleToStart = _startPointVisual.transform.position - mPos;
            _angleFiller.SetFillerDegree(clockwiseAngle);
            _angleFiller.SetPosition(mPos);
            _angleFiller.AlignFillerPlaneToMeasurementPlane(_measurementPlane.normal * -1f);
            _angleFiller.AlignFillerToTargetMeasurementArm(vMiddleToStart);
        }
        
        /// <summary>
        /// Turns movement, bounding box and collider on or off together for all three points and
        /// both segments.
        /// </summary>
        public override void EnableManipulation(bool enable)
        {
            _startPointVisual.Movable.enabled = enable;
            _startPointVisual.BoundingBox.enabled = enable;
            _startPointVisual.Collider.enabled = enable;

            _middlePointVisual.Movable.enabled = enable;
            _middlePointVisual.BoundingBox.enabled = enable;
            _middlePointVisual.Collider.enabled = enable;

            _endPointVisual.Movable.enabled = enable;
            _endPointVisual.BoundingBox.enabled = enable;
            _endPointVisual.Collider.enabled = enable;

            _lineStartMiddle.Movable.enabled = enable;
            _lineStartMiddle.BoundingBox.enabled = enable;
            _lineStartMiddle.Collider.enabled = enable;

            _lineMiddleEnd.Movable.enabled = enable;
            _lineMiddleEnd.BoundingBox.enabled = enable;
            _lineMiddleEnd.Collider.enabled = enable;
        }

        /// <summary>
        /// Begins creation: stores the click in MeasurementRoot-local space, stacks all three
        /// visuals on it and makes middle and end follow the cursor.
        /// </summary>
        public override void AddStartPoint(Vector3 startPoint, Transform cursorTransform)
        {
            Measurement.StartPoint = MeasurementRoot.transform.InverseTransformPoint(startPoint);
            Measurement.HasStartPoint = true;

            SetStartPointPosition(Measurement.StartPoint);
            SetMiddlePointPosition(Measurement.StartPoint);
            SetEndPointPosition(Measurement.StartPoint);

            SetStartPointVisible(true);

            AttachMiddlePointTo(cursorTransform);
            AttachEndPointTo(cursorTransform);
        }

        /// <summary>
        /// Second creation step: fixes the vertex, stops it following the cursor and moves the end
        /// onto the vertex while the end still follows the cursor. It then shows labels and arc.
        /// HasMiddlePoint is set last, and SetPreviewVisible reads it to decide whether to show the
        /// arc.
        /// </summary>
        public void AddMiddlePoint(Vector3 middlePoint)
        {
            AngleMeasurement.MiddlePoint = MeasurementRoot.transform.InverseTransformPoint(middlePoint);

            DetachMiddlePoint();

            SetMiddlePointPosition(AngleMeasurement.MiddlePoint);
            SetEndPointPosition(AngleMeasurement.MiddlePoint);
            SetMiddlePointVisible(true);
            SetLabelVisible(true);
            SetIndicatorVisible(true);

            AngleMeasurement.HasMiddlePoint = true;
        }

        /// <summary>
        /// Last creation step: fixes the end point in MeasurementRoot-local space, stops it
        /// following the cursor and hands over to Init.
        /// </summary>
        public override void AddEndPoint(Vector3 pointPosition)
        {
            Measurement.EndPoint = MeasurementRoot.transform.InverseTransformPoint(pointPosition);
            DetachEndPoint();

            SetEndPointPosition(Measurement.EndPoint);
            Init();
        }

        /// <summary>
        /// Expects at least three positions ordered start, middle, end, in the points' local space;
        /// a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public override void SetPointsOnRemoteManipulation(Vector3[] points)
        {
            var start = points[0];
            var middle = points[1];
            var end = points[2];

            SetStartPointPosition(start);
            SetMiddlePointPosition(middle);
            SetEndPointPosition(end);
            ReRender();
            // Notify change to measurement manager to send change to the other users
            OnMeasurementsChanged();
        }
    }
}
