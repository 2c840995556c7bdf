/*
 * Bundles the delegates through which the tracking widget reads tracking state, learning status
 * and settings, and writes settings back. The widget needs no direct reference to the object that
 * supplies them.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class ModelTrackingGUIActions : CalriNiaGUIActions,IModelTrackingGui
    {
        public Action ApplyTracking;
        public Action CancelTracking;
        public Action ResetTracking;
        public Func<bool> Toggle2D;
        public Func<bool> ToggleKeepUpright;
        public Func<TrackingSettings> GetSettings;
        /// <summary>
        /// ModelTrackingWidgetHandler.Update polls this every frame, so whatever is assigned here
        /// runs once per frame while the widget is initialized.
        /// </summary>
        public Func<AresTrackingState> GetTrackingState;
        public Func<bool> IsLearning;
        /// <summary>
        /// The widget calls this when the settings window closes, passing the window's edited
        /// settings object.
        /// </summary>
        public Action<TrackingSettings> SetSettings;
        public Action<Material> SetLearningFeedbackMaterial;
    }
}
