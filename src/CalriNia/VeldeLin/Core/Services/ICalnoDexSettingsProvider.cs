using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Application settings provider.
    /// </summary>
    public interface ICalnoDexSettingsProvider : IVeldeLinService
    {
        /// <summary>
        /// Handles data changed events.
        /// </summary>
        event Action<IParsedSettingsContainer, bool> SettingsDataChanged;

        /// <summary>
        /// Handles ready-to-use events.
        /// </summary>
        event Action SettingsReadyToUse;
        
        /// <summary>
        /// Handles containers initialized events.
        /// </summary>
        event Action SettingsContainersInitialized;

        /// <summary>
        /// Returns whether the settings containers are initialized.
        /// </summary>
        bool AreSettingsContainersInitialized { get; }

        /// <summary>
        /// Returns whether the settings containers are ready to use.
        /// </summary>
        bool SettingIsReady { get; }

        /// <summary>
        /// Returns all master containers.        
        /// </summary>
        /// <returns>Array with master containers instances.</returns>
        IMasterSettingsContainer[] GetAllMasterContainers();

        /// <summary>
        /// Returns settings a given category.
        /// </summary>
        /// <param name="category">Category name.</param>
        /// <returns>Requested settings container.</returns>
        ICategorySettingsContainer GetSettings(string category);

        /// <summary>
        /// Retrieves a value from a settings container.
        /// </summary>
        bool TryGetValueFromSettings<T>(string category, string key, out T value);

        /// <summary>
        /// Tries to set a value to a settings container.
        /// </summary>
        /// <typeparam name="T">Desired return type.</typeparam>
        /// <param name="category">Container's category.</param>
        /// <param name="key">Value key.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="markAsDirty">Marks container as dirty.</param>
        /// <returns>True if it was possible to update the value.</returns>
        bool TrySetValueToSettings<T>(string category, string key, T value, bool markAsDirty);

        /// <summary>
        /// Tries to get an initialized settings container.
        /// </summary>
        /// <param name="category">Container's category.</param>
        /// <param name="container">Initialized container, if it was found.</param>
        /// <returns>True if container was found.</returns>
        bool TryGetContainer(string category, out ICategorySettingsContainer container);

        /// <summary>
        /// Tries to initialize a settings container.
        /// Warning: Will overwrite initialized values with no confirmation.
        /// </summary>
        /// <param name="container">Container to initialize.</param>
        /// <param name="markAsDirty">Marks container as dirty.</param>
        /// <returns>True if container was initialized.</returns>
        bool TrySetContainer(ICategorySettingsContainer container, bool markAsDirty);

        /// <summary>
        /// Gets a parsed settings container.
        /// </summary>
        /// <param name="category">Category/Master.</param>
        /// <returns>Reference for a parsed settings container.</returns>
        IParsedSettingsContainer GetParsedSettingsContainer(string category);

        /// <summary>
        /// Finishes settings setup.
        /// </summary>
        void FinishSettingsSetup();

        /// <summary>
        /// Initializes all settings containers.
        /// </summary>
        void InitializeSettingsContainers(Queue<ICategorySettingsContainer> containerInstantiationQueue, bool isHandMenu);

        /// <summary>
        /// Gets multi-user settings.
        /// </summary>
        MultiUserSettings GetMultiUserSettings();

        /// <summary>
        /// These typed accessors cover single settings next to the generic TryGetValueFromSettings
        /// and TrySetValueToSettings.
        /// </summary>
        bool GetShowWelcomePanel();

        void SetShowWelcomePanel(bool showWelcomePanel);

        bool GetShowVersionPanel();

        /// <summary>
        /// The version is stored as a string, so any comparison with another version depends on how
        /// the caller parses it.
        /// </summary>
        string GetLastAvailableAppVersion();

        void SetShowVersionChecker(bool showOnStart);

        void SetLastAvailableAppVersion(string lastAvailableVersion);

        /// <summary>
        /// License expiry is passed as a string rather than a DateTime, so its format is set by
        /// whoever writes it.
        /// </summary>
        string GetLicenseTotalExpiresSettings();

        void UpdateLicenseTotalExpiresSettings(string totalExpires);

        string GetLicenseServerNameSettings();

        void UpdateLicenseServerNameSettings(string licenseServerName);

        /// <summary>
        /// Roaming permission is stored as a bool with a matching update call.
        /// </summary>
        bool GetIsRoamingAllowedSetting();

        void UpdateIsRoamingAllowedSetting(bool isRoamingAllowed);
    }
}
