/*
 * Per-object state for JobMapVectorFilter.FilterEcef. The filtered position starts at the first
 * raw position and both velocities start at zero, so the first update starts with no jump.
 */
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Mathematics;

namespace _Absorber.Core.Jobs.Utility
{
    [GenerateTestsForBurstCompatibility]
    public record struct JobVectorFilterData(double3 CurrentPosition)
    {
        #region Variables
        public double3 CurrentPosition = CurrentPosition;
        public double3 FilteredPosition = CurrentPosition;
        public double3 CurrentVelocity = double3.zero;
        public double3 FilteredVelocity = double3.zero;
        #endregion
    }
}
