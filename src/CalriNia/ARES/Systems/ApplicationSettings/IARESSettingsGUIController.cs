/*
 * Contract for a settings window controller. It opens with the categories' header names, localized
 * titles and icons, builds and refreshes one content page per ICategorySettingsContainer, and
 * closes once saving is confirmed. It also reflects whether a multi-user session is active.
 * CurrentPresentedContainer tells callers which page is on screen.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    /// <summary>
    /// GUI controller of a settings window: one content page per category.
    /// </summary>
    public interface IARESSettingsGUIController : IGuiController
    {
        string CurrentPresentedContainer { get; }

        void OpenGUI(List<string> categoryHeaderNames, List<LocalizedString> categoryLocaIds,
            List<Texture2D> textures, ICategorySettingsContainer container);

        void CloseGUIWithSettingsSaveStateConfirmed();

        void InitializeContentPage(ICategorySettingsContainer container);

        void UpdateContentPageValues(ICategorySettingsContainer container);

        void UpdateMultiUserActiveState(bool isMultiUserActive);

        void RefreshMultiUserUi(MultiUserSettings settings);
    }
}
