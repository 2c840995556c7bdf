/*
 * Selects objects with the Mixed Reality Toolkit primary pointer, except when that pointer is
 * missing or is the gaze pointer. While a usable pointer is primary, the widget keeps click
 * handlers attached to each input handler and runs one coroutine that polls the pointer for
 * preview data. A click becomes a SelectionApplied event. Each change of primary pointer stops the
 * running coroutine and either restarts it for the new pointer or detaches the click handlers and
 * clears the preview. DestroyWidget runs that same teardown path after unsubscribing.
 */
using System;
using System.Collections;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// A widget for selecting objects
    /// </summary>
    public class PointerSelectionWidget : BaseSelectionWidget
    {
        /// <summary>
        /// When false, the preview loop clears the preview and waits until this turns true again.
        /// </summary>
        [SerializeField] private bool _usePointerPreview = false;
        /// <summary>
        /// Seconds of real time between preview cycles, unaffected by Time.timeScale.
        /// </summary>
        [SerializeField] private float _pointerPreviewInterval;
        /// <summary>
        /// Tracks whether the click handler is attached, so Register acts only on a real change.
        /// </summary>
        bool _isRegistered = false;

        /// <inheritdoc />
        public override void Initialize(ICalriNiaInteractionPointerInputHandler[] inputHandlers,
                                        Action<BaseSelectionWidget, SelectionEventArgs> updatePreview = null,
                                        Action<BaseSelectionWidget, SelectionEventArgs> applySelection = null,
                                        Action<BaseSelectionWidget>                     clearSelection = null)
        {
            base.Initialize(inputHandlers, updatePreview, applySelection, clearSelection);
            var focusProvider = Microsoft.MixedReality.Toolkit.CoreServices.InputSystem?.FocusProvider;
            focusProvider?.SubscribeToPrimaryPointerChanged(OnPrimaryPointerChanged, true);
            var primaryPointer = Microsoft.MixedReality.Toolkit.CoreServices.FocusProvider.PrimaryPointer;

            // A missing or gaze primary pointer gets no preview loop and no click handling.
            if (primaryPointer == null || primaryPointer.PointerName.Contains("Gaze Pointer"))
            {
                PreviewCleared?.Invoke(this);
                Register(false);
                return;
            }

            Register(true);
            StartCoroutine(WhileAlive(primaryPointer));
        }

        /// <summary>
        /// Registers or deregisters the event handlers when the primary pointer changes
        /// </summary>
        /// <param name="register">Register or deregister?</param>
        void Register(bool register)
        {
            // Repeated calls with the same value do nothing.
            if (register == _isRegistered)
            {
                return;
            }

            _isRegistered = register;

            foreach (var iCalriNiaInteractionPointerInputHandler in InputHandlers)
            {
                // Removing the handler first keeps a handler from being attached twice to the same
                // input handler.
                iCalriNiaInteractionPointerInputHandler.OnPointerClickedEvent -= OnPointerClickedEvent;
                if (register)
                {
                    iCalriNiaInteractionPointerInputHandler.OnPointerClickedEvent += OnPointerClickedEvent;
                }
            }
        }

        /// <summary>
        /// Called when primary Focus Provider changes
        /// </summary>
        /// <param name="oldPointer">old pointer</param>
        /// <param name="newPointer">primary pointer changed to</param>
        private void OnPrimaryPointerChanged(IMixedRealityPointer oldPointer, IMixedRealityPointer newPointer)
        {
            // `this` may already be a destroyed Unity object (fake null)
            if (!this)
            {
                return;
            }

            // Only one preview loop may run, and it must follow the new pointer.
            StopAllCoroutines();

            if (newPointer == null || newPointer.PointerName.Contains("Gaze Pointer"))
            {
                PreviewCleared?.Invoke(this);
                Register(false);
                return;
            }

            Register(true);
            StartCoroutine(WhileAlive(newPointer));
        }

        /// <summary>
        /// Builds a SelectionEventArgs object and notifies the parent GUI
        /// </summary>
        /// <param name="sender">Raising sender</param>
        /// <param name="eventData">Pointer event data</param>
        private void OnPointerClickedEvent(object sender, PointerEventArgs eventData)
        {
            // Click events without interaction pointer data are dropped.
            if (!(eventData is InteractionPointerEventArgs args))
            {
                return;
            }

            SelectionEventArgs selectionArgs = new SelectionEventArgs(args);
            SelectionApplied?.Invoke(this, selectionArgs);
        }

        IEnumerator WhileAlive(IMixedRealityPointer pointer)
        {
            while (true)
            {
                if (!_usePointerPreview)
                {
                    PreviewCleared?.Invoke(this);
                    yield return new WaitUntil(() => _usePointerPreview);
                }

                // A preview is produced only while the pointer has a result but no current target
                // object. The first input handler that yields event args supplies it, and the loop
                // stops asking the rest.
                if (pointer != null && pointer.Result != null && !pointer.Result.CurrentPointerTarget)
                {
                    foreach (var iCalriNiaInteractionPointerInputHandler in InputHandlers)
                    {
                        if (iCalriNiaInteractionPointerInputHandler.GetInteractionPointerEventArgs(
                                pointer,
                                out var eventCache))
                        {
                            SelectionEventArgs args = new SelectionEventArgs(eventCache);

                            PreviewUpdated?.Invoke(this, args);
                            break;
                        }
                    }
                }
                else
                {
                    // In every other case, including a null pointer or result, the loop waits one
                    // interval and then clears the preview.
                    yield return new WaitForSecondsRealtime(_pointerPreviewInterval);

                    PreviewCleared?.Invoke(this);
                }

                // Example: with an interval of 0.5, preview updates come every 0.5 seconds, while
                // a clearing pass takes 1 second in total.
                yield return new WaitForSecondsRealtime(_pointerPreviewInterval);
            }
        }

        /// <inheritdoc />
        public override void DestroyWidget()
        {
            var focusProvider = Microsoft.MixedReality.Toolkit.CoreServices.InputSystem?.FocusProvider;
            focusProvider?.UnsubscribeFromPrimaryPointerChanged(OnPrimaryPointerChanged);
            // Reuses the pointer-change path with a null pointer to stop the coroutine, clear the
            // preview and detach the click handlers before the base teardown.
            OnPrimaryPointerChanged(null, null);
            base.DestroyWidget();
        }
    }
}
