using System.Collections;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Microsoft.MixedReality.Toolkit.Input;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Backend for the GUI Panel to create a <see cref="TapToPlace"/> behaviour.
    /// </summary>
    [RequireComponent(typeof(TapToPlaceHandler))]
    internal class TapToPlaceWidget : ARESManipulationWidget
    {
        /// <summary>
        /// The backend that is being manipulated.
        /// </summary>
        [SerializeField, Header("TapToPlace")]
        private TapToPlaceHandler _tapToPlaceHandler;

        [SerializeField]
        private TextMeshPro beginText;

        [SerializeField]
        private TextMeshPro endText;

        [SerializeField]
        private bool _endOnGlobalTap;

        /// <summary>
        /// Used until HandleRotateMode runs from AddWidget.
        /// </summary>
        private TapToPlaceRotation _rotationMode = TapToPlaceRotation.Upright;

        public override void AddWidget(ARESManipulationWidgetArgs args)
        {
            Initialize(args);
            HandleRotateMode(args.ManipulationModel.TapToPlaceRotation);
        }

        /// <summary>
        /// With _endOnGlobalTap off, clicks are ignored here, base handling included. Clicks on the
        /// widget's own children are ignored too, so pressing its own controls does not end
        /// placement. Ending runs before the base handler.
        /// </summary>
        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            if(!_endOnGlobalTap)
                return;
            
            if(IsChildGameObjectTargetedByPointer(eventData))
                return;
            
            EndManipulating();
            base.OnPointerClicked(eventData);
        }
        
        /// <summary>
        /// When the Widget becomes active or inactive, these restrictions ensure that errors in the manipulation prevent exceptions.
        /// </summary>
        /// <param name="manipulating"> True if the widget is currently being manipulated. False otherwise.</param>
        /// <param name="isActiveWidget"> True if the widget is now the active one.</param>
        /// <param name="referenceSpace"> Specific reference space that is enabled.</param>
        /// <param name="referencePosition"> Specific reference position that is enabled.</param>
        public override void SetManipulating(bool manipulating, bool isActiveWidget, ReferenceSpace referenceSpace,
            ReferencePosition referencePosition)
        {
            base.SetManipulating(manipulating, isActiveWidget, referenceSpace, referencePosition);

            // The begin text shows whenever nothing is being manipulated. The end text shows only
            // while manipulating and only on the active widget.
            beginText.gameObject.SetActive(!manipulating);
            endText.gameObject.SetActive(manipulating & isActiveWidget);
            // Nothing more happens for an inactive widget or when the handler is already in the
            // requested state. Repeated calls therefore do not re-orient the widget or reset the
            // ranges.
            if (!isActiveWidget || _tapToPlaceHandler.IsActive == manipulating)
                return;

            if (manipulating)
            {
                // Upright keeps only the y and w parts of the camera rotation, which is a turn
                // about the vertical axis. TrueZero uses the world identity rotation. Any other
                // mode keeps the full camera rotation.
                var rotation = _camera.transform.rotation;
                switch (_rotationMode)
                {
                    case TapToPlaceRotation.Upright:
                        rotation.x = rotation.z = 0;
                        break;
                    case TapToPlaceRotation.TrueZero:
                        rotation = Quaternion.identity;
                        break;
                }
                transform.rotation = rotation;
                // Measured before the handler is activated, so the ranges are based on where the
                // widget sits when placement begins.
                var distance = Vector3.Distance(this.transform.position, _camera.transform.position);
                _tapToPlaceHandler.OverwriteRanges(distance);
            }

            // Switched last, so orientation and ranges are already set when the handler becomes
            // active.
            _tapToPlaceHandler.IsActive = manipulating;
        }

        /// <summary>
        /// While idle, the widget keeps turning with the camera under the same mode rule used at
        /// start. During manipulation its rotation is not touched here.
        /// </summary>
        protected override void OnLateUpdate()
        {
            if (!IsManipulating)
            {
                var rotation = _camera.transform.rotation;
                switch (_rotationMode)
                {
                    case TapToPlaceRotation.Upright:
                        rotation.x = rotation.z = 0;
                        break;
                    case TapToPlaceRotation.TrueZero:
                        rotation = Quaternion.identity;
                        break;
                }
                transform.rotation = rotation;
            }
        }
        
        /// <summary>
        /// The handler is fetched only if none was assigned in the inspector. RequireComponent
        /// keeps one on the same object. It starts inactive and anchored to the head. Only
        /// SetManipulating activates it.
        /// </summary>
        protected override void Initialize(BaseManipulationWidgetArgs args)
        {
            base.Initialize(args);

            if (!_tapToPlaceHandler)
                _tapToPlaceHandler = GetComponent<TapToPlaceHandler>();

            _tapToPlaceHandler.HasManipulationPrivilege = true;
            _tapToPlaceHandler.IsActive = false;
            _tapToPlaceHandler.CurrentAnchor = Anchor.Head;
        }

        /// <summary>
        /// Performs behaviours required to start manipulaing.
        /// </summary>
        public void StartManipulating()
        {
            // Snapshot of the current transform, sent before the per-frame loop starts.
            var args = new ManipulationEventArgs()
            {
                Position = transform.position,
                Rotation = transform.rotation,
                Scale = transform.localScale
            };
            OnManipulationStarted(args);
            StartCoroutine(DuringManipulation());
        }

        /// <summary>
        /// Reports the transform every frame until EndManipulating stops all coroutines.
        /// </summary>
        private IEnumerator DuringManipulation()
        {
            while (true)
            {
                var args = new ManipulationEventArgs()
                {
                    Position = transform.position,
                    Rotation = transform.rotation,
                    Scale = transform.localScale
                };
                OnManipulating(args);
                yield return null;
            }
        }

        /// <summary>
        /// Performs behaviours required to end manipulating.
        /// </summary>
        public void EndManipulating()
        {
            // The loop is stopped before the ended event, so no update follows it.
            StopAllCoroutines();
            OnManipulationEnded();
        }

        /// <summary>
        /// Overwrites reference directions for <see cref="TapToPlaceHandler"/> via <see cref="TapToPlaceRotation"/>.
        /// </summary>
        /// <param name="rotationMode"> The desired rotation mode to be set by the widget.</param>
        public void HandleRotateMode(TapToPlaceRotation rotationMode)
        {
            // Kept for OnLateUpdate and SetManipulating, and also handed to the handler so its
            // reference directions match.
            _rotationMode = rotationMode;
            
            _tapToPlaceHandler.OverwriteAllReferenceDirections(rotationMode);
        }
    }
}
