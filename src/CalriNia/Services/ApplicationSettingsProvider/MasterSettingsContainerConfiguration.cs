/*
 * Asset that names a top-level settings container and lists its category configurations. On first
 * request it turns that list into a dictionary keyed by each entry's Category, then returns the
 * same dictionary afterwards.
 */
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Application Settings Provider/Master Settings Container Configuration",
        fileName = "MasterSettingsContainerConfiguration", order = 13)]
    /// <summary>
    /// Represents a setting container. Can include all setting types.
    /// 
    ///     Used for all settings and sub settings. 
    ///     
    /// </summary>
    public class MasterSettingsContainerConfiguration : ScriptableObject, IMasterSettingsContainerConfiguration
    {
        [SerializeField, Tooltip("Identification name")]
        private string _name = "MasterContainer";

        [SerializeField, Tooltip("All setting containers")]
        private List<BaseCategorySettingsContainerConfiguration> _subSettingsContainer = new List<BaseCategorySettingsContainerConfiguration>();
        /// <summary>
        /// Built lazily by DetermineSettingsContainerConfigurations and never rebuilt once set, so
        /// edits to the list after the first call are not reflected in it.
        /// </summary>
        private Dictionary<string, ICategorySettingsContainerConfiguration> _subSettingsContainerConfigurations;

        /// <inheritdoc cref="IMasterSettingsContainerConfiguration.Category"/>
        public string Category { get => name; }
        /// <inheritdoc cref="IMasterSettingsContainerConfiguration.Name"/>
        public string Name => _name;

        public Dictionary<string, ICategorySettingsContainerConfiguration> DetermineSettingsContainerConfigurations()
        {
            if (_subSettingsContainerConfigurations == null)
            {
                _subSettingsContainerConfigurations = new Dictionary<string, ICategorySettingsContainerConfiguration>();

                foreach (ICategorySettingsContainerConfiguration subSettingsContainer in _subSettingsContainer)
                {
                    // Duplicate categories do not stop the build: a warning is logged and the
                    // later list entry replaces the earlier one. For example, two entries that
                    // both have Category Audio leave only the second in the dictionary.
                    if(_subSettingsContainerConfigurations.ContainsKey(subSettingsContainer.Category))
                    {
                        // Category in this message is the asset's Unity object name, which can
                        // differ from _name.
                        Debug.LogWarning($"Duplicated container with same category (Category: {subSettingsContainer.Category})" +
                            $" in master settings container (Category: {Category})");
                    }
                    _subSettingsContainerConfigurations[subSettingsContainer.Category] = subSettingsContainer;
                }
            }

            return _subSettingsContainerConfigurations;
        }
    }
}
