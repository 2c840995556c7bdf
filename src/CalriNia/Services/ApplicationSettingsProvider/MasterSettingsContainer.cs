/*
 * Holds a named top-level container built from a configuration, together with a dictionary of
 * category containers. That dictionary starts empty and is handed out directly, so callers fill
 * and change it in place.
 */
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <inheritdoc cref="IMasterSettingsContainer"/>
    [System.Serializable]
    public class MasterSettingsContainer : IMasterSettingsContainer
    {
        /// <inheritdoc cref="ISettingsContainer.Category"/>
        public string Category => _name;
        /// <inheritdoc cref="ISettingsContainer.SubSettingsContainers"/>
        public Dictionary<string, ICategorySettingsContainer> SubSettingsContainers => _subSettingsContainers;
        /// <inheritdoc cref="IMasterSettingsContainer.MasterSettingsContainerConfiguration"/>
        public IMasterSettingsContainerConfiguration MasterSettingsContainerConfiguration => _masterSettingsContainerConfiguration;

        /// <summary>
        /// Always replaced by the configuration's Name in the constructor, so this initial value is
        /// never seen from outside.
        /// </summary>
        private string _name = "MasterContainer";
        private IMasterSettingsContainerConfiguration _masterSettingsContainerConfiguration;
        /// <summary>
        /// Created empty for each instance; nothing in this class adds to it.
        /// </summary>
        private Dictionary<string, ICategorySettingsContainer> _subSettingsContainers = new Dictionary<string, ICategorySettingsContainer>();

        /// <summary> Constructor </summary>
        /// <param name="settingsContainerConfiguration"> the settings container configuration </param>
        public MasterSettingsContainer(IMasterSettingsContainerConfiguration settingsContainerConfiguration)
        {
            _masterSettingsContainerConfiguration = settingsContainerConfiguration;
            // A null configuration throws here, and a null Name leaves Category null.
            _name = settingsContainerConfiguration.Name;
        }
    }
}
