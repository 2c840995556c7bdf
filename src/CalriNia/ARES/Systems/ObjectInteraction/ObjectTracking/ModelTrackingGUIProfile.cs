/*
 * Asset, creatable from the editor's Create menu, that stores the widget prefab and tracking color
 * set for the model tracking GUI and exposes both read-only.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{

    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Model Tracking GUI Profile",
        fileName = "ModelTrackingGUIProfile.asset", order = 1)]
    public class ModelTrackingGUIProfile : BaseCalnoDexGUIProfile
    {
        [SerializeField] private ModelTrackingWidgetHandler widgetHandlerPrefab;
        /// <summary>
        /// These colors are what the widget maps tracking states onto for its texts and indicators.
        /// </summary>
        [SerializeField] private TrackingColorSet _trackingColorSet;
        public ModelTrackingWidgetHandler WidgetHandlerPrefab => widgetHandlerPrefab;
        public TrackingColorSet TrackingColorSet => _trackingColorSet;
    }
}
