/*
 * Root asset for model tracking: it references the control and debug setting assets and holds two
 * profile lists, each selected by a string key. Lookups by key fall back to the current key when
 * given null, log an exception when nothing matches and return null, and the index methods turn
 * that null into -1. CreateCopy produces a runtime copy in which the control settings, debug
 * settings and every profile's parameters object are cloned, so changes made on the copy do not
 * reach the source assets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    /// <summary>
    /// Stores settings used for model based tracking with VisionLib
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Settings/Tracking Settings", fileName = "TrackingSettingsProfile.asset", order = 1)]
    public class TrackingSettings : ScriptableObject
    {
        [SerializeField]
        private TrackerControlSettings _trackerControlSettings;

        /// <summary>
        /// Matched against TrackingProfile.Identifier whenever a profile lookup is called without a
        /// key.
        /// </summary>
        [SerializeField]
        private string _currentProfileKey;
        /// <summary>
        /// Same role for the sensitive profile list.
        /// </summary>
        [SerializeField]
        private string _currentSensitiveProfileKey;

        [SerializeField]
        private List<TrackingProfile> _trackingProfiles;
        [SerializeField]
        private List<TrackingSensitiveProfile> _trackingSensitiveProfiles;


        [SerializeField]
        private TrackerDebugSettings _debugSettings;

        public TrackerControlSettings TrackerControlSettings => _trackerControlSettings;
        /// <summary>
        /// Read-only wrappers over the live lists: nothing can be added or removed through them,
        /// but later changes to the lists still show through.
        /// </summary>
        public ReadOnlyCollection<TrackingProfile> TrackingProfiles => _trackingProfiles.AsReadOnly();
        public ReadOnlyCollection<TrackingSensitiveProfile> TrackingSensitiveProfiles => _trackingSensitiveProfiles.AsReadOnly();
        public TrackerDebugSettings DebugSettings => _debugSettings;


        public string CurrentProfileKey
        {
            get => _currentProfileKey;
            set => _currentProfileKey = value;
        }

        public string CurrentSensitiveProfileKey
        {
            get => _currentSensitiveProfileKey;
            set => _currentSensitiveProfileKey = value;
        }

        /// <summary>
        /// If set to true the app should inform the user that the target model's pose has changed
        /// and a new learning is necessary.
        /// </summary>
        public bool RelearnNecessary { get; set; }


        /// <summary>
        /// Returns the list position of the profile found by GetTrackingProfileByKey, or -1 if none
        /// matches; for example, with a null argument, CurrentProfileKey "b" and identifiers
        /// "a","b", the result is 1.
        /// </summary>
        public int GetTrackingProfileIndex(string value = null)
        {
            var profile = GetTrackingProfileByKey(value);
            if (profile == null)
            {
                return -1;
            }
            return _trackingProfiles.IndexOf(profile);
        }

        public TrackingProfile GetTrackingProfileByKey(string value = null)
        {
            if (value == null)
            {
                value = CurrentProfileKey;
            }

            // With duplicate identifiers the first profile in the list wins; the string comparison
            // is ordinal and case-sensitive.
            var profile = _trackingProfiles.FirstOrDefault(t => t.Identifier == value);
            if (profile == null)
            {
                // Logs instead of throwing, so callers receive null and must check for it.
                Debug.LogException(new ArgumentException("No tracking profile found with value " + value));
            }

            return profile;
        }

        public int GetTrackingSensitiveProfileIndex(string value = null)
        {
            var profile = GetTrackingSensitiveProfileByKey(value);
            if (profile == null)
            {
                return -1;
            }
            return _trackingSensitiveProfiles.IndexOf(profile);

        }
        /// <summary>
        /// Mirrors GetTrackingProfileByKey for the sensitive list, falling back to
        /// CurrentSensitiveProfileKey.
        /// </summary>
        public TrackingSensitiveProfile  GetTrackingSensitiveProfileByKey(string value = null)
        {
            if (value == null)
            {
                value = CurrentSensitiveProfileKey;
            }

            var profile = _trackingSensitiveProfiles.FirstOrDefault(t => t.Identifier == value);
            if (profile == null)
            {
                Debug.LogException(new ArgumentException("No tracking profile found with value " + value));
            }

            return profile;
        }

        public TrackingSettings CreateCopy()
        {
            // Instantiate copies the serialized data, but references to other assets, such as the
            // control and debug settings and each profile's parameters, still point at the
            // originals, so they are replaced with clones below.
            var settings = Instantiate(this);
            settings._trackerControlSettings = UnityEngine.Object.Instantiate(TrackerControlSettings);
            
            // Rebuilds each profile with its own cloned parameters asset; list order is kept, so
            // indices from GetTrackingProfileIndex stay valid on the copy.
            var profiles = new List<TrackingProfile>();
            foreach (var trackingProfile in TrackingProfiles)
            {
                var profile = trackingProfile.CreateCopy<TrackingProfile>();
                profiles.Add(profile);
            }

            settings._trackingProfiles = profiles;

            var sensitiveProfiles = new List<TrackingSensitiveProfile>();
            foreach (var sensitiveProfile in TrackingSensitiveProfiles)
            {
                var profile = sensitiveProfile.CreateCopy<TrackingSensitiveProfile>();
                sensitiveProfiles.Add(profile);
            }

            settings._trackingSensitiveProfiles = sensitiveProfiles;

            var debugSettings = Instantiate(DebugSettings);
            settings._debugSettings = debugSettings;
            return settings;
        }
    }
}
