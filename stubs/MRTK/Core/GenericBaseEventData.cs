// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.GenericBaseEventData: event data that knows the source that raised it.
using System;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit
{
    public abstract class GenericBaseEventData : BaseEventData
    {
        protected GenericBaseEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityEventSource EventSource { get; private set; }

        public DateTime EventTime { get; private set; }

        protected void BaseInitialize(IMixedRealityEventSource eventSource)
        {
            Reset();
            EventTime = DateTime.UtcNow;
            EventSource = eventSource;
        }
    }
}
