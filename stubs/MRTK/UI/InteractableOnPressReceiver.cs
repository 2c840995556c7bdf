// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableOnPressReceiver: OnPress/OnRelease when the
// Interactable's pressed state turns on and off.
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableOnPressReceiver : ReceiverBase
    {
        private bool pressed;

        public InteractableOnPressReceiver(UnityEvent ev) : base(ev, "OnPress")
        {
        }

        public InteractableOnPressReceiver() : this(new UnityEvent())
        {
        }

        public UnityEvent OnPress => uEvent;

        public UnityEvent OnRelease = new UnityEvent();

        /// <summary>
        /// Every change of Pressed fires here; MRTK2's receiver can also filter presses by near or
        /// far interaction.
        /// </summary>
        public override void OnUpdate(InteractableStates state, Interactable source)
        {
            bool isPressed = state.IsOn(InteractableStates.InteractableStateEnum.Pressed);
            if (isPressed == pressed)
            {
                return;
            }

            pressed = isPressed;
            if (isPressed)
            {
                OnPress?.Invoke();
            }
            else
            {
                OnRelease?.Invoke();
            }
        }
    }
}
