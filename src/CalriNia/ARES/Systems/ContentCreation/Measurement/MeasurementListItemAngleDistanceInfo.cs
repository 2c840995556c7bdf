/*
 * Fills a list row's four labels for an angle-and-distance measurement. It shows both angles in
 * degrees with at most one decimal, and both lengths in the unit system the caller passes.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementListItemAngleDistanceInfo : CalriNiaGUIElement
    {
        [SerializeField]
        private TMP_Text _innerAngleValueText;
        [SerializeField]
        private TMP_Text _outerAngleValueText;
        [SerializeField]
        private TMP_Text _length1ValueText;
        [SerializeField]
        private TMP_Text _length2ValueText;

        public void SetValues(AngleDistanceMeasurement angleDistanceMeasurement, FloatUtilities.System currentSystem)
        {
            // With "##0.#", 12.34 shows as "12.3 °" and 90.0 shows as "90 °", because a trailing
            // zero and the decimal point are dropped.
            _innerAngleValueText.text = angleDistanceMeasurement.Angle1.ToString("##0.# °");
            _outerAngleValueText.text = angleDistanceMeasurement.Angle2.ToString("##0.# °");
            _length1ValueText.text = angleDistanceMeasurement.Length.ToUnitString("##0.##", currentSystem);
            _length2ValueText.text = angleDistanceMeasurement.Length2.ToUnitString("##0.##", currentSystem);
        }
    }
}
