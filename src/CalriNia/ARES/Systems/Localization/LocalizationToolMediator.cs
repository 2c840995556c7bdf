/*
 * Keeps the Unity Localization selected locale in step with a Language index stored under the
 * General settings category. The stored index is loaded at once if the settings provider is ready,
 * or later on SettingsInitialized. It then follows the settings GUI: opening snapshots the index,
 * reset switches to locale 0, undo returns to the snapshot, and save writes the current index back
 * through SettingsIOMediator. Every locale change is announced through LocalizationInitialized.
 */
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using System;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Localization
{
    public class LocalizationToolMediator : BaseCalriNiaGUIMediator
    {
        private const string LANGUAGE_CATEGORY = "General";
        private const string LANGUAGE_KEY = "Language";

        [SerializeField] private SettingsManager _settingsManager;
        /// <summary>
        /// Raised with the locale index after each locale change here, not only after the first
        /// load, so listeners can refresh on every switch.
        /// </summary>
        public Action<int> LocalizationInitialized;
        

        private ICalnoDexSettingsProvider _settingsService => CalnoDex.ApplicationSettingsProvider;
        private SettingsIOMediator _settingsIOMediator;

        /// <summary>
        /// Index into LocalizationSettings.AvailableLocales.Locales; it starts at 0 until a stored
        /// value is loaded or a language is set.
        /// </summary>
        private int _currentLanguageIndex;
        public int CurrentLanguageIndex => _currentLanguageIndex;
        /// <summary>
        /// Snapshot that undo returns to; taken on load, when the settings GUI opens and when
        /// SetLanguage persists a choice.
        /// </summary>
        private int _lastLanguageIndex;


        [Inject]
        void Inject(SettingsIOMediator settingsIOMediator)
        {
            _settingsIOMediator = settingsIOMediator;
        }

        public override void Initialize()
        {
            // Loading reads from the provider, so before it is initialized the load is deferred to
            // SettingsInitialized.
            if (_settingsService.IsInitialized)
            {
                LoadLanguage();
            }
            else
            {
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
            }


            _settingsManager.SettingGuiOpened += SettingsSaver_SettingGuiOpened;
            _settingsManager.SettingGuiReset += SettingsSaver_SettingGuiReset;
            _settingsManager.SettingGuiSaved += SettingsSaver_AllSettingsSaved;
            _settingsManager.SettingGuiUndo += SettingsSaver_AllSettingsReset;
        }
        protected override void OnDestroy()
        {
            if (_settingsManager != null)
            {
                _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            }

            _settingsManager.SettingGuiOpened -= SettingsSaver_SettingGuiOpened;
            _settingsManager.SettingGuiReset -= SettingsSaver_SettingGuiReset;
            _settingsManager.SettingGuiSaved -= SettingsSaver_AllSettingsSaved;
            _settingsManager.SettingGuiUndo -= SettingsSaver_AllSettingsReset;
        }

        private void SettingsManager_SettingsInitialized()
        {
            LoadLanguage();
        }

        public void SetLanguage(int languageID, bool overrideDefault = false)
        {
            try
            {
                // An index outside the available locales throws inside the try, is logged, and
                // leaves both the locale and the stored index unchanged.
                var selectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[languageID];
                UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = selectedLocale;
                _currentLanguageIndex = languageID;
                LocalizationInitialized?.Invoke(_currentLanguageIndex);

                // With overrideDefault, the choice also becomes the undo point and is written to
                // the user settings, and listeners are notified a second time.
                if (overrideDefault)
                {
                    _lastLanguageIndex = _currentLanguageIndex;                    
                    SetLanguageFromSettingsContainer();
                    LocalizationInitialized?.Invoke(_currentLanguageIndex);
                }
            }
            catch (Exception err)
            {
                Debug.LogError(err);
            }
        }

        private void SetLanguageFromSettingsContainer()
        {
            // Each step returns early on failure, so the user file is only saved after the value
            // was written and the General container was found.
            if (!SettingsProvider.TrySetValueToSettings(LANGUAGE_CATEGORY, LANGUAGE_KEY, _currentLanguageIndex, false))
            {
                return;
            }

            if (!SettingsProvider.TryGetContainer(LANGUAGE_CATEGORY, out ICategorySettingsContainer categorySettings))
            {
                return;
            }

            _settingsIOMediator.SaveSettings(categorySettings, SettingsSavedFileType.User);
        }

        private void LoadLanguage()
        {
#pragma warning disable CS0618
            // Reads the parsed General category; the CS0618 obsolete warning is silenced around
            // this one call.
            IParsedSettingsContainer parsedSettingsContainer = _settingsService.GetParsedSettingsContainer(LANGUAGE_CATEGORY);
#pragma warning restore CS0618

            // If no Language entry exists the current index is kept; for example, with no stored
            // entry and no earlier SetLanguage call, locale 0 is selected.
            GetLanguageFromSettingsContainer(parsedSettingsContainer);

            var selectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[_currentLanguageIndex];
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = selectedLocale;
            _lastLanguageIndex = _currentLanguageIndex;
            LocalizationInitialized?.Invoke(_currentLanguageIndex);
        }

        private void GetLanguageFromSettingsContainer(IParsedSettingsContainer settingsContainer)
        {
            foreach (var parsedSetting in settingsContainer.Settings)
            {
                if (parsedSetting.Key == LANGUAGE_KEY)
                {
                    _currentLanguageIndex = (int)parsedSetting.Value;
                }
            }
        }

        private void SettingsSaver_SettingGuiOpened()
        {
            // Snapshots the index so undo can return to it; for example, open at 2, reset to 0,
            // and undo restores 2.
            _lastLanguageIndex = _currentLanguageIndex;
        }
        private void SettingsSaver_SettingGuiReset()
        {
            // Selects locale 0 without saving and without touching the snapshot, so undo can still
            // go back.
            var selectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[0];
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = selectedLocale;
            _currentLanguageIndex = 0;
            LocalizationInitialized?.Invoke(_currentLanguageIndex);
        }
        private void SettingsSaver_AllSettingsReset()
        {
            var selectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[_lastLanguageIndex];
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = selectedLocale;
            LocalizationInitialized?.Invoke(_lastLanguageIndex);
            _currentLanguageIndex = _lastLanguageIndex;
        }
        private void SettingsSaver_AllSettingsSaved()
        {
            var selectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[_currentLanguageIndex];
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = selectedLocale;
            SetLanguageFromSettingsContainer();
            LocalizationInitialized?.Invoke(_currentLanguageIndex);
        }
    }
}
