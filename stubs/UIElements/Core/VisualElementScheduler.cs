// Stand-in for Unity's UnityEngine.UIElements.VisualElementScheduler (UI Toolkit): the scheduler of one element; its items run on the panel's update while the element is in a panel.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Every element's items share one static list and one static stopwatch, whereas Unity keeps a
    /// scheduler per panel that runs on the panel's own clock. An item runs only when the host
    /// calls UpdatePanel with the panel its element is in. As in Unity, an item given none of
    /// Every, Until or ForDuration runs once after its delay and is then paused.
    /// </summary>
    internal sealed class VisualElementScheduler : IVisualElementScheduler
    {
        private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        private static readonly List<ScheduledItem> s_Items = new List<ScheduledItem>();

        internal static long Now => s_Clock.ElapsedMilliseconds;

        private readonly VisualElement _element;

        internal VisualElementScheduler(VisualElement element)
        {
            _element = element;
        }

        public IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent) => Add(new ScheduledItem(_element, timerUpdateEvent));

        public IVisualElementScheduledItem Execute(Action updateEvent) => Add(new ScheduledItem(_element, _ => updateEvent()));

        private static ScheduledItem Add(ScheduledItem item)
        {
            item.Resume();
            return item;
        }

        /// <summary>Runs the due items whose element is in the given panel.</summary>
        internal static void UpdatePanel(IPanel panel)
        {
            long now = Now;
            foreach (ScheduledItem item in s_Items.ToArray())
            {
                if (item.element.panel == panel && s_Items.Contains(item))
                    item.Tick(now);
            }
        }

        internal sealed class ScheduledItem : IVisualElementScheduledItem
        {
            private readonly Action<TimerState> _action;
            private long _startMs;
            private long _delayMs;
            private long _intervalMs;
            private bool _every;
            private long _durationMs = -1;
            private long _lastRunMs;
            private Func<bool> _until;
            private bool _ranOnce;

            internal ScheduledItem(VisualElement element, Action<TimerState> action)
            {
                this.element = element;
                _action = action;
            }

            public VisualElement element { get; }

            public bool isActive => s_Items.Contains(this);

            public void Resume()
            {
                if (!s_Items.Contains(this))
                {
                    _startMs = Now;
                    _lastRunMs = _startMs;
                    _ranOnce = false;
                    s_Items.Add(this);
                }
            }

            public void Pause() => s_Items.Remove(this);

            public void ExecuteLater(long delayMs)
            {
                _delayMs = delayMs;
                Pause();
                Resume();
            }

            public IVisualElementScheduledItem StartingIn(long delayMs)
            {
                _delayMs = delayMs;
                return this;
            }

            public IVisualElementScheduledItem Every(long intervalMs)
            {
                _intervalMs = intervalMs;
                _every = true;
                return this;
            }

            public IVisualElementScheduledItem Until(Func<bool> stopCondition)
            {
                _until = stopCondition;
                return this;
            }

            public IVisualElementScheduledItem ForDuration(long durationMs)
            {
                _durationMs = durationMs;
                return this;
            }

            internal void Tick(long now)
            {
                if (_until != null && _until())
                {
                    Pause();
                    return;
                }
                if (now - _startMs < _delayMs)
                    return;
                if (_ranOnce && now - _lastRunMs < _intervalMs)
                    return;
                var state = new TimerState { start = _lastRunMs, now = now };
                _lastRunMs = now;
                _ranOnce = true;
                _action(state);
                bool repeating = _every || _until != null || _durationMs >= 0;
                if (!repeating || (_durationMs >= 0 && now - _startMs - _delayMs >= _durationMs))
                    Pause();
            }
        }
    }
}
