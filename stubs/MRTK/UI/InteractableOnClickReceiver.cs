// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableOnClickReceiver: an extra OnClick event.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableOnClickReceiver : ReceiverBase
    {
        public InteractableOnClickReceiver(UnityEvent ev) : base(ev, "OnClick")
        {
        }

        public InteractableOnClickReceiver() : this(new UnityEvent())
        {
        }

        public UnityEvent OnClicked => uEvent;

        public override void OnUpdate(InteractableStates state, Interactable source)
        {
        }

        public override void OnClick(InteractableStates state, Interactable source, IMixedRealityPointer pointer = null)
        {
            uEvent?.Invoke();
        }
    }
}
