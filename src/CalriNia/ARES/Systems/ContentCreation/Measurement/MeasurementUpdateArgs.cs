/*
 * Payload describing a measurement change: the kind of update, the full measurement list, the
 * affected measurement and its name, and whether a remote user made it.
 */
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementUpdateArgs
    {
        public UpdateMode Mode;
        public List<DistanceMeasurement> Measurements = new List<DistanceMeasurement>();
        public DistanceMeasurement UpdatedMeasurement;
        public string UpdatedMeasurementName;
        public bool IsRemoteUser;
    }
}
