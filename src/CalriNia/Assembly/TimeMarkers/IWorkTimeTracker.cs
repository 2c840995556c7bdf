/*
 * Contract for starting and stopping work time tracking and for reading the recorded work times
 * and their total.
 */
using System;

namespace CalriNia.Assembly.TimeMarkers
{
    public interface IWorkTimeTracker
    {
        void StartTracking();
        void StopTracking();

        WorkTime[] GetWorkTimes();

        TimeSpan GetTotalWorkTime();
    }
}
