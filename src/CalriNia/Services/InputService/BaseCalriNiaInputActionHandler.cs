/*
 * Relays MRTK input action start and end to the application's subscribers, wrapping each in
 * InputActionEventArgs with the raw event data and its action. While an action is active, the
 * component's game object sits on the MRTK modal input stack, so it receives input ahead of other
 * handlers.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.Services.InputService {
    public class BaseCalriNiaInputActionHandler : BaseCalnoDexMediator, ICalriNiaInputActionHandler, IMixedRealityInputActionHandler {
        #region Parent Class Implementation
        public event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionStartedEvent;
        public event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionEndedEvent;

        /// <summary>
        /// Pushes modal priority before raising the event, so subscribers that react to the start
        /// already run with this object on the modal stack.
        /// </summary>
        public void OnActionStarted(BaseInputEventData eventData) {
            GiveModalInputPriority();
            OnActionStartedEvent?.Invoke(this, new InputActionEventArgs() { BaseInputEventData = eventData, MixedRealityInputAction = eventData.MixedRealityInputAction });
        }

        /// <summary>
        /// Mirrors OnActionStarted in reverse order: subscribers are notified while modal priority
        /// is still held, and only then is the top of the modal stack popped.
        /// </summary>
        public void OnActionEnded(BaseInputEventData eventData) {
            OnActionEndedEvent?.Invoke(this, new InputActionEventArgs() { BaseInputEventData = eventData, MixedRealityInputAction = eventData.MixedRealityInputAction });
            WithdrawModalInputPriority();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Both helpers do nothing while MRTK has no input system, so neither a push nor a pop
        /// happens in that case.
        /// </summary>
        protected void GiveModalInputPriority() {
            if (CoreServices.InputSystem != null) {
                CoreServices.InputSystem.PushModalInputHandler(this.gameObject);
            }
        }

        protected void  WithdrawModalInputPriority() {
            if (CoreServices.InputSystem != null) {
                CoreServices.InputSystem.PopModalInputHandler();
            }
        }
        #endregion
    }
}
