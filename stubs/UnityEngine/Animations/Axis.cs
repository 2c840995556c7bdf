// Stand-in for Unity's UnityEngine.Animations.Axis (animation module): axis flags of constraints.
using System;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
