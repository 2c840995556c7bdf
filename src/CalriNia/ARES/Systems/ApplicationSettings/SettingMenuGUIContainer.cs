/*
 * Serializable container that pairs a controller type, limited to IARESSettingsGUIController
 * implementations, with a SettingMenuGUIProfile, and exposes that profile as its settings profile.
 */
using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    [Serializable]
    public class SettingMenuGUIContainer : SettingsManagerGUIContainer<SettingsManager>
    {
        [Implements(typeof(IARESSettingsGUIController), TypeGrouping.None)]
        [SerializeField]
        private SystemType _GUIController;

        [SerializeField]
        private SettingMenuGUIProfile _gUIProfile;

        public override ARESSettingsGUIProfile<SettingsManager> SettingsProfile => _gUIProfile;

        /// <summary>
        /// Copies the serialized controller type and profile into the inherited fields of the same
        /// names, which the base container reads.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            _GUIProfile = _gUIProfile;
        }
    }
}
