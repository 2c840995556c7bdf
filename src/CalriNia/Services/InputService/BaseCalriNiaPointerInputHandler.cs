/*
 * Turns MRTK pointer callbacks into four application-level events that carry only the source ID,
 * following one source at a time. The first press claims its source ID, and drags and releases
 * from other sources are ignored until that source's release frees the claim. The down flag and
 * the claim are protected, so subclasses such as the modal handler reuse the same bookkeeping and
 * invoke helpers.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.Services.InputService {
    /// <summary>
    /// intermediate component that exposes MRTK pointer events as a event system that can be used at the application level
    /// </summary>
    public abstract class BaseCalriNiaPointerInputHandler : BaseCalnoDexMediator, ICalriNiaPointerInputHandler {
        /// <summary>
        /// _currentSourceID is meaningful only while _currentSourceIDAssigned is true, and it keeps
        /// its last value after release.
        /// </summary>
        protected uint _currentSourceID;
        protected bool _currentSourceIDAssigned;
        protected bool _isPointerDown;
        #region ICalriNiaPointerInputHandler Implementation
        public event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerDownEvent;
        /// <summary>
        /// Drag notifications go out through OnPositionUpdateEvent; there is no separate dragged
        /// event.
        /// </summary>
        public event CalriNiaPointerEventHandler<PointerEventArgs> OnPositionUpdateEvent;
        public event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerUpEvent;
        public event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerClickedEvent;
        #endregion

        #region IMixedRealityPointerHandler Implementation
        public virtual void OnPointerDown(MixedRealityPointerEventData eventData) {
            _isPointerDown = true;
            // Sets the down flag for any press, but only an unclaimed handler records the source
            // and raises the event. For example, pressing source 5 and then source 7 leaves 5
            // tracked and raises the event once.
            if (_currentSourceIDAssigned) {
                return;
            }

            _currentSourceID = eventData.SourceId;
            _currentSourceIDAssigned = true;
            InvokePointerDownEvent(new PointerEventArgs(eventData.SourceId));
        }

        public virtual void OnPointerDragged(MixedRealityPointerEventData eventData) {
            // A drag needs both the pressed state and the tracked source.
            if(!_isPointerDown) {
                return;
            }


            if (_currentSourceID != eventData.SourceId) {
                return;
            }
            InvokePointerDraggedEvent(new PointerEventArgs(eventData.SourceId));
        }

        public virtual void OnPointerUp(MixedRealityPointerEventData eventData) {
            // One flag covers all sources: only the tracked source's up clears it, releases
            // tracking and raises the event.
            if (!_isPointerDown) {
                return;
            }
            if (_currentSourceID != eventData.SourceId) {
                return;
            }
            _isPointerDown = false;

            _currentSourceIDAssigned = false;
            InvokePointerUpEvent(new PointerEventArgs(eventData.SourceId));
        }

        public virtual void OnPointerClicked(MixedRealityPointerEventData eventData) {
            // Clicks pass through for every source, without checking the down flag or the claim.
            InvokePointerClickedEvent(new PointerEventArgs(eventData.SourceId));
        }
        #endregion

        #region Private Methods
        protected void InvokePointerDownEvent(PointerEventArgs args) {
            OnPointerDownEvent?.Invoke(this, args);
        }

        protected void InvokePointerDraggedEvent(PointerEventArgs args) {
            OnPositionUpdateEvent?.Invoke(this, args);
        }

        protected void InvokePointerUpEvent(PointerEventArgs args) {
            OnPointerUpEvent?.Invoke(this, args);
        }

        protected void InvokePointerClickedEvent(PointerEventArgs args) {
            OnPointerClickedEvent?.Invoke(this, args);
        }
        #endregion

    }
}
