/*
 * Binds an owner component to StaticPositioningStrategyJob and turns each new network location
 * into job data: the location is converted to a LatLonAlt, written into a copy of the current
 * element and pushed back through UpdateJobData.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using JobIt.Runtime.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using System;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    [AbsLog]
    public class StaticPositioningJobWrapper
        : PositioningJobWrapper<StaticPositioningStrategyJob, StaticPositioningJobElement>
    {

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<StaticPositioningJobWrapper>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            
            // When a logger has already been made, a fresh Lazy is installed at subsystem
            // registration, so the next access builds a new logger.
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<StaticPositioningJobWrapper>);
        }

        public StaticPositioningJobWrapper(Component owner, StaticPositioningJobElement data) : base(owner, data)
        {
        }


        protected override void UpdateLocationInternal(NetworkLocation location)
        {
            var newData = currentData;
            newData.Location = (LatLonAlt)location;
            UpdateJobData(newData);
        }
    }
}
