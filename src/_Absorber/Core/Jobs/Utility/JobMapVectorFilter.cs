/*
 * Smooths an ECEF position with an adaptive low-pass filter. Velocity is filtered with a fixed
 * cutoff, and the position cutoff rises with filtered speed, so fast motion is followed closely
 * while slow motion is smoothed harder.
 */
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Mathematics;

namespace _Absorber.Core.Jobs.Utility
{
    [GenerateTestsForBurstCompatibility]
    public struct JobMapVectorFilter
    {
        private const float LagScaler = 0.5f;
        private const float JitterReduction = 0.1f;
        private static float LagReduction => 0.005f;
        
        private static readonly double3 D1 = new(1, 1, 1);


        public static void FilterEcef(ref JobVectorFilterData data, in float deltaTime)
        {
            // Velocity is measured against the filtered position, not the previous raw one.
            // deltaTime must be positive, because zero gives infinite or NaN components.
            data.CurrentVelocity = (data.CurrentPosition - data.FilteredPosition) / deltaTime;
            double3 alpha;
            data.FilteredVelocity = Filter(in data.CurrentVelocity, in data.FilteredVelocity, CalculateAlpha(in D1, in deltaTime));
            // Per axis the position cutoff is 0.1 + 0.005·|velocity|; for example, a speed of 20
            // on an axis gives a cutoff of 0.2.
            alpha = JitterReduction + LagReduction * math.abs(data.FilteredVelocity);
            data.FilteredPosition = Filter(in data.CurrentPosition, in data.FilteredPosition, CalculateAlpha(in alpha, in deltaTime));
        }

        private static double3 Filter(in double3 current, in double3 previous, in double3 alpha)
        {
            return alpha * current + (1 - alpha) * previous;
        }

        private static double3 CalculateAlpha(in double3 cutoff, in float deltaTime)
        {
            var tau = 1/cutoff / (2 * math.PI);
            // tau = 1/(2π·cutoff) and alpha = 1/(1 + tau/dt), clamped to [0,1]; for example,
            // cutoff 1 and dt 0.02 give tau ≈ 0.159 and alpha ≈ 0.112.
            return math.clamp(1 / (1 + tau / deltaTime), double3.zero, double3.zero + 1);
        }
    }
}
