/*
 * Draggable selection widget that reports its pose through three callbacks supplied at
 * initialization. When the Moveable starts a manipulation, it hides the text, keeps the grabbing
 * pointer, fires the start callback and runs a coroutine that fires the while-moving callback
 * every frame while the drag flag stays set. When the manipulation ends, it clears the flag, stops
 * the coroutine, then fires the end callback and PreviewUpdated. Event args come from the base
 * class, extended with the widget's world pose. Initialize must run before any manipulation,
 * because it fetches the components and attaches the listeners.
 */
using System;
using System.Collections;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>Class representing the actual (non-proxy) moveable selection widget</summary>
    [RequireComponent(typeof(Moveable))]
    [RequireComponent(typeof(Collider))]
    public class MoveableSelectionWidget : BaseSelectionWidget
    {
        [SerializeField]
        [Tooltip("The GrabMe text component of this widget")]
        private TextMeshPro _text;
        [Tooltip("Moveable component of this widget")]
        [SerializeField]
        private Moveable _moveable;
        [Tooltip("Collider component of this widget")]
        [SerializeField]
        private Collider _collider;
        
        /// <summary>Called when user starts moving the widget</summary>
        private Action<MoveableSelectionWidget, SelectionEventArgs> _startedMoving;
        /// <summary>Called when user continues moving the widget</summary>
        private Action<MoveableSelectionWidget, SelectionEventArgs> _whileMoving;
        /// <summary>Called when user stops moving the widget</summary>
        private Action<MoveableSelectionWidget, SelectionEventArgs> _endedMoving;

        /// <summary>
        /// Pointer captured when a drag starts and reused each frame and at the end to build event
        /// args; it is not cleared after the drag.
        /// </summary>
        private IMixedRealityPointer _pointer;
        /// <summary>
        /// Drives the WhileMoving loop; SetEnabled and OnEndedMoving clear it.
        /// </summary>
        private bool _isBeingDragged;

        /// <summary>
        /// Initializes the widget for one frame and gets its components and events
        /// </summary>
        public void Initialize(ICalriNiaInteractionPointerInputHandler[] inputHandler,
            Action<MoveableSelectionWidget, SelectionEventArgs> startedMoving,
            Action<MoveableSelectionWidget, SelectionEventArgs> whileMoving,
            Action<MoveableSelectionWidget, SelectionEventArgs> endedMoving)
        {
            base.Initialize(inputHandler);
            _startedMoving = startedMoving;
            _whileMoving = whileMoving;
            _endedMoving = endedMoving;
            
            // Runs before the listeners are added, because _moveable and _text may be left empty
            // in the inspector.
            FetchComponents();

            // Listeners are added, not replaced, so every call to Initialize registers them again.
            _moveable.OnManipulationStarted.AddListener(OnStartedMoving);
            _moveable.OnManipulationEnded.AddListener(OnEndedMoving);
            // Shows the text again; OnStartedMoving hides it when a drag begins.
            _text.renderer.enabled = true;
        }

        public override void SetEnabled(bool enable)
        {
            base.SetEnabled(enable);
            
            // Turning off Moveable and the collider stops the widget from being grabbed or hit
            // while disabled.
            _moveable.enabled = enable;
            _collider.enabled = enable;

            // Cancels a running drag without firing the end callback: clearing the flag ends the
            // loop, and StopAllCoroutines stops it immediately.
            if (_isBeingDragged)
            {
                _isBeingDragged = false;
                StopAllCoroutines();
            }
        }

        protected override bool GetSelectionEventArgs(IMixedRealityPointer pointer, out SelectionEventArgs selectionEventArgs)
        {
            // When the base cannot build args, false is returned and no transform data is added.
            if (!base.GetSelectionEventArgs(pointer, out selectionEventArgs))
            {
                return false;
            }

            selectionEventArgs.WidgetPosition = transform.position;
            selectionEventArgs.WidgetRotation = transform.rotation;
            // lossyScale is the world scale, including every parent's scale.
            selectionEventArgs.WidgetScale = transform.lossyScale;
            
            return true;   
        }

        [ContextMenu("FetchComponents")]
        private void FetchComponents()
        {
            // Only empty references are filled, so values assigned in the inspector are kept.
            if (!_moveable)
            {
                _moveable = GetComponent<Moveable>();
            }
            if (!_collider)
            {
                _collider = GetComponent<Collider>();
            }
            if (!_text)
            {
                // GetComponentInChildren also checks this GameObject before its children.
                _text = GetComponentInChildren<TextMeshPro>();
            }
        }

        private IEnumerator WhileMoving()
        {
            while (_isBeingDragged)
            {
                // A frame where args cannot be built is skipped and the loop tries again on the
                // next frame.
                if (!GetSelectionEventArgs(_pointer, out var args))
                {
                    yield return null;
                    continue;
                }
                
                _whileMoving?.Invoke(this, args);
                
                yield return null;
            }
        }
        
        public override void HandleChangedMode(ISelectionMode mode)
        {
            base.HandleChangedMode(mode);
            
            if (!_isBeingDragged)
            {
                // The handler ignores its data argument, so null is accepted here. While no drag
                // is running, a mode change resends the end callback and PreviewUpdated with the
                // current pose.
                OnEndedMoving(null);
            }
        }

        private void OnEndedMoving(ManipulationEventData data)
        {
            // The loop is stopped before the final report, so no while-moving call follows the end
            // callback.
            _isBeingDragged = false;
            StopAllCoroutines();
            
            if (!GetSelectionEventArgs(_pointer, out var args))
            {
                return;
            }

            _endedMoving?.Invoke(this, args);
            PreviewUpdated?.Invoke(this, args);
        }

        private void OnStartedMoving(ManipulationEventData data)
        {
            // The text stays hidden after the drag; only Initialize turns it back on.
            _text.renderer.enabled = false;
            _isBeingDragged = true;
            _pointer = data.Pointer;
            
            // If args fail here, the flag stays true but neither the start callback nor the loop
            // runs.
            if (!GetSelectionEventArgs(_pointer, out var args))
            {
                return;
            }
            
            _startedMoving?.Invoke(this, args);

            // StartCoroutine runs the loop up to its first yield right away, so the first
            // while-moving call happens in this same frame.
            StartCoroutine(WhileMoving());
        }
    }
}
