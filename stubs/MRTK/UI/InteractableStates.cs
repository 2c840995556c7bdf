// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.InteractableStates: the state flags of an Interactable.
using System;
using System.Collections.Generic;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class InteractableStates
    {
        public enum InteractableStateEnum
        {
            Default = 0,
            Focus,
            Pressed,
            Targeted,
            Interactive,
            ObservationTargeted,
            Observation,
            Visited,
            Toggled,
            Gesture,
            GestureMax,
            Collision,
            VoiceCommand,
            PhysicalTouch,
            Custom,
            Grab,
            Disabled,
        }

        private readonly Dictionary<InteractableStateEnum, int> values = new Dictionary<InteractableStateEnum, int>();

        public event Action<InteractableStateEnum, int> StateChanged;

        public int GetStateValue(InteractableStateEnum state) => values.TryGetValue(state, out int value) ? value : 0;

        public bool IsOn(InteractableStateEnum state) => GetStateValue(state) > 0;

        public void SetStateValue(InteractableStateEnum state, int value)
        {
            if (GetStateValue(state) == value)
            {
                return;
            }

            values[state] = value;
            StateChanged?.Invoke(state, value);
        }

        public void ResetStates() => values.Clear();
    }
}
