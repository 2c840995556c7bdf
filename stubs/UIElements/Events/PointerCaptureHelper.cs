// Stand-in for Unity's UnityEngine.UIElements.PointerCaptureHelper (UI Toolkit): which element holds each pointer; the capturing element receives that pointer's events.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public static class PointerCaptureHelper
    {
        /// <summary>
        /// Unity keeps captures per panel, but this stub keeps one static table shared by all
        /// panels, so the methods that take an IPanel ignore that panel.
        /// </summary>
        private static readonly Dictionary<int, IEventHandler> s_Captures = new Dictionary<int, IEventHandler>();

        public static bool HasPointerCapture(this IEventHandler handler, int pointerId)
        {
            return handler != null && s_Captures.TryGetValue(pointerId, out IEventHandler h) && ReferenceEquals(h, handler);
        }

        public static void CapturePointer(this IEventHandler handler, int pointerId)
        {
            if (handler == null)
                return;
            if (s_Captures.TryGetValue(pointerId, out IEventHandler old) && !ReferenceEquals(old, handler))
                Lose(pointerId);
            s_Captures[pointerId] = handler;
        }

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (HasPointerCapture(handler, pointerId))
                Lose(pointerId);
        }

        public static IEventHandler GetCapturingElement(this IPanel panel, int pointerId)
        {
            return s_Captures.TryGetValue(pointerId, out IEventHandler h) ? h : null;
        }

        /// <summary>An element that leaves its panel gives up the pointers it held.</summary>
        internal static void ReleaseAll(IEventHandler handler)
        {
            var held = new List<int>();
            foreach (KeyValuePair<int, IEventHandler> kv in s_Captures)
            {
                if (ReferenceEquals(kv.Value, handler))
                    held.Add(kv.Key);
            }
            foreach (int id in held)
                Lose(id);
        }

        public static void ReleasePointer(this IPanel panel, int pointerId)
        {
            Lose(pointerId);
        }

        /// <summary>The element that held the pointer is told that it lost it.</summary>
        private static void Lose(int pointerId)
        {
            if (!s_Captures.TryGetValue(pointerId, out IEventHandler old))
                return;
            s_Captures.Remove(pointerId);
            old.SendEvent(new PointerCaptureOutEvent { pointerId = pointerId });
        }
    }
}
