using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using System;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// Callbacks shared by every measurement row. GetCurrentUnitsSystem runs on each row refresh,
    /// so it must be set before rows get values.
    /// </summary>
    public class MeasurementListItemActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<DistanceMeasurement> DeleteMeasurement;
        public Action<DistanceMeasurement> RenameMeasurement;

        public Func<FloatUtilities.System> GetCurrentUnitsSystem;
    }
}
