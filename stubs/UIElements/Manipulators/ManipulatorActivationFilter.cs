// Stand-in for Unity's UnityEngine.UIElements.ManipulatorActivationFilter (UI Toolkit): which button, modifiers and click count start a manipulator.
namespace UnityEngine.UIElements
{
    public struct ManipulatorActivationFilter : System.IEquatable<ManipulatorActivationFilter>
    {
        public MouseButton button { get; set; }
        public int clickCount { get; set; }

        public bool Matches(IMouseEvent e)
        {
            return e != null && MatchesButtonModifiersCount(e.button, e.clickCount);
        }

        public bool Matches(IPointerEvent e)
        {
            return e != null && MatchesButtonModifiersCount(e.button, e.clickCount);
        }

        /// <summary>
        /// Modifier keys are never checked, as this stub has no modifiers member; Unity's filter
        /// also needs the event's modifiers to equal its own.
        /// </summary>
        private bool MatchesButtonModifiersCount(int eventButton, int eventClickCount)
        {
            bool minClickCount = clickCount == 0 || eventClickCount >= clickCount;
            return eventButton == (int)button && minClickCount;
        }


        public bool Equals(ManipulatorActivationFilter other) => button == other.button && clickCount == other.clickCount;
        public override bool Equals(object obj) => obj is ManipulatorActivationFilter other && Equals(other);
        public override int GetHashCode() => ((int)button * 397) ^ clickCount;
    }
}
