/*
 * Holds one timed piece of work, with its start time, duration in milliseconds and marker, and
 * orders instances by start time, earlier first.
 */
using System;

namespace CalriNia.Assembly.TimeMarkers
{
    public class WorkTime : IComparable<WorkTime>
    {
        public DateTime StartTime;
        public double WorkTimeMs;
        public TimeMarker TimeMarker;

        public int CompareTo(WorkTime other)
        {
            var differenceMs = (StartTime - other.StartTime).TotalMilliseconds;
            if (differenceMs > 0)
                return 1;
            if (differenceMs < 0)
                return -1;
            if (differenceMs == 0)
                return 0;

            throw new ArgumentOutOfRangeException();
        }
    }
}
