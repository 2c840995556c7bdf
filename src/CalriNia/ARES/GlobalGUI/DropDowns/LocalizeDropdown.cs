/*
 * Keeps a TMP_Dropdown's option texts in the current language. Awake subscribes to the global
 * locale-change event and fills the options right away, each change rebuilds them, and OnDestroy
 * unsubscribes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class LocalizeDropdown : MonoBehaviour
    {
        [SerializeField]
        private List<LocalizedString> dropdownOptions;

        private TMP_Dropdown _tmpDropdown;

        private void Awake()
        {
            if (_tmpDropdown == null)
            {
                _tmpDropdown = GetComponent<TMP_Dropdown>();
            }

            LocalizationSettings.SelectedLocaleChanged += ChangedLocale;
            ChangedLocale(LocalizationSettings.SelectedLocale);
        }

        private void OnDestroy()
        {
            // The event is static, so without this line it would keep calling into a destroyed
            // component.
            LocalizationSettings.SelectedLocaleChanged -= ChangedLocale;
        }

        private void ChangedLocale(Locale newLocale)
        {
            List<TMP_Dropdown.OptionData> listNew = new List<TMP_Dropdown.OptionData>();

            foreach (LocalizedString localizedString in dropdownOptions)
            {
                // GetLocalizedString reads the selected locale rather than the argument. The
                // options keep the order of dropdownOptions, so their indices stay stable.
                listNew.Add(new TMP_Dropdown.OptionData(localizedString.GetLocalizedString()));
            }

            _tmpDropdown.options = listNew;
        }
    }
}
