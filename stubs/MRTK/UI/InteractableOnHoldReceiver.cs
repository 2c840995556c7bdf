// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableOnHoldReceiver: OnHold once the Interactable has
// stayed pressed for HoldTime seconds (once per press).
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableOnHoldReceiver : ReceiverBase
    {
        public float HoldTime = 1f;

        private bool pressing;
        private bool fired;
        private float pressStart;

        public InteractableOnHoldReceiver(UnityEvent ev) : base(ev, "OnHold")
        {
        }

        public InteractableOnHoldReceiver() : this(new UnityEvent())
        {
        }

        public UnityEvent OnHold => uEvent;

        public override void OnUpdate(InteractableStates state, Interactable source)
        {
            if (!state.IsOn(InteractableStates.InteractableStateEnum.Pressed))
            {
                pressing = false;
                return;
            }

            if (!pressing)
            {
                pressing = true;
                fired = false;
                pressStart = Time.time;
            }

            if (!fired && Time.time - pressStart >= HoldTime)
            {
                fired = true;
                OnHold?.Invoke();
            }
        }
    }
}
