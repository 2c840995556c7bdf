// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableOnToggleReceiver: OnSelect/OnDeselect when the toggle state changes.
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableOnToggleReceiver : ReceiverBase
    {
        private bool lastToggled;
        private bool initialized;

        public InteractableOnToggleReceiver(UnityEvent ev) : base(ev, "OnSelect")
        {
        }

        public InteractableOnToggleReceiver() : this(new UnityEvent())
        {
        }

        public UnityEvent OnSelect => uEvent;

        public UnityEvent OnDeselect = new UnityEvent();

        /// <summary>
        /// Here the events follow Toggled changes seen in OnUpdate, and the first update only
        /// records the state; MRTK2 raises them from OnClick.
        /// </summary>
        public override void OnUpdate(InteractableStates state, Interactable source)
        {
            bool toggled = state.IsOn(InteractableStates.InteractableStateEnum.Toggled);
            if (initialized && toggled == lastToggled)
            {
                return;
            }

            bool changed = initialized;
            initialized = true;
            lastToggled = toggled;
            if (!changed)
            {
                return;
            }

            if (toggled)
            {
                OnSelect?.Invoke();
            }
            else
            {
                OnDeselect?.Invoke();
            }
        }
    }
}
