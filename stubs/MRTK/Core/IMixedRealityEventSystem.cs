// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityEventSystem: a service that dispatches events to registered handlers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityEventSystem : IMixedRealityService
    {
        List<GameObject> EventListeners { get; }

        void HandleEvent<T>(BaseEventData eventData, ExecuteEvents.EventFunction<T> eventHandler) where T : IEventSystemHandler;

        void RegisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler;

        void UnregisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler;
    }
}
