/*
 * Asset of tracker debug toggles; only ShowDebugView and LogDebugSettings can be changed at
 * runtime, the others are read-only once serialized.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Settings/Debug Settings ", fileName = "TrackerDebugSettingsProfile.asset", order = 1)]
    public class TrackerDebugSettings : ScriptableObject
    {
        [SerializeField]
        private bool _showDebugView;
        [SerializeField]
        private bool _showLineModel;
        [SerializeField]
        private bool _writeAutoInitLearningImages;
        /// <summary>
        /// Defaults to true, so a newly created asset logs unless this is turned off.
        /// </summary>
        [SerializeField]
        private bool _logDebugSettings= true;
        
        public bool ShowDebugView
        {
            get => _showDebugView;
            // Setting the debug view also sets the line-model flag to the same value, so both
            // switch together; ShowLineModel has no setter of its own.
            set
            {
                _showDebugView = value;
                _showLineModel = value;
            }
        }
        public bool ShowLineModel => _showLineModel;
        public bool WriteAutoInitLearningImages => _writeAutoInitLearningImages;
        public bool LogDebugSettings
        {
            get => _logDebugSettings;
            set => _logDebugSettings = value;
        }
    }
}
