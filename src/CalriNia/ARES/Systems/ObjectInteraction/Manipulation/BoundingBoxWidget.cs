/*
 * Positions and sizes a box widget around the objects in a ManipulationModel and relays its grab
 * as manipulation events. UpdateWidget records which inputs changed and picks an origin transform:
 * the app world, a suggested common parent or the single object. CalculateBounds merges the
 * objects' bounds in that origin's unrotated frame, places and sizes the widget there and resizes
 * the handles, and it returns early when no input changed. StartManipulation and EndManipulation
 * bracket a grab and report the pose every frame in between, while Dynamic bounds hand sizing of
 * the rig to OnLateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;
using Bounds = UnityEngine.Bounds;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal class BoundingBoxWidget : ARESManipulationWidget
    {
        [SerializeField]
        private CalriNiaBoundingBox _boundingBox;

        [SerializeField]
        private BoundingBoxToolType _toolType;

        /// <summary>
        /// On only for Dynamic bounds; it makes OnLateUpdate rebuild the rig every frame.
        /// </summary>
        [SerializeField]
        private bool _updateScales;

        [SerializeField]
        private float relativeEdgeRadius = 0.005f;

        [SerializeField]
        private float relativeScaleHandleSize = 0.2f;

        [SerializeField]
        private float relativeRotationHandleSize = 0.2f;

        /// <summary>
        /// Counts overlapping StartManipulation calls; the end event is raised only when it drops
        /// back to zero.
        /// </summary>
        private int _currentOccupyingManipulation;
        private List<ManipulationObjectInformation> _manipulatedObjects;
        private ICalriNiaSelectionService _selectionService;

        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;
        private Transform _appWorld => _appWorldService.AppWorldTransform;

        private ManipulationModel _state;

        /// <summary>
        /// Snapshot of the last inputs to CalculateBounds; when all of them match, the bounds
        /// recalculation is skipped.
        /// </summary>
        private List<int> _lastInstanceIDs = new List<int>();
        private Vector3 _lastScale = Vector3.zero;
        private Vector3 _lastPosition = Vector3.zero;
        private Vector3 _lastLocalPosition = Vector3.zero;
        private bool _sameOrigin;
        private bool _sameManipulatedObjects;
        private bool _sameReferenceSpace;
        private bool _sameBoundsType;
        private Transform _lastOrigin;
        private string _lastReferenceSpace;
        private string _lastBoundsType;

        protected override void OnLateUpdate()
        {
            if (!_updateScales)
            {
                return;
            }

            // Edge and handle sizes are relative and multiplied by the smallest absolute scale
            // axis, so a thin box gets thin handles; e.g. scale (2, 0.5, -3) gives 0.5 and an edge
            // radius of 0.0025.
            var minScale = GetSmallestScaleComponent();

            _boundingBox.UpdateRig(relativeEdgeRadius * minScale, relativeScaleHandleSize * minScale, relativeRotationHandleSize * minScale);
        }

        protected override void Initialize(BaseManipulationWidgetArgs args)
        {
            base.Initialize(args);
            FetchComponents();
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
            // For tool types other than BoundingBox, UpdateWidget never sets the bounds-type and
            // reference-space flags, so they stay false and CalculateBounds always recomputes.
            _sameOrigin = false;
            _sameManipulatedObjects = false;
            _sameReferenceSpace = false;
            _sameBoundsType = false;
        }

        /// <summary>
        /// Initialization and recalculation method called by all objects that are controlling this widget, as is.
        /// </summary>
        public override void AddWidget(ARESManipulationWidgetArgs args)
        {
            // Every AddWidget re-initializes before updating, which also clears the change flags.
            Initialize(args);
            UpdateWidget(args.ManipulationModel);
        }


        private float GetSmallestScaleComponent()
        {
            var scale = transform.localScale;
            float[] scaleComponents =
            {
                Mathf.Abs(scale.x),
                Mathf.Abs(scale.y),
                Mathf.Abs(scale.z)
            };

            return scaleComponents.Min();
        }

        [ContextMenu("FetchComponents")]
        private void FetchComponents()
        {
            if (!_boundingBox)
            {
                _boundingBox = GetComponent<CalriNiaBoundingBox>();
            }
        }

        public void StartManipulation()
        {
            ManipulationEventArgs args = new ManipulationEventArgs()
            {
                Position = transform.position, 
                Rotation = transform.rotation, 
                Scale = transform.localScale
            };
            // Each call starts its own DuringManipulation coroutine; all of them run until
            // EndManipulation brings the counter back to zero.
            _currentOccupyingManipulation++;
            OnManipulationStarted(args);
            StartCoroutine(DuringManipulation());
        }

        private IEnumerator DuringManipulation()
        {
            // Reports the current pose every frame until StopAllCoroutines in EndManipulation ends
            // it.
            while (true)
            {
                ManipulationEventArgs args = new ManipulationEventArgs
                {
                    Position = transform.position,
                    Rotation = transform.rotation,
                    Scale = transform.localScale
                };

                OnManipulating(args);
                yield return null;
            }
        }

        public void EndManipulation()
        {
            _currentOccupyingManipulation--;
            if (_currentOccupyingManipulation == 0)
            {
                StopAllCoroutines();
                OnManipulationEnded();

                // Handles are resized once the grab ends so they match the scale the box was
                // dragged to.
                if (_toolType == BoundingBoxToolType.BoundingBox)
                {
                    var minScale = GetSmallestScaleComponent();
                    _boundingBox.UpdateHandle(relativeScaleHandleSize * minScale, relativeRotationHandleSize * minScale);
                }
            }
        }

        /// <inheritdoc />
        public override void UpdateWidget(ManipulationModel state)
        {
            _state = state;

            if (_toolType == BoundingBoxToolType.BoundingBox)
            {
                // Bounds type and reference space are compared as strings to detect a change since
                // the previous update; the flags feed the early return in CalculateBounds.
                if (_lastBoundsType != state.BoundsType.ToString())
                {
                    _lastBoundsType = state.BoundsType.ToString();
                    _sameBoundsType = false;
                }
                else
                {
                    _sameBoundsType = true;
                }

                if (_lastReferenceSpace != state.ReferenceSpace.ToString())
                {
                    _lastReferenceSpace = state.ReferenceSpace.ToString();
                    _sameReferenceSpace = false;
                }
                else
                {
                    _sameReferenceSpace = true;
                }

                // Dynamic bounds return here, skipping the object list, the bounds work, the
                // enabled state of the box and the static rig update; OnLateUpdate takes over
                // sizing.
                if (state.BoundsType == BoundsType.Dynamic)
                {
                    _scaleByDistance = true;
                    _updateScales = true;
                    return;
                }

                _scaleByDistance = false;
                _updateScales = false;
            }

            _manipulatedObjects = state.ObjectsToManipulate;

            List<int> newInstanceIDs = new List<int>();
            foreach (var objectToManipulate in _manipulatedObjects)
                newInstanceIDs.Add(objectToManipulate.Transform.GetInstanceID());

            // Compared by set difference in both directions, so order and duplicate entries do not
            // count as a change.
            if (_lastInstanceIDs.Except(newInstanceIDs).Any() || newInstanceIDs.Except(_lastInstanceIDs).Any())
            {
                _lastInstanceIDs = newInstanceIDs;
                _sameManipulatedObjects = false;
            }
            else
            {
                _sameManipulatedObjects = true;
            }

            if (_manipulatedObjects.Count() > 1)
            {
                var models = new List<Transform>();
                var modelNodes = new List<Transform>();
                foreach (var manipulationInformation in _manipulatedObjects)
                {
                    models.Add(manipulationInformation.Transform);
                    modelNodes.Add(manipulationInformation.Root);
                }

                // Objects under different roots are boxed relative to the app world; objects
                // sharing a root ask the selection service for a common parent, whose result
                // arrives in OnGetSmartParent.
                if (modelNodes.Distinct().Count() > 1)
                {
                    CalculateBounds(_appWorld);
                }
                else
                {
                    _selectionService.GetSmartParentSuggestion
                        (models, 0.51f, OnGetSmartParent);
                }
            }
            else
            {
                // A single object uses its own transform as origin.
                CalculateBounds(_manipulatedObjects[0].Transform);
            }

            if (_boundingBox != null)
            {
                _boundingBox.enabled = state.IsBoundingActive;
            }

            // Static bounds rebuild the rig once here instead of every frame.
            if (state.BoundsType == BoundsType.Static)
            {
                BoundingBoxUpdateRig();
            }
        }

        private void OnGetSmartParent(object sender, SelectionSmartSuggestionResultEventArgs e)
        {
            // Without a suggested parent, the app world is used as origin.
            var origin = e.Result != null ? e.Result.ModelNode : _appWorld;
            
            CalculateBounds(origin);
        }

        private void CalculateBounds(Transform origin)
        {
            if (_lastOrigin != origin)
            {
                _lastOrigin = origin;
                _sameOrigin = false;
            }
            else
            {
                _sameOrigin = true;
            }

            // Clamping before the check keeps it consistent with _lastScale, which is stored after
            // clamping.
            CheckBoundsMinScale();
            if (_sameOrigin && _sameManipulatedObjects && _sameReferenceSpace &&
                _sameBoundsType && _lastScale == transform.localScale && _lastPosition == origin.position &&
                _lastLocalPosition == origin.localPosition)
                return;

            // Reset local rotation, because grid boxes are currently not supporting rotations themselves
            var lastOriginRotation = origin.rotation;
            origin.rotation = Quaternion.identity;

            // With origin unrotated, the axis-aligned bounds of each object line up with origin's
            // axes; objects that return no bounds are skipped.
            Bounds? totalBounds = null;

            foreach (var manipulationObjectInformation in _manipulatedObjects)
            {
                var bounds = manipulationObjectInformation.Bounds();
                if (bounds.HasValue)
                {
                    if (totalBounds.HasValue)
                    {
                        Bounds expandedBounds = totalBounds.Value;
                        expandedBounds.Encapsulate(bounds.Value);
                        totalBounds = expandedBounds;
                    }
                    else
                    {
                        totalBounds = bounds.Value;
                    }
                }
            }

            // If no object returned bounds, this is the default zero-size box centred at the world
            // origin.
            var exactBounds = totalBounds.GetValueOrDefault();

            var parent = transform.parent;
            // Parenting to origin first makes the rotation below relative to it; SetParent keeps
            // the world pose on each reparent.
            transform.SetParent(origin);
            transform.position = exactBounds.center;

            // In AppWorld space with distance scaling the widget is detached before origin's
            // rotation is restored, so it keeps the app world rotation; otherwise local identity
            // is set under origin and origin is rotated back first, so the widget turns with
            // origin and keeps that orientation after detaching.
            if (_state.ReferenceSpace == ReferenceSpace.AppWorld && _scaleByDistance)
            {
                transform.SetParent(parent);
                transform.rotation = _appWorld.rotation;
                origin.rotation = lastOriginRotation;
            }
            else
            {
                transform.localRotation = Quaternion.identity;
                origin.rotation = lastOriginRotation;
                transform.SetParent(parent);
            }

            // With distance scaling the scale is left unchanged; otherwise the box takes the size
            // of the combined bounds.
            if (_scaleByDistance == false)
            {
                transform.localScale = exactBounds.size;
            }

            CheckBoundsMinScale();

            // Stored after the final clamp so the next call can recognise an update that changes
            // nothing.
            _lastScale = transform.localScale;
            _lastPosition = origin.position;
            _lastLocalPosition = origin.localPosition;

            if (_toolType != BoundingBoxToolType.BoundingBox)
                return;

            var minScale = GetSmallestScaleComponent();
            _boundingBox.UpdateHandle(relativeScaleHandleSize * minScale, relativeRotationHandleSize * minScale);
        }

        private void CheckBoundsMinScale()
        {
            // A _minScale of zero or less turns clamping off.
            if (_minScale <= 0f)
                return;

            // get the needed min scale that should be an absolute value
            float X = transform.localScale.x < _minScale ? _minScale : transform.localScale.x;
            float Y = transform.localScale.y < _minScale ? _minScale : transform.localScale.y;
            float Z = transform.localScale.z < _minScale ? _minScale : transform.localScale.z;
            // Example: _minScale 0.05 and scale (0.02, 1, 0.3) become (0.05, 1, 0.3).
            transform.localScale = new Vector3(X, Y, Z);
        }

        protected override void ResetTransforms(ReferenceSpace referenceSpace, ReferencePosition referencePosition)
        {
            // Forwards the reset only when dynamic scaling is on in AppWorld space, and then
            // always with ReferenceSpace.AppWorld; any other call leaves the transforms as they
            // are.
            if (_updateScales && _state.ReferenceSpace == ReferenceSpace.AppWorld)
            {
                base.ResetTransforms(ReferenceSpace.AppWorld, referencePosition);
            }
        }

        private void BoundingBoxUpdateRig()
        {
            var minScale = GetSmallestScaleComponent();

            _boundingBox.UpdateRig(relativeEdgeRadius * minScale, relativeScaleHandleSize * minScale,
                relativeRotationHandleSize * minScale);
        }
    }
}
