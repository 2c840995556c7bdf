/*
 * Writes an angle measurement's two angles into a list row's labels. Each angle is rounded to at
 * most one decimal and followed by a degree sign.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementListItemAngleInfo : CalriNiaGUIElement
    {
        [SerializeField]
        private TMP_Text _innerAngleValueText;
        [SerializeField]
        private TMP_Text _outerAngleValueText;

        public void SetValues(AngleMeasurement angleMeasurement, FloatUtilities.System currentSystem)
        {
            _innerAngleValueText.text = angleMeasurement.Angle1.ToString("##0.# °");
            _outerAngleValueText.text = angleMeasurement.Angle2.ToString("##0.# °");
        }
    }
}
