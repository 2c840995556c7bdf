/*
 * Defines a serializable profile pairing an identifier, localized description and icon with a
 * ScriptableObject of parameters, plus the two concrete profile types for regular and sensitive
 * parameter assets. CreateCopy lets settings code duplicate a profile without sharing its
 * parameters asset.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [Serializable]
    public class BaseTrackingProfile<T> where T : ScriptableObject
    {
        [SerializeField]
        private string _identifier;
        [SerializeField]
        private LocalizedString _localizedDescription;
        [SerializeField]
        private T _basicParameters;
        [SerializeField]
        private Texture2D _icon;

        public string Identifier => _identifier;
        public LocalizedString LocalizedDescription => _localizedDescription;
        public Texture2D Icon => _icon;
        public T BasicParameters => _basicParameters;

        /// <summary>
        /// Builds a new TProfile whose parameters are a clone made with Object.Instantiate, so
        /// edits to the copy's parameters leave the source asset untouched; identifier and
        /// description are carried over as they are.
        /// </summary>
        public TProfile CreateCopy<TProfile>()
            where TProfile : BaseTrackingProfile<T>, new()
        {
            var parameters = UnityEngine.Object.Instantiate(BasicParameters);
            var profile = new TProfile
            {
                _identifier = Identifier,
                _localizedDescription = LocalizedDescription,
                _basicParameters = parameters
            };
            return profile;
        }
    }
    
    [Serializable]
    public class TrackingSensitiveProfile : BaseTrackingProfile<TrackingSensitiveParameters>
    {

    }

    [Serializable]
    public class TrackingProfile : BaseTrackingProfile<TrackingParameters>
    {

    }
}
