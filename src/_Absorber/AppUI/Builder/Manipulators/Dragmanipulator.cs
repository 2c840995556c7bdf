/*
 * Lets the user drag an element around inside its parent with the left mouse button. Pointer
 * events are listened for on a hitbox, which is the DragHitbox of an IDraggableElement target or
 * else the target itself, while the target is the element that moves. A press records the pointer
 * and the target's start position in parent space and captures the pointer. Each move while
 * captured writes a clamped left and top to the target's style, and release frees the capture and
 * resets the pointer id.
 */
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Manipulators
{
    [AbsLog(AbsLogScope.None)]
    public class DragManipulator : PointerManipulator
    {
        private VisualElement _hitbox;
        private int _pointerId = -1;
        private Vector2 _mouseStartInParent;
        private Vector2 _elementStartPosition;

        public DragManipulator(VisualElement target)
        {
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        protected override void RegisterCallbacksOnTarget()
        {
            // The hitbox is chosen each time the manipulator is attached and kept in _hitbox, so
            // unregistering removes the callbacks from the same element they were added to.
            _hitbox = target is IDraggableElement draggableElement ? draggableElement.DragHitbox : target;
            _hitbox?.RegisterCallback<PointerDownEvent>(OnDown);
            _hitbox?.RegisterCallback<PointerMoveEvent>(OnMove);
            _hitbox?.RegisterCallback<PointerUpEvent>(OnUp);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            _hitbox?.UnregisterCallback<PointerDownEvent>(OnDown);
            _hitbox?.UnregisterCallback<PointerMoveEvent>(OnMove);
            _hitbox?.UnregisterCallback<PointerUpEvent>(OnUp);
        }

        private void OnDown(PointerDownEvent pointerEvent)
        {
            if (pointerEvent.propagationPhase == PropagationPhase.TrickleDown || !CanStartManipulation(pointerEvent))
                return;

            // Both the pointer and the element start are kept in parent coordinates because the
            // target's own local space shifts as it moves; the later delta is then measured in a
            // fixed frame.
            _mouseStartInParent = target.ChangeCoordinatesTo(target.parent, pointerEvent.localPosition);
            _elementStartPosition = new Vector2(target.layout.x, target.layout.y);

            _pointerId = pointerEvent.pointerId;
            PointerCaptureHelper.CapturePointer(_hitbox, _pointerId);
            pointerEvent.StopPropagation();
        }
        
        private void OnMove(PointerMoveEvent pointerEvent)
        {
            if (_pointerId < 0 || !PointerCaptureHelper.HasPointerCapture(_hitbox, _pointerId))
                return;

            var mouseCurrentPos = target.ChangeCoordinatesTo(target.parent, pointerEvent.localPosition);
            var delta = mouseCurrentPos - _mouseStartInParent;

            var newX = _elementStartPosition.x + delta.x;
            var newY = _elementStartPosition.y + delta.y;

            var parentWidth = target.parent.layout.width;
            var parentHeight = target.parent.layout.height;
            var elementWidth = target.layout.width;
            var elementHeight = target.layout.height;

            // Keeps the element fully inside the parent: with a 500-wide parent and a 120-wide
            // element, x stays in 0..380; if the element is wider than the parent, the upper bound
            // becomes 0 and x is pinned to 0.
            newX = Mathf.Clamp(newX, 0, Mathf.Max(0, parentWidth - elementWidth));
            newY = Mathf.Clamp(newY, 0, Mathf.Max(0, parentHeight - elementHeight));

            target.style.left = newX;
            target.style.top = newY;

            pointerEvent.StopPropagation();
        }

        private void OnUp(PointerUpEvent pointerEvent)
        {
            if (_pointerId < 0 || !PointerCaptureHelper.HasPointerCapture(_hitbox, _pointerId))
                return;

            PointerCaptureHelper.ReleasePointer(_hitbox, _pointerId);

            // -1 marks that no drag is in progress, so later moves and releases return early.
            _pointerId = -1;
            pointerEvent.StopPropagation();
        }
    }
}
