// Stand-in for Unity's UnityEngine.InputSystem.Controls.ButtonControl (Input System): a button: pressed at 0.5 or more.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        public ButtonControl(string name) : base(name) { }

        public float pressPoint { get; set; } = -1f;

        /// <summary>
        /// The fallback press point is fixed at 0.5 here; Unity takes it from the input settings'
        /// default button press point.
        /// </summary>
        private float threshold => pressPoint > 0f ? pressPoint : 0.5f;

        public bool isPressed => value >= threshold;

        public bool wasPressedThisFrame => lastChangeFrame == Time.frameCount && isPressed && ReadValueFromPreviousFrame() < threshold;

        public bool wasReleasedThisFrame => lastChangeFrame == Time.frameCount && !isPressed && ReadValueFromPreviousFrame() >= threshold;
    }
}
