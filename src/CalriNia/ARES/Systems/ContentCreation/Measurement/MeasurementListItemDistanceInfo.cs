/*
 * Shows a distance measurement's length in a list row, formatted with up to two decimals in the
 * unit system the caller passes.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementListItemDistanceInfo : CalriNiaGUIElement
    {
        [SerializeField]
        private TMP_Text _lengthValueText;

        public void SetValues(DistanceMeasurement distanceMeasurement, FloatUtilities.System unitsSystem)
        {
            _lengthValueText.text = distanceMeasurement.Length.ToUnitString("##0.##", unitsSystem);
        }
    }
}
