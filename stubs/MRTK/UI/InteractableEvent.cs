// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableEvent: one receiver entry of an Interactable.
using System;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    [Serializable]
    public class InteractableEvent
    {
        public string Name;

        public UnityEvent Event = new UnityEvent();

        public string ClassName;

        public string AssemblyQualifiedName;

        public ReceiverBase Receiver { get; set; }
    }
}
