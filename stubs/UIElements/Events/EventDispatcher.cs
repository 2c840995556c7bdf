// Stand-in for Unity's UnityEngine.UIElements.EventDispatcher (UI Toolkit): routes an event synchronously along the element path.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public sealed class EventDispatcher
    {
        private static readonly Dictionary<int, VisualElement> s_PressedTargets = new Dictionary<int, VisualElement>();

        private static void SetCurrent(EventBase evt, CallbackEventHandler handler)
        {
            evt.currentTarget = handler;
            if (evt is ILocalPositionEvent local && handler is VisualElement ve)
                local.ToLocal(ve);
        }

        internal static void Dispatch(EventBase evt, CallbackEventHandler target)
        {
            // A captured pointer sends its events to the capturing element.
            if (evt is IPointerEvent pe && PointerCaptureHelper.GetCapturingElement(null, pe.pointerId) is CallbackEventHandler capturing
                && capturing != target && !(evt is PointerEnterEvent) && !(evt is PointerLeaveEvent) && !(evt is ClickEvent))
            {
                target = capturing;
                evt.target = capturing;
            }

            evt.dispatch = true;
            var path = new List<CallbackEventHandler>();
            for (CallbackEventHandler p = target.EventParent; p != null; p = p.EventParent)
                path.Add(p);

            if (evt.tricklesDown)
            {
                evt.propagationPhase = PropagationPhase.TrickleDown;
                for (int i = path.Count - 1; i >= 0 && !evt.isPropagationStopped; i--)
                {
                    SetCurrent(evt, path[i]);
                    path[i].HandleEvent(evt);
                }
            }

            if (!evt.isPropagationStopped)
            {
                evt.propagationPhase = PropagationPhase.AtTarget;
                SetCurrent(evt, target);
                target.HandleEvent(evt);
                evt.propagationPhase = PropagationPhase.DefaultActionAtTarget;
                target.HandleEvent(evt);
            }

            if (evt.bubbles)
            {
                evt.propagationPhase = PropagationPhase.BubbleUp;
                for (int i = 0; i < path.Count && !evt.isPropagationStopped; i++)
                {
                    SetCurrent(evt, path[i]);
                    path[i].HandleEvent(evt);
                }
            }

            if (!evt.isDefaultPrevented)
            {
                evt.propagationPhase = PropagationPhase.DefaultAction;
                SetCurrent(evt, target);
                target.HandleEvent(evt);
            }

            evt.propagationPhase = PropagationPhase.None;
            evt.currentTarget = null;
            evt.dispatch = false;

            SynthesizeClick(evt, target);
        }

        /// <summary>A pointer pressed and released over the same element makes a ClickEvent on it, as the panel does.</summary>
        private static void SynthesizeClick(EventBase evt, CallbackEventHandler target)
        {
            if (evt is PointerDownEvent down)
            {
                if (target is VisualElement ve)
                    s_PressedTargets[down.pointerId] = ve;
            }
            else if (evt is PointerUpEvent up)
            {
                if (!s_PressedTargets.TryGetValue(up.pointerId, out VisualElement pressed))
                    return;
                s_PressedTargets.Remove(up.pointerId);
                if (!(target is VisualElement released) || !pressed.Contains(released) && !released.Contains(pressed))
                    return;
                VisualElement clickTarget = pressed.Contains(released) ? released : pressed;
                using (ClickEvent click = ClickEvent.GetPooled(up))
                {
                    click.target = clickTarget;
                    clickTarget.SendEvent(click);
                }
            }
        }
    }
}
