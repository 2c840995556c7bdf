using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Button.Manipulators
{
    /// <summary>
    ///     Provides common set of functionality across multiple simple <see cref="PointerManipulator" /> implementations.
    /// </summary>
    public abstract class SimplePointerManipulator : PointerManipulator
    {
        /// <summary>
        ///     The <see cref="VisualElement" /> used to register the necessary <see cref="CallbackEventHandler" />.
        /// </summary>
        protected abstract VisualElement Hitbox { get; }

        /// <summary>
        /// -1 means no pointer is tracked; it is reset to this after every interaction.
        /// </summary>
        private int _pointerId = -1;

        private bool _isActiveInteraction;

        protected override void RegisterCallbacksOnTarget()
        {
            RegisterCallbacksOnHitbox(Hitbox);
            Hitbox.RegisterCallback<PointerCaptureOutEvent>(OnPointerCaptureOut);
        }

        protected abstract void RegisterCallbacksOnHitbox(VisualElement hitbox);
        protected abstract void UnregisterCallbacksFromHitbox(VisualElement hitbox);

        protected override void UnregisterCallbacksFromTarget()
        {
            UnregisterCallbacksFromHitbox(Hitbox);
            Hitbox.UnregisterCallback<PointerCaptureOutEvent>(OnPointerCaptureOut);
            // Ending any interaction on removal releases pointer capture, so the element does not
            // keep the pointer after the manipulator is gone.
            TerminateInteraction();
        }

        /// <summary>
        ///     Attempts to mark this <see cref="SimplePointerManipulator" /> as performing an active interaction.
        /// </summary>
        /// <param name="eventData"><see cref="IPointerEvent" /> being used to facilitate interaction.</param>
        /// <returns><c>true</c> if interaction can be started successfully; otherwise <c>false</c>.</returns>
        protected bool TryStartInteraction(IPointerEvent eventData)
        {
            // Only one pointer can drive an interaction at a time, and a pointer already captured
            // by the hitbox is refused.
            if (_isActiveInteraction || PointerCaptureHelper.HasPointerCapture(Hitbox, eventData.pointerId))
                return false;

            _isActiveInteraction = true;
            _pointerId = eventData.pointerId;
            // Capturing sends the matching pointer-up to the hitbox even if the pointer has moved
            // off it, so the interaction can still end.
            PointerCaptureHelper.CapturePointer(Hitbox, _pointerId);
            return true;
        }

        /// <summary>
        ///     Validates this <see cref="SimplePointerManipulator" /> is performing an active interaction,
        ///     using the user-provided <see cref="IPointerEvent" />.
        /// </summary>
        /// <param name="eventData"><see cref="IPointerEvent" /> being used to facilitate interaction.</param>
        /// <returns><c>true</c> if interaction can be validated successfully; otherwise <c>false</c>.</returns>
        protected bool TryInteracting(IPointerEvent eventData)
        {
            return _isActiveInteraction
                && _pointerId == eventData.pointerId
                && PointerCaptureHelper.HasPointerCapture(Hitbox, _pointerId);
        }

        /// <summary>
        ///     Attempts to mark this <see cref="SimplePointerManipulator" /> as no-longer being in an active interaction, and
        ///     calls <see cref="TerminateInteraction" />
        /// </summary>
        /// <param name="eventData"><see cref="IPointerEvent" /> being used to facilitate interaction.</param>
        /// <returns><c>true</c> if interaction be terminated successfully; otherwise <c>false</c>.</returns>
        protected bool TryEndInteraction(IPointerEvent eventData)
        {
            // Ending needs the same pointer that started the interaction and needs it to still be
            // captured; any other up event is ignored.
            if (!_isActiveInteraction
                || _pointerId != eventData.pointerId
                || !PointerCaptureHelper.HasPointerCapture(Hitbox, _pointerId))
                return false;

            TerminateInteraction();
            return true;
        }

        /// <summary>
        /// A hitbox that loses the pointer mid-interaction ends the interaction, so a later press
        /// can start a new one.
        /// </summary>
        private void OnPointerCaptureOut(PointerCaptureOutEvent eventData)
        {
            if (_isActiveInteraction && _pointerId == eventData.pointerId)
                TerminateInteraction();
        }

        /// <summary>
        ///     Facilitates this <see cref="SimplePointerManipulator" />'s ability to no-longer be in an active interaction.
        /// </summary>
        protected virtual void TerminateInteraction()
        {
            // Capture is released before the state is cleared because the release uses the stored
            // pointer id.
            PointerCaptureHelper.ReleasePointer(Hitbox, _pointerId);
            _isActiveInteraction = false;
            _pointerId = -1;
        }
    }
}
