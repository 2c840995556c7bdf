// Stand-in for Unity's UnityEngine.InputSystem.LowLevel.InputState (Input System): changes control values: the host's and tests' way to feed devices.
namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        public static void Change<TValue>(InputControl control, TValue value)
        {
            control?.SetValueFromObject(value);
            if (control?.device != null)
                control.device.lastUpdateTime = System.Diagnostics.Stopwatch.GetTimestamp() / (double)System.Diagnostics.Stopwatch.Frequency;
        }

        /// <summary>Applies a whole mouse state to a mouse.</summary>
        public static void Change(Mouse mouse, MouseState state)
        {
            if (mouse == null)
                return;
            Change(mouse.position, state.position);
            Change(mouse.delta, state.delta);
            Change(mouse.scroll, state.scroll);
            Change(mouse.leftButton, (state.buttons & 1) != 0 ? 1f : 0f);
            Change(mouse.rightButton, (state.buttons & 2) != 0 ? 1f : 0f);
            Change(mouse.middleButton, (state.buttons & 4) != 0 ? 1f : 0f);
            Change(mouse.press, (state.buttons & 1) != 0 ? 1f : 0f);
        }
    }
}
