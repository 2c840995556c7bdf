/*
 * Editor asset that supplies the measurement GUI with its mode options, its cursor prefab and a
 * helper point object.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creator/Measurement Manager GUI Profile", fileName = "MeasurementManagerGUIProfile")]
    public class MeasurementManagerGUIProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// MeasurementController searches this list by mode and uses the first match, so a
        /// duplicate mode entry is never reached.
        /// </summary>
        [SerializeField]
        private List<BaseMeasurementModeOption> _measurementModeOptions;

        [SerializeField]
        private MeasurementCursorObject _cursor;

        [SerializeField]
        private GameObject _helperPoint;

        public List<BaseMeasurementModeOption> MeasurementModeOptions => _measurementModeOptions;
        public MeasurementCursorObject Cursor => _cursor;
        public GameObject HelperPoint => _helperPoint;
    }
}
