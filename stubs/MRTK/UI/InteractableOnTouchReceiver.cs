// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableOnTouchReceiver: OnTouchStart/OnTouchEnd when the
// Interactable's physical-touch state turns on and off.
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableOnTouchReceiver : ReceiverBase
    {
        private bool touching;

        public InteractableOnTouchReceiver(UnityEvent ev) : base(ev, "OnTouchStart")
        {
        }

        public InteractableOnTouchReceiver() : this(new UnityEvent())
        {
        }

        public UnityEvent OnTouchStart => uEvent;

        public UnityEvent OnTouchEnd = new UnityEvent();

        public override void OnUpdate(InteractableStates state, Interactable source)
        {
            bool touched = state.IsOn(InteractableStates.InteractableStateEnum.PhysicalTouch);
            if (touched == touching)
            {
                return;
            }

            touching = touched;
            if (touched)
            {
                OnTouchStart?.Invoke();
            }
            else
            {
                OnTouchEnd?.Invoke();
            }
        }
    }
}
