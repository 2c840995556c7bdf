/*
 * Contract for the measurement panel's controller. Callers toggle the header and set its default
 * tab, hand over a parent transform for the content body, and push measurement updates, active
 * state and the unit system to display.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// GUI controller of the measurement panel.
    /// </summary>
    public interface IMeasurementPanelGUIController : IGuiController
    {
        void EnableHeader(bool value);
        void PassContentBody(Transform parent);
        void SetHeaderDefaultTab(int i);
        void SetMeasurementActiveState(bool value);
        void UpdateHeaderLocaID();
        void UpdateMeasurement(MeasurementUpdateArgs args);
        void UpdateUnitsSystem(FloatUtilities.System system);
    }
}
