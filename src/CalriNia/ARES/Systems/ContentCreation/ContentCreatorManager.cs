/*
 * Connects the measurement panel to the measurement manager, so that once Initialize subscribes,
 * every measurement deleted from the panel is also deleted by Id through the manager.
 */
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Core.Mediators;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Manager for Measurement and Annotation of the Content Creation Panel
    /// </summary>
    public class ContentCreatorManager : BaseCalnoDexMediator
    {
        [SerializeField] private MeasurementManager _measurementManager;

        /// <summary>
        /// FormerlySerializedAs lets existing scenes and prefabs keep the value stored under the
        /// old field name.
        /// </summary>
        [FormerlySerializedAs("_measurementPanelGUIMediator")] [SerializeField]
        private MeasurementPanelMediator _measurementPanelMediator;

        public override void Initialize()
        {
            base.Initialize();
            _measurementPanelMediator.MeasurementDeleted += MeasurementPanel_MeasurementDeleted;
        }

        /// <summary>
        /// As an async void event handler, the caller that raises MeasurementDeleted does not wait
        /// for the deletion to finish.
        /// </summary>
        private async void MeasurementPanel_MeasurementDeleted(DistanceMeasurement measurement) =>
            await _measurementManager.DeleteMeasurementAsync(measurement.Id, false);
    }
}
