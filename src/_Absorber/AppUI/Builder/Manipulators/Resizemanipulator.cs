/*
 * Resizes an element along one axis by dragging a handle, clamping to width or height limits and
 * to the parent's bounds. The handle is the manipulator's target and receives the pointer events,
 * while _target, passed to the constructor, is the element whose style changes; they can be the
 * same element. A press snapshots _target's layout rect and the pointer position in the parent's
 * space and captures the pointer. Each captured move recomputes one edge from that snapshot rather
 * than from the previous move, then writes left, top, width and height.
 */
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Manipulators
{
    [AbsLog(AbsLogScope.None)]
    public class ResizeManipulator : PointerManipulator
    {
        private readonly VisualElement _target;
        private readonly ResizeDirection _resizeDirection;
        private readonly float _minWidth;
        private readonly float _maxWidth;
        private readonly float _minHeight;
        private readonly float _maxHeight;
        private readonly bool _reverseX;
        private readonly bool _reverseY;

        private int _pointerId = -1;
        private Vector2 _mouseStart;
        private Vector2 _startSize;
        private Vector2 _startPosition;
        private Vector2 _mouseStartInParent;
        private Rect _startRect;

        public ResizeManipulator(
            VisualElement target,
            ResizeDirection direction,
            float? minWidth,
            float? maxWidth,
            float? minHeight,
            float? maxHeight,
            bool reverseX,
            bool reverseY)
        {
            _target = target;
            _resizeDirection = direction;
            // A null limit falls back to the target's resolved min/max style, read here at
            // construction, so later style changes do not update it.
            _minWidth = minWidth ?? _target.resolvedStyle.minWidth.value;
            _maxWidth = maxWidth ?? _target.resolvedStyle.maxWidth.value;
            _minHeight = minHeight ?? _target.resolvedStyle.minHeight.value;
            _maxHeight = maxHeight ?? _target.resolvedStyle.maxHeight.value;
            _reverseX = reverseX;
            _reverseY = reverseY;

            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerDownEvent>(OnDown);
            target.RegisterCallback<PointerMoveEvent>(OnMove);
            target.RegisterCallback<PointerUpEvent>(OnUp);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerDownEvent>(OnDown);
            target.UnregisterCallback<PointerMoveEvent>(OnMove);
            target.UnregisterCallback<PointerUpEvent>(OnUp);
        }

        private void OnDown(PointerDownEvent pointerEvent)
        {
            if (!CanStartManipulation(pointerEvent))
                return;

            // The handle's local pointer position is mapped into _target.parent space, the same
            // frame as _target.layout, so delta can be added directly to the snapshot edges.
            _mouseStartInParent = target.ChangeCoordinatesTo(_target.parent, pointerEvent.localPosition);
            _startRect = new Rect(
                _target.layout.x,
                _target.layout.y,
                _target.layout.width,
                _target.layout.height);

            _pointerId = pointerEvent.pointerId;
            PointerCaptureHelper.CapturePointer(target, _pointerId);
            
            pointerEvent.StopPropagation();
        }
        
        private void OnMove(PointerMoveEvent pointerEvent)
        {
            if (_pointerId < 0 || !PointerCaptureHelper.HasPointerCapture(target, _pointerId))
                return;

            var mousePos = target.ChangeCoordinatesTo(_target.parent, pointerEvent.localPosition);
            var delta = mousePos - _mouseStartInParent;

            var parentLayout = _target.parent.layout;
            var maxParentWidth = parentLayout.width;
            var maxParentHeight = parentLayout.height;

            var left = _startRect.xMin;
            var right = _startRect.xMax;
            var top = _startRect.yMin;
            var bottom = _startRect.yMax;

            if (_resizeDirection == ResizeDirection.Horizontal)
            {
                // With reverseX the left edge moves and the right stays fixed. Example: snapshot x
                // 100 and width 200 (right 300), limits 50..250: left may range from max(300-250,
                // 0)=50 to 300-50=250, so a delta of -80 gives 20, clamped to 50, for a width of
                // 250.
                if (_reverseX)
                {
                    var newX = left + delta.x;
                    var minX = Mathf.Max(right - _maxWidth, 0);
                    var maxX = right - _minWidth;
                    left = Mathf.Clamp(newX, minX, maxX);
                }
                else
                {
                    // Otherwise the right edge moves. Here maxWidth holds the lowest allowed right
                    // edge and minWidth the highest, which is also capped at the parent width.
                    // With left 100, limits 50..400 and a 450-wide parent, right stays in
                    // 150..450.
                    var newWidth = right + delta.x;
                    var maxWidth = left + _minWidth;
                    var minWidth = Mathf.Min(left + _maxWidth, maxParentWidth);
                    right = Mathf.Clamp(newWidth, maxWidth, minWidth);
                }
            }

            if (_resizeDirection == ResizeDirection.Vertical)
            {
                // The same scheme applies vertically: reverseY moves the top edge within the
                // height limits and not above 0; otherwise the bottom edge moves, capped at the
                // parent height.
                if (_reverseY)
                {
                    var newY = top + delta.y;
                    var minY = Mathf.Max(bottom - _maxHeight, 0);
                    var maxY = bottom - _minHeight;
                    top = Mathf.Clamp(newY, minY, maxY);
                }
                else
                {
                    var newHeight = bottom + delta.y;
                    var maxHeight = top + _minHeight;
                    var minHeight = Mathf.Min(top + _maxHeight, maxParentHeight);
                    bottom = Mathf.Clamp(newHeight, maxHeight, minHeight);
                }
            }

            float x = left;
            float y = top;
            float w = right - left;
            float h = bottom - top;

            // Shifts the position while leaving the size unchanged, so the rect sits within the
            // parent.
            x = Mathf.Clamp(x, 0f, maxParentWidth - w);
            y = Mathf.Clamp(y, 0f, maxParentHeight - h);

            _target.style.left = x;
            _target.style.top  = y;
            _target.style.width  = w;
            _target.style.height = h;

            pointerEvent.StopPropagation();
        }

        private void OnUp(PointerUpEvent pointerEvent)
        {
            if (_pointerId < 0 || !PointerCaptureHelper.HasPointerCapture(target, _pointerId))
                return;

            PointerCaptureHelper.ReleasePointer(target, _pointerId);

            // Returning to -1 makes moves after release return early until the next press.
            _pointerId = -1;
            pointerEvent.StopPropagation();
        }
    }
}
