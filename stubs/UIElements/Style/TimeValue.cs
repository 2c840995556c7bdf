// Stand-in for Unity's UnityEngine.UIElements.TimeValue (UI Toolkit): a duration or delay of a transition.
using System;

namespace UnityEngine.UIElements
{
    public struct TimeValue : IEquatable<TimeValue>
    {
        public TimeValue(float value) : this(value, TimeUnit.Second) { }

        public TimeValue(float value, TimeUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public float value { get; set; }
        public TimeUnit unit { get; set; }

        public static implicit operator TimeValue(float value) => new TimeValue(value, TimeUnit.Second);

        public static bool operator ==(TimeValue lhs, TimeValue rhs) => lhs.Equals(rhs);
        public static bool operator !=(TimeValue lhs, TimeValue rhs) => !lhs.Equals(rhs);
        public bool Equals(TimeValue other) => value.Equals(other.value) && unit == other.unit;
        public override bool Equals(object obj) => obj is TimeValue other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public override string ToString() => unit == TimeUnit.Second ? $"{value}s" : $"{value}ms";
    }
}
