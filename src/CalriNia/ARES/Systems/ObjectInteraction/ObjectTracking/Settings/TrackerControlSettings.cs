/*
 * Editor-created asset holding the selected field-of-view and snapping modes alongside the lists
 * of labeled entries to choose from. Callers read or set the current mode, then use the index
 * methods to find which entry in each list matches it. The list properties expose the entries
 * through their generic base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Settings/Tracker Control Settings ", fileName = "TrackerControlSettingsProfile.asset", order = 1)]
    public class TrackerControlSettings : ScriptableObject
    {
        [SerializeField]
        private CameraFieldOfView _currentFieldOfView;
        [SerializeField]
        private List<FieldOfViewLocaDefinition> _fieldOfViewLocaDefinitions;
        
        [SerializeField]
        private ModelSnappingMode _currentSnappingMode;
        [SerializeField]
        private List<SnappingLocaDefinition> _snappingLocaDefinitions;

        
        public CameraFieldOfView CurrentFieldOfView
        {
            get => _currentFieldOfView;
            set => _currentFieldOfView = value;
        }
        /// <summary>
        /// Builds a new list on every read, so adding or removing items in the result leaves the
        /// serialized list unchanged; the entries themselves are shared.
        /// </summary>
        public List<TrackingControlSettings<CameraFieldOfView>> FieldOfViewLocaDefinitions => _fieldOfViewLocaDefinitions.Select(d => (TrackingControlSettings<CameraFieldOfView>)d).ToList();

        public ModelSnappingMode CurrentSnappingMode
        {
            get => _currentSnappingMode;
            set => _currentSnappingMode = value;
        }
        public List<TrackingControlSettings<ModelSnappingMode>> SnappingLocaDefinitions => _snappingLocaDefinitions.Select(d => (TrackingControlSettings<ModelSnappingMode>)d).ToList();
        

        /// <summary>
        /// Returns the position of the first entry whose Mode equals the current field of view;
        /// with no match it logs an ArgumentOutOfRangeException and returns -1 instead of throwing.
        /// </summary>
        public int GetCurrentFieldOfViewDefinitionIndex()
        {
            var def = _fieldOfViewLocaDefinitions.FirstOrDefault(d => d.Mode == _currentFieldOfView);
            if (def == null)
            {
                Debug.LogException(new ArgumentOutOfRangeException());
                return -1;
            }

            return _fieldOfViewLocaDefinitions.IndexOf(def);
        }

        /// <summary>
        /// Same lookup over the snapping list; with duplicate modes the first entry wins.
        /// </summary>
        public int GetCurrentSnappingDefinitionIndex()
        {
            var def = _snappingLocaDefinitions.FirstOrDefault(d => d.Mode == _currentSnappingMode);
            if (def == null)
            {
                Debug.LogException(new ArgumentOutOfRangeException());
                return -1;
            }

            return _snappingLocaDefinitions.IndexOf(def);
        }
    }
}
