// Stand-in for Unity's UnityEngine.UIElements.EasingFunction (UI Toolkit): an easing of a transition.
using System;

namespace UnityEngine.UIElements
{
    public struct EasingFunction : IEquatable<EasingFunction>
    {
        public EasingFunction(EasingMode mode)
        {
            this.mode = mode;
        }

        public EasingMode mode { get; set; }

        public static implicit operator EasingFunction(EasingMode easingMode) => new EasingFunction(easingMode);

        public static bool operator ==(EasingFunction lhs, EasingFunction rhs) => lhs.mode == rhs.mode;
        public static bool operator !=(EasingFunction lhs, EasingFunction rhs) => lhs.mode != rhs.mode;
        public bool Equals(EasingFunction other) => mode == other.mode;
        public override bool Equals(object obj) => obj is EasingFunction other && Equals(other);
        public override int GetHashCode() => (int)mode;
    }
}
