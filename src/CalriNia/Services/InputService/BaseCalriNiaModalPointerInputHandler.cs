/*
 * Adds single-source tracking, ray building and MRTK modal priority to the base pointer handler,
 * and raises InteractionPointerEventArgs in place of plain ones. The first accepted press from a
 * controller or hand pushes this object onto the modal stack and claims its source ID. Drags from
 * that source report the position and the delta since the previous drag, and its release clears
 * the claim and pops the stack. Subclasses supply GetRay, and any event whose ray cannot be built
 * is dropped after its state changes have already been applied.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.Services.InputService {
    public abstract class BaseCalriNiaModalPointerInputHandler : BaseCalriNiaPointerInputHandler, ICalriNiaModalPointerInputHandler {
        //Variables
        protected Vector3 _currentPointerPosition;
        protected bool _isListeningForInput;

        #region Abstract Methods
        /// <summary>
        /// Returns false when no ray can be produced for the pointer, and every caller then skips
        /// raising its event.
        /// </summary>
        protected abstract bool GetRay(IMixedRealityPointer pointer, out Ray ray);
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Accepts only pointers whose controller input source is a Controller or a Hand. A missing
        /// pointer, controller or input source counts as ignored, so later steps never walk a null
        /// chain.
        /// </summary>
        protected virtual bool IgnoreCallback(MixedRealityPointerEventData eventData) {
            if (eventData.Pointer == null || eventData.Pointer.Controller == null || eventData.Pointer.Controller.InputSource == null) {
                return true;
            }

            return !(eventData.Pointer.Controller.InputSource.SourceType == InputSourceType.Controller || eventData.Pointer.Controller.InputSource.SourceType == InputSourceType.Hand);
        }
        #endregion

        #region IMixedRealityPointerHandler Implementation
        public override void OnPointerDown(MixedRealityPointerEventData eventData) {
            _isPointerDown = true;

            // A second press while a source is tracked only sets the down flag, and the tracked
            // source keeps ownership.
            if (_currentSourceIDAssigned) {
                return;
            }

            // Pops on every press while no source is held, including ignored ones. Only an
            // accepted first press pushes again.
            WithdrawModalInputPriority();

            if(IgnoreCallback(eventData)) {
                return;
            }

            GiveModalInputPriority();

            // The source is claimed only after the filter, so an ignored press never blocks a
            // later valid one.
            _currentSourceID = eventData.SourceId;
            _currentSourceIDAssigned = true;

            if (GetRay(eventData.Pointer, out Ray ray)) {
                // Passes this pointer's position at the press.
                InvokePointerDownEvent(new InteractionPointerEventArgs(ray, eventData.Pointer.Position, Vector3.zero, eventData.SourceId));
            }
        }

        public override void OnPointerDragged(MixedRealityPointerEventData eventData) {
            // The delta is measured from the last drag of the tracked source. From (0,0,0) to (0.1,0,0),
            // the delta is (0.1,0,0).
            Vector3 delta = eventData.Pointer.Position - _currentPointerPosition;

            // Unlike the base class, drags here are not gated on the down flag; only the source ID
            // decides.
            if(_currentSourceID != eventData.SourceId) {
                return;
            }

            // Updated after the source filter, so drags from untracked sources do not move the
            // reference point.
            _currentPointerPosition = eventData.Pointer.Position;

            if (IgnoreCallback(eventData)) {
                return;
            }

            if (GetRay(eventData.Pointer, out Ray ray)) {
                InvokePointerDraggedEvent(new InteractionPointerEventArgs(ray, _currentPointerPosition, delta, eventData.SourceId));
            }
        }

        public override void OnPointerUp(MixedRealityPointerEventData eventData) {
            if(!_isPointerDown) {
                return;
            }

            if (_currentSourceID != eventData.SourceId) {
                return;
            }
            _isPointerDown = false;

            if (IgnoreCallback(eventData)) {
                return;
            }

            // The claim is released only for accepted sources and before the event, so a
            // subscriber reacting to the release finds the handler free for a new press.
            _currentSourceIDAssigned = false;
            if (GetRay(eventData.Pointer, out Ray ray)) {
                InvokePointerUpEvent(new InteractionPointerEventArgs(ray, _currentPointerPosition, Vector3.zero, eventData.SourceId));
            }

            // Pops after the event, so subscribers still run while modal priority is held.
            WithdrawModalInputPriority();
        }

        public override void OnPointerClicked(MixedRealityPointerEventData eventData) {
            if (IgnoreCallback(eventData)) {
                return;
            }

            if (GetRay(eventData.Pointer, out Ray ray)) {
                InvokePointerClickedEvent(new InteractionPointerEventArgs(ray, _currentPointerPosition, Vector3.zero, eventData.SourceId));
                // The MRTK event is marked used only when a ray was produced and the click was
                // raised.
                eventData.Use();
            }
        }
        #endregion

        #region Protected Methods
        protected void GiveModalInputPriority() {
            if (CoreServices.InputSystem != null) {
                CoreServices.InputSystem.PushModalInputHandler(this.gameObject);
            }
        }

        protected void WithdrawModalInputPriority() {
            if (CoreServices.InputSystem != null) {
                CoreServices.InputSystem.PopModalInputHandler();
            }
        }
        #endregion

    }
}
