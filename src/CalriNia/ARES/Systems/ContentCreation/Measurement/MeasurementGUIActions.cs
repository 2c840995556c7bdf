/*
 * Holds the action delegates that the measurement panel invokes: deleting or renaming a
 * measurement, toggling measuring, switching mode by index, and reading the current units system.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementGUIActions : CalriNiaGUIActions
    {
        
        public Action<DistanceMeasurement> DeleteMeasurement;
        public Action<DistanceMeasurement> RenameMeasurement;

        public Action<bool> ToggleCanMeasure;
        public Action<int> ChangeMeasurementMode;
        
        public Func<VeldeLin.Utilities.FloatUtilities.FloatUtilities.System> GetCurrentUnitsSystem;
    }
}
