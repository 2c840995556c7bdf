using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// GUI controller of the measurement tool: creates the measurement objects and the cursor.
    /// </summary>
    public interface IMeasurementManagerGUIController : IGuiController
    {
        BaseMeasurementObject CreateMeasurementGameObject(DistanceMeasurement measurement);

        void DestroyGUI(GameObject measurementManagerGuiElement);

        MeasurementCursorObject InstantiateCursor(Transform parent);
    }
}
