/*
 * Wraps AltLockingLateUpdateJob and its AltLockingJobElement data on top of PositioningJobWrapper,
 * and overrides how an incoming network location is written into that data. UpdateLocationInternal
 * copies the current element, replaces its Location with the location converted to LatLonAlt, and
 * submits the result through UpdateJobData. The logger is created lazily on first use. It is
 * rebuilt at subsystem registration if it was already created.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using JobIt.Runtime.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    [AbsLog]
    public class AltLockingJobWrapper : PositioningJobWrapper<AltLockingLateUpdateJob, AltLockingJobElement>
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AltLockingJobWrapper>());

        private static ILogger Logger => _loggerLazy.Value;
        
        public AltLockingJobWrapper(Component owner, AltLockingJobElement data) : base(owner, data)
        {
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // The Lazy is replaced only when its value exists, so a logger built in an earlier
            // play session is not reused when static state survives into the next one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<AltLockingJobWrapper>());
            }
        }
        
        /// <summary>
        /// Alt Locking Custom Implementation (adds alt value)
        /// </summary>
        protected override void UpdateLocationInternal(NetworkLocation location)
        {
            AltLockingJobElement newData = currentData;

            newData.Location = (LatLonAlt)location;
            
            UpdateJobData(newData);
        }
    }
}
