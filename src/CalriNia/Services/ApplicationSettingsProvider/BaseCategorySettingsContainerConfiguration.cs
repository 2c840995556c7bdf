using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary>
    /// Abstract base class for settings container configuration. Implements all basic functionality of the settings container configuration independent from settings.
    /// Keys always match the property names. 
    /// </summary>
    [Serializable]
    public abstract class BaseCategorySettingsContainerConfiguration : ScriptableObject, ICategorySettingsContainerConfiguration
    {
        /// <summary>
        /// The container constructor copies this into its category name.
        /// </summary>
        public abstract string Category { get; }

        /// <summary>
        /// Returns the setting items keyed by setting name, which become the container's keys.
        /// </summary>
        public abstract Dictionary<string, ISettingsItem> DetermineSettings();
    }
}
