// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ReceiverBase: an event receiver attached to an Interactable.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public abstract class ReceiverBase
    {
        public string Name;

        public bool HideUnityEvents;

        protected UnityEvent uEvent;

        public MonoBehaviour Host;

        protected ReceiverBase(UnityEvent ev, string name)
        {
            uEvent = ev;
            Name = name;
        }

        public abstract void OnUpdate(InteractableStates state, Interactable source);

        public virtual void OnVoiceCommand(InteractableStates state, Interactable source, string command, int index = 0, int length = 1)
        {
        }

        public virtual void OnClick(InteractableStates state, Interactable source, IMixedRealityPointer pointer = null)
        {
        }
    }
}
