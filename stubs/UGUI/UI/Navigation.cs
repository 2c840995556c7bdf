// Stand-in for Unity's UnityEngine.UI.Navigation (uGUI): how a selectable hands keyboard/gamepad selection to its neighbours.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        /// <summary>
        /// These are auto-properties with no serialized backing fields, so Unity saves none of
        /// them; the real Navigation keeps each in a serialized field.
        /// </summary>
        public Mode mode { get; set; }
        public bool wrapAround { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };

        public bool Equals(Navigation other) => mode == other.mode && wrapAround == other.wrapAround && selectOnUp == other.selectOnUp
            && selectOnDown == other.selectOnDown && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
        public override bool Equals(object obj) => obj is Navigation other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(mode, wrapAround, selectOnUp, selectOnDown, selectOnLeft, selectOnRight);
    }
}
