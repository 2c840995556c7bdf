// Stand-in for Unity's UnityEngine.UIElements.IVisualElementScheduler (UI Toolkit): schedules actions on an element.
using System;

namespace UnityEngine.UIElements
{
    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent);
        IVisualElementScheduledItem Execute(Action updateEvent);
    }
}
