/*
 * Provides the shared base for category settings containers: the constructor stores the
 * configuration and copies its category name into protected fields, while subclasses supply the
 * configuration, the category, the dirty flag, the raw key-to-item dictionary and typed get and
 * set by key. GetSettingKeys builds its result from that dictionary, so every key it returns is
 * one the dictionary held at the moment of the call.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine.Scripting;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    
    /// <summary>
    /// Abstract base class for settings container. Implements all basic functionality of settings container independent from settings.
    /// Keys always match the property names.
    /// </summary>
    [Serializable]
    public abstract class BaseCategorySettingsContainer : ICategorySettingsContainer
    {
        #region Fields: ISettingContainer

        protected ICategorySettingsContainerConfiguration _settingsContainerConfiguration;
        protected string _categoryName = "ContainerName";

        #endregion Fields: ISettingContainer

        #region Constructors

        /// <summary>
        /// Reads Category from the argument straight away, so a null configuration throws here, and
        /// the initializer value of _categoryName is always replaced by the configuration's
        /// category.
        /// </summary>
        public BaseCategorySettingsContainer(ICategorySettingsContainerConfiguration settingsContainerConfiguration)
        {
            _settingsContainerConfiguration = settingsContainerConfiguration;
            _categoryName = settingsContainerConfiguration.Category;
        }

        #endregion Constructors

        #region Properties: ISettingsContainer

        public abstract ICategorySettingsContainerConfiguration SettingsContainerConfiguration
        {
            get;
        }

        public abstract string Category
        {
            get;
        }

        public abstract bool IsDirty
        {
            get;
            set;
        }

        public abstract Dictionary<string, ISettingsItem> SettingsRaw
        {
            get;
        }

        #endregion Properties: ISettingsContainer

        #region Operations: ISettingsContainer

        public abstract bool TrySetSettingsValue<T>(string key, T value);

        /// <summary>
        /// Preserve keeps Unity's managed code stripping from removing this member.
        /// </summary>
        [Preserve]
        public abstract bool TryGetSettingsValue<T>(string key, out T value);

        #endregion Operations: ISettingsContainer

        #region Methods

        /// <summary>
        /// Copies the keys into a new list, so callers can hold, reorder or change the result
        /// without touching SettingsRaw.
        /// </summary>
        public virtual List<string> GetSettingKeys() { return new List<string>(SettingsRaw.Keys); }


        #endregion Methods
    }
}
