/*
 * Mirrors the boolean "AudioStreaming" entry of the Other settings category onto two inspector
 * events and a C# callback, and lets UI toggle and save it. Start handles the value at once when
 * the settings provider is already initialized; otherwise it waits for the manager's
 * SettingsInitialized event. That handler then moves over to SettingsDataChanged, so later edits
 * reach the same events. ChangeKeyValue flips the cached value, writes it into the provider and
 * saves the category as JSON.
 */
using System;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Zenject;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;

namespace CalriNia.ARES.Runtime.Systems
{
    public class EnableAudioStreamSettingObserver: MonoBehaviour
    {
        const SettingsCategory CATEGORY_NAME = SettingsCategory.Other;
        const string SETTING_KEY = "AudioStreaming";
        
        [SerializeField] UnityEvent OnValueEnabled;
        [SerializeField] UnityEvent OnValueDisabled;

        public Action<bool> ValueChanged;

        [Inject] SettingsManager _settingsManager;
        [Inject] SettingsIOMediator _settingsIOMediator;
        ICalnoDexSettingsProvider _settingsService;
        /// <summary>
        /// Cached copy used by ChangeKeyValue, refreshed whenever the setting is read on
        /// initialization or on a data change.
        /// </summary>
        bool _keyValue;
        
        void Start()
        {
            _settingsService = CalnoDex.ApplicationSettingsProvider;

            if (_settingsService.IsInitialized)
            {
                SettingsManager_SettingsInitialized();
            }
            else
            {
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
            }
        }

        void OnDestroy()
        {
            // Null while Start has not run, so this guard keeps OnDestroy from throwing for an
            // object destroyed before Start.
            if (_settingsService != null)
            {
                _settingsService.SettingsDataChanged -= SettingsService_SettingsDataChanged;
            }
        }

        private void SettingsManager_SettingsInitialized()
        {
            _keyValue = LoadBoolSetting();
            // The setting is read again for each use instead of reusing _keyValue, and each read
            // walks the container anew.
            if (LoadBoolSetting())
            {
                OnValueEnabled?.Invoke();
            }
            else
            {
                OnValueDisabled?.Invoke();
            }
            ValueChanged?.Invoke(LoadBoolSetting());
            
            // Dropping the init subscription means later updates arrive only through
            // SettingsDataChanged.
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            _settingsService.SettingsDataChanged += SettingsService_SettingsDataChanged;
        }
        
        bool LoadBoolSetting()
        {
            foreach (KeyValuePair<string, object> setting in _settingsService
                         .GetParsedSettingsContainer(CATEGORY_NAME.ToString()).Settings)
            {
                if (setting.Key == SETTING_KEY)
                {
                    // The stored object must be a boxed bool or the cast throws. A missing key
                    // reads as true, so streaming counts as enabled by default.
                    return (bool)setting.Value;
                }
            }

            return true;
        }
        
        void SetLanguageFromSettingsContainer()
        {
            // If the provider rejects the value, nothing is saved and _keyValue keeps its flipped
            // state.
            if (!_settingsService.TrySetValueToSettings(SettingsCategory.Other.ToString(), SETTING_KEY, _keyValue, false))
            {
                return;
            }

            if (_settingsService.TryGetContainer(SettingsCategory.Other.ToString(), out var container))
            {
                _settingsIOMediator.SaveSettings(container, SettingsSavedFileType.Json);
            }
        }
        
        void SettingsService_SettingsDataChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Containers of other categories are ignored.
            if (container.Category == CATEGORY_NAME.ToString())
            {
                _keyValue = LoadBoolSetting();
                if (LoadBoolSetting())
                {
                    OnValueEnabled?.Invoke();
                }
                else
                {
                    OnValueDisabled?.Invoke();
                }
                ValueChanged?.Invoke(LoadBoolSetting());
            }
        }
        
        public void ChangeKeyValue()
        {
            _keyValue = !_keyValue;
            SetLanguageFromSettingsContainer();
        }
    }
}
