/*
 * Holds two master settings containers, one general and one for the hand menu, each mapping
 * category names to category containers, and routes reads and writes by category across both.
 * Initialize builds the two masters, InitializeSettingsContainers fills one of them from a queue,
 * and FinishSettingsSetup marks the settings ready and reports that initialization has completed.
 * A write that succeeds wraps the category container in a parsed view and raises
 * SettingsDataChanged through RunOnMainThread. The remaining public methods are typed accessors
 * for fixed keys, mostly in the HandMenu category.
 */
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary>
    /// A "Service" that provides a way for high-level processess to persist application settings.
    /// </summary>
    public class CalnoDexSettingsProvider : BaseVeldeLinService, ICalnoDexSettingsProvider
    {
        /// <summary>
        /// Read only by InstantiateMasterContainer, so it has to be set by the constructor before
        /// Initialize runs.
        /// </summary>
        private CalnoDexSettingsProviderConfiguration _settingsProviderProfile;
        /// <summary>
        /// Only FinishSettingsSetup sets this, and nothing resets it.
        /// </summary>
        private bool _settingIsReady;
        private IMasterSettingsContainer _masterContainer;
        private IMasterSettingsContainer _handMenuMasterContainer;
        /// <summary>
        /// The order here sets the lookup priority: GetSettings searches the general master first,
        /// so a category held by both masters resolves to the general one.
        /// </summary>
        private IMasterSettingsContainer[] _allMasterContainer;

        public event Action<IParsedSettingsContainer, bool> SettingsDataChanged;

        public event Action SettingsContainersInitialized;
        /// <summary>
        /// Set by either branch of InitializeSettingsContainers, so it becomes true after the first
        /// call, whichever master that call filled.
        /// </summary>
        public bool AreSettingsContainersInitialized { get; private set; }

        public event Action SettingsReadyToUse;
        public bool SettingIsReady { get => _settingIsReady; }

        public CalnoDexSettingsProvider(CalnoDexSettingsProviderConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            this._settingsProviderProfile = configurationProfile;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Every other member reads the master fields, so they all depend on this step; for
            // example, GetSettings calls Select on _allMasterContainer, which throws while that
            // field is still null.
            InstantiateMasterContainer();
        }

        private void InstantiateMasterContainer()
        {
            this._masterContainer = new MasterSettingsContainer(_settingsProviderProfile.SettingsContainerConfiguration);
            this._handMenuMasterContainer = new MasterSettingsContainer(_settingsProviderProfile.HandMenuSettingsContainerConfiguration);
            // The array holds the same references as the two fields, so sub containers added later
            // through the fields are also visible through the array.
            this._allMasterContainer = new IMasterSettingsContainer[] { _masterContainer, _handMenuMasterContainer };
        }

        public IMasterSettingsContainer[] GetAllMasterContainers()
        {
            return _allMasterContainer;
        }

        /// <summary>
        /// The queue is drained and left empty. Each container is stored under its own Category, so
        /// a later entry overwrites an earlier one. For example, two queued containers with
        /// category "MultiUser" leave only the second one in the master.
        /// </summary>
        public void InitializeSettingsContainers(Queue<ICategorySettingsContainer> containerInstantiationQueue, bool isHandMenu)
        {
            if (isHandMenu)
            {
                while (containerInstantiationQueue.Count > 0)
                {
                    var settingsContainer = containerInstantiationQueue.Dequeue();
                    _handMenuMasterContainer.SubSettingsContainers[settingsContainer.Category] = settingsContainer;
                }
                AreSettingsContainersInitialized = true;
                // The event is invoked directly on the calling thread, not through
                // RunOnMainThread.
                SettingsContainersInitialized?.Invoke();
                return;
            }

            while (containerInstantiationQueue.Count > 0)
            {
                var settingsContainer = containerInstantiationQueue.Dequeue();
                _masterContainer.SubSettingsContainers[settingsContainer.Category] = settingsContainer;
            }
            AreSettingsContainersInitialized = true;
            SettingsContainersInitialized?.Invoke();
        }

        public ICategorySettingsContainer GetSettings(string category)
        {
            // The first master that holds the category wins. A null or empty category matches
            // nothing, so the loop falls through to the error log and the method returns null.
            foreach (var subcontainers in _allMasterContainer.Select(container => container.SubSettingsContainers))
            {
                if(!string.IsNullOrEmpty(category) && subcontainers.ContainsKey(category))
                    return subcontainers[category];
            }
            Debug.LogError($"Settings with category {category} are not defined.");
            return null;
        }

        [Preserve]
        public bool TryGetValueFromSettings<T>(string category, string key, out T value)
        {
            // An unknown category gives false with value set to default, so callers that ignore
            // the result get null, 0 or false.
            var settings = GetSettings(category);
            if (settings == null)
            {
                value = default;
                return false;
            }

            return settings.TryGetSettingsValue<T>(key, out value);
        }

        public bool TrySetValueToSettings<T>(string category, string key, T value, bool markAsDirty = true)
        {
            var settings = GetSettings(category);
            if (settings == null)
                return false;

            // The parsed view is built whether or not the set succeeds, but the change event is
            // raised only on success. markAsDirty is passed through to the event handlers
            // unchanged.
            var isValueSet = settings.TrySetSettingsValue<T>(key, value);
            var parsedContainer = ParseSettingsContainer(settings);
            if(isValueSet)
                OnSettingsChanged(parsedContainer, markAsDirty);
            return isValueSet;
        }

        private void OnSettingsChanged(IParsedSettingsContainer container, bool isMarkedDirty)
        {
            // The handler call is wrapped in a lambda passed to the base service's
            // RunOnMainThread, not invoked directly.
            RunOnMainThread(() => SettingsDataChanged?.Invoke(container, isMarkedDirty));
        }

        private IParsedSettingsContainer ParseSettingsContainer(ICategorySettingsContainer settingsContainer)
        {
            return new ParsedSettingsContainer(settingsContainer);
        }

        public bool TryGetContainer(string category, out ICategorySettingsContainer container)
        {
            container = GetSettings(category);
            return container != null;
        }

        public bool TrySetContainer(ICategorySettingsContainer container, bool markAsDirty)
        {
            // Only a category that a master container already holds can be set. A null container
            // throws when its Category is read.
            var holders = _allMasterContainer.Where(master => master.SubSettingsContainers.ContainsKey(container.Category)).ToList();
            if(holders.Count == 0)
            {
                Debug.LogError("Settings category doesn't exist. Set settings container failed.");
                return false;
            }

            // Unlike GetSettings, which returns only the first match, this replaces the category
            // in every master that holds it.
            foreach (var masterContainer in holders)
                masterContainer.SubSettingsContainers[container.Category] = container;
            var parsedContainer = ParseSettingsContainer(container);
            OnSettingsChanged(parsedContainer, markAsDirty);
            return true;
        }

        public IParsedSettingsContainer GetParsedSettingsContainer(string category)
        {
            // The result is ignored. For an unknown category, GetSettings has already logged an
            // error, and its null is passed on to ParsedSettingsContainer.
            TryGetContainer(category, out var settingsContainer);
            return ParseSettingsContainer(settingsContainer);
        }
      
        public void FinishSettingsSetup()
        {
            // The flag is set before the event is scheduled, so handlers already see
            // SettingIsReady as true.
            this._settingIsReady = true;
            RunOnMainThread(() => SettingsReadyToUse?.Invoke());
            OnInitializationCompletedSuccessfully();
        }

        public MultiUserSettings GetMultiUserSettings()
        {
            // Each value is converted with an explicit (int) cast, which unboxes only a boxed int;
            // a stored long or string throws InvalidCastException. The key names differ from the
            // property names: BroadCastPort comes from "BroadcastPort", ConnectionPortMax from
            // "MaxPortMultiInstances", and FileRangeMin and FileRangeMax from the sharing port
            // keys.
            var parsedMultiUserSettings = GetParsedSettingsContainer("MultiUser");
            var multiUserSettings = new MultiUserSettings
            {
                ConnectionPort = (int)parsedMultiUserSettings.Settings["ConnectionPort"],
                BroadCastPort = (int)parsedMultiUserSettings.Settings["BroadcastPort"],
                ConnectionPortMax =(int)parsedMultiUserSettings.Settings["MaxPortMultiInstances"],
                FileRangeMin = (int)parsedMultiUserSettings.Settings["MinSharingPort"],
                FileRangeMax = (int)parsedMultiUserSettings.Settings["MaxSharingPort"]
            };
            return multiUserSettings;
        }


        public bool GetShowWelcomePanel()
        {
            var handMenuCategory = SettingsCategory.HandMenu;
            var parsedHandMenuSettings = GetParsedSettingsContainer(handMenuCategory.ToString());
            var settings = parsedHandMenuSettings.Settings;
            // A linear scan over the parsed pairs; when the key is absent the method returns
            // false, so the panel is not shown.
            foreach (var setting in settings)
            {
                if (setting.Key == "ShowWelcomePanel")
                {
                    return (bool)setting.Value;
                }
            }
            return false;
        }


        public void SetShowWelcomePanel(bool showWelcomePanel)
        {
            var mainMenuCategory = SettingsCategory.HandMenu;
            // markAsDirty is left at its default of true, so each setter in this class raises
            // SettingsDataChanged as dirty when the write succeeds.
            TrySetValueToSettings(mainMenuCategory.ToString(), "ShowWelcomePanel", showWelcomePanel);
        }


        public bool GetShowVersionPanel()
        {
            var handMenuCategory = SettingsCategory.HandMenu;
            var parsedHandMenuSettings = GetParsedSettingsContainer(handMenuCategory.ToString());
            var settings = parsedHandMenuSettings.Settings;
            foreach (var setting in settings)
            {
                if (setting.Key == "ShowVersionChecker")
                {
                    return (bool)setting.Value;
                }
            }
            return false;
        }

        public void SetShowVersionChecker(bool showOnStart)
        {
            var handMenuCategory = SettingsCategory.HandMenu;
            TrySetValueToSettings(handMenuCategory.ToString(), "ShowVersionChecker", showOnStart);
        }

        public string GetLastAvailableAppVersion()
        {
            var handMenuCategory = SettingsCategory.HandMenu;
            var parsedHandMenuSettings = GetParsedSettingsContainer(handMenuCategory.ToString());
            var settings = parsedHandMenuSettings.Settings;
            foreach (var setting in settings)
            {
                if (setting.Key == "LastAvailableVersionId")
                {
                    return (string)setting.Value;
                }
            }
            // An empty string is returned when no stored version id is found.
            return "";
        }

        public void SetLastAvailableAppVersion(string lastAvailableVersion)
        {
            var handMenuCategory = SettingsCategory.HandMenu;
            TrySetValueToSettings(handMenuCategory.ToString(), "LastAvailableVersionId", lastAvailableVersion);
        }

        public string GetLicenseTotalExpiresSettings()
        {
            var category = SettingsCategory.HandMenu;
            var key = "SpaceLicenseTotalExpiresDate";
            // The bool result is ignored. When the HandMenu category is missing,
            // TryGetValueFromSettings sets the out value to default, so this returns null.
            this.TryGetValueFromSettings(category.ToString(), key, out string licenseTotalExpiration);
            return licenseTotalExpiration;
        }

        public void UpdateLicenseTotalExpiresSettings(string totalExpires)
        {
            var category = SettingsCategory.HandMenu;
            var key = "SpaceLicenseTotalExpiresDate";
            this.TrySetValueToSettings(category.ToString(), key, totalExpires);
        }

        public string GetLicenseServerNameSettings()
        {
            var category = SettingsCategory.HandMenu;
            var key = "LicensingServerName";
            this.TryGetValueFromSettings(category.ToString(), key, out string licensingServerName);
            // As with the expiry date, a missing category yields null.
            return licensingServerName;
        }

        public void UpdateLicenseServerNameSettings(string licensingServerName)
        {
            var category = SettingsCategory.HandMenu;
            var key = "LicensingServerName";
            this.TrySetValueToSettings(category.ToString(), key, licensingServerName);
        }

        public bool GetIsRoamingAllowedSetting()
        {
            var category = SettingsCategory.HandMenu;
            var key = "IsRoamingAllowed";
            // The result is ignored, so when the HandMenu category is missing this returns the
            // default false.
            this.TryGetValueFromSettings(category.ToString(), key, out bool isRoamingAllowed);
            return isRoamingAllowed;
        }

        public void UpdateIsRoamingAllowedSetting(bool isRoamingAllowed)
        {
            var category = SettingsCategory.HandMenu;
            var key = "IsRoamingAllowed";
            this.TrySetValueToSettings(category.ToString(), key, isRoamingAllowed);
        }
    }
}
