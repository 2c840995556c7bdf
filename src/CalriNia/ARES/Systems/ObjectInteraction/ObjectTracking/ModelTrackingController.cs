/*
 * Builds and tears down the model-tracking GUI. The widget handler prefab is created under the app
 * UI, given the GUI actions, colour set and settings callbacks, and registered as the main GUI
 * element.
 */
using CalriNia.ARES.GlobalGUI;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class ModelTrackingController : AresUiController<ModelTrackingGUIProfile, ModelTrackingGUIActions>, IModelTrackingController
    {
        private ModelTrackingWidgetHandler _widgetHandler;

        public ModelTrackingController(ModelTrackingGUIProfile profile, CalriNiaGUIActions GUIActions) : base(profile, GUIActions)
        {
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _widgetHandler = Object.Instantiate(_guiProfile.WidgetHandlerPrefab, AppUiTransform);
            _widgetHandler.Initialize(_guiActions, _guiProfile.TrackingColorSet,
                                      OnOpenSettings, OnCloseSettings);
            
            return InitializeGUI(_widgetHandler.gameObject);
        }

        /// <summary>
        /// Settings panels are registered when they open and are destroyed with the flag set to
        /// false, while the main widget passes true.
        /// </summary>
        private void OnCloseSettings(GameObject settings)
        {
            DestroyGui(settings, false);
        }

        private void OnOpenSettings(GameObject settings)
        {
            InitializeGUI(settings);
        }

        /// <summary>
        /// Destroys the main gui
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Relies on InitializeGUI having already created _widgetHandler.
            return base.DestroyGui(_widgetHandler.gameObject, true);
        }
    }
}
