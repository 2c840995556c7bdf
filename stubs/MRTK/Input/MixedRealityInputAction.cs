// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityInputAction: a named logical input action.
using System;
using System.Collections;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Serializable]
    public struct MixedRealityInputAction : IEqualityComparer
    {
        public MixedRealityInputAction(uint id, string description, AxisType axisConstraint = AxisType.None)
        {
            this.id = id;
            this.description = description;
            this.axisConstraint = axisConstraint;
        }

        public static MixedRealityInputAction None { get; } = new MixedRealityInputAction(0, "None");

        private uint id;
        private string description;
        private AxisType axisConstraint;

        public uint Id => id;

        public string Description => description;

        public AxisType AxisConstraint => axisConstraint;

        public static bool operator ==(MixedRealityInputAction left, MixedRealityInputAction right) => left.Equals(right);

        public static bool operator !=(MixedRealityInputAction left, MixedRealityInputAction right) => !left.Equals(right);

        public new bool Equals(object left, object right) => left is MixedRealityInputAction a && right is MixedRealityInputAction b && a.Equals(b);

        public bool Equals(MixedRealityInputAction other) => Id == other.Id && AxisConstraint == other.AxisConstraint;

        public override bool Equals(object obj) => obj is MixedRealityInputAction other && Equals(other);

        public int GetHashCode(object obj) => obj is MixedRealityInputAction a ? a.GetHashCode() : 0;

        public override int GetHashCode() => $"{Id}.{AxisConstraint}".GetHashCode();

        public override string ToString() => description;
    }
}
