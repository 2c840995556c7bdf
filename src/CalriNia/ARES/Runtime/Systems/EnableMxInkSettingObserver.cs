/*
 * Tracks the integer "MxInkControllerId" setting of the MxInk category and reports it to
 * listeners. It also fires a selected or deselected event, depending on whether the value equals
 * the inspector's _triggerValue. Start handles the value at once when the settings provider is
 * initialized, and otherwise waits for the manager's SettingsInitialized event; that handler then
 * subscribes to SettingsDataChanged for later edits. ChangeKeyValue stores a new id in the
 * provider and saves the MxInk container as JSON.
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
    public class EnableMxInkSettingObserver: MonoBehaviour
    {
        const SettingsCategory CATEGORY_NAME = SettingsCategory.MxInk;
        const string SETTING_KEY = "MxInkControllerId";
        
        public UnityEvent<int> OnValueChanged;
        [SerializeField] UnityEvent OnTriggerSelected;
        [SerializeField] UnityEvent OnTriggerDeselected;
        /// <summary>
        /// Id this instance reacts to. With a value of 2, a stored id of 2 fires OnTriggerSelected
        /// and any other id fires OnTriggerDeselected.
        /// </summary>
        [SerializeField] int _triggerValue;
        
        /// <summary>
        /// Raised together with OnValueChanged, before the trigger events, with the same freshly
        /// read id.
        /// </summary>
        public Action<int> ValueChanged;

        [Inject] SettingsManager _settingsManager;
        [Inject] SettingsIOMediator _settingsIOMediator;
        ICalnoDexSettingsProvider _settingsService;
        int _keyValue;

        public int KeyValue => _keyValue;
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

        void SettingsManager_SettingsInitialized()
        {
            // LoadBoolSetting returns the int id, and it is called again for each listener below.
            _keyValue = LoadBoolSetting();
            ValueChanged?.Invoke(LoadBoolSetting());
            OnValueChanged?.Invoke(LoadBoolSetting());
            if (_keyValue == _triggerValue)
            {
                OnTriggerSelected?.Invoke();
            }
            else
            {
                OnTriggerDeselected?.Invoke();
            }
            
            // The unsubscribe matters on the deferred path; on the immediate path no handler was
            // added, so removing it has no effect.
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            _settingsService.SettingsDataChanged += SettingsService_SettingsDataChanged;
        }
        
        void OnDestroy()
        {
            // Both guards cover an object destroyed before Start or before injection; removing a
            // handler that was never added has no effect.
            if (_settingsManager != null)
            {
                _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            }

            if (_settingsService != null)
            {
                _settingsService.SettingsDataChanged -= SettingsService_SettingsDataChanged;
            }
        }
        
        int LoadBoolSetting()
        {
            foreach (KeyValuePair<string, object> setting in _settingsService
                         .GetParsedSettingsContainer(CATEGORY_NAME.ToString()).Settings)
            {
                if (setting.Key == SETTING_KEY)
                {
                    // Unboxing needs a boxed int, so a stored long or double throws
                    // InvalidCastException. A missing entry gives 0, which also fires
                    // OnTriggerSelected when _triggerValue is 0.
                    return (int)setting.Value;
                }
            }

            return 0;
        }
        
        void SetLanguageFromSettingsContainer()
        {
            // On a rejected write the method returns without saving, though _keyValue already
            // holds the new id.
            if (!_settingsService.TrySetValueToSettings(SettingsCategory.MxInk.ToString(), SETTING_KEY, _keyValue, false))
            {
                return;
            }

            if (_settingsService.TryGetContainer(SettingsCategory.MxInk.ToString(), out var container))
            {
                _settingsIOMediator.SaveSettings(container, SettingsSavedFileType.Json);
            }
        }
        
        void SettingsService_SettingsDataChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Only MxInk containers re-read the id, and the events then follow in the same order
            // as at initialization.
            if (container.Category == CATEGORY_NAME.ToString())
            {
                _keyValue = LoadBoolSetting();
                ValueChanged?.Invoke(LoadBoolSetting());
                OnValueChanged?.Invoke(LoadBoolSetting());
                if (_keyValue == _triggerValue)
                {
                    OnTriggerSelected?.Invoke();
                }
                else
                {
                    OnTriggerDeselected?.Invoke();
                }
            }
        }
        
        public void ChangeKeyValue(int value)
        {
            _keyValue = value;
            SetLanguageFromSettingsContainer();
        }
    }
}
