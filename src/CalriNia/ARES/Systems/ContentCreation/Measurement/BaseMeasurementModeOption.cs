/*
 * Editor-created asset that pairs a measurement mode with the measurement object prefab that the
 * controller instantiates for that mode.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creator/Measurement Option", fileName = "MeasurementOption")]
    public class BaseMeasurementModeOption : BaseServiceOption
    {
        public MeasurementMode Mode;

        public BaseMeasurementObject MeasurementObject;
    }
}
