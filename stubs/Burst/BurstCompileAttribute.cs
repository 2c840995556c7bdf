// Stand-in for Unity.Burst.BurstCompileAttribute (com.unity.burst): marker only; code runs as plain .NET.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
        public BurstCompileAttribute()
        {
        }

        public BurstCompileAttribute(FloatPrecision floatPrecision, FloatMode floatMode)
        {
            FloatPrecision = floatPrecision;
            FloatMode = floatMode;
        }

        public FloatMode FloatMode { get; set; }

        public FloatPrecision FloatPrecision { get; set; }

        public bool CompileSynchronously { get; set; }

        public bool Debug { get; set; }

        public bool DisableSafetyChecks { get; set; }

        public bool DisableDirectCall { get; set; }

        public OptimizeFor OptimizeFor { get; set; }
    }
}
