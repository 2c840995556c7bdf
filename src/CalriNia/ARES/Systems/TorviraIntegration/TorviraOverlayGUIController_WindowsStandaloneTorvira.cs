/*
 * Creates and drives the overlay window from a profile. Callers hand over the parent transform,
 * tab definitions, language map and language ID, and these are kept in fields until the window
 * exists. InitializeGUI then instantiates the window prefab under that parent and adds a button
 * for each stored tab. The window starts hidden and in the disconnected state. OpenGUI pushes the
 * language map into the window and shows it, and CloseGui hides it; tabs or language IDs that
 * arrive after the window exists are applied to it at once.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    public class TorviraOverlayGUIController_WindowsStandaloneTorvira : BaseUiController, ITorviraOverLayGUIController
    {
        private TorviraOverlayWindowHandlerGUIProfile _profile;
        private TorviraOverlayWindowHandlerActions _overlayActions;
        private Transform _windowParent;

        /// <summary>
        /// Keyed by tab type, so Dictionary.Add throws ArgumentException if a second definition
        /// with the same type is added.
        /// </summary>
        private Dictionary<TorviraOverlayTabType, TorviraOverlayTabDefinitionContainer>
            _tabDefinitions = new();

        private TorviraOverlayWindow _window;

        private List<TorviraOverlayLanguageDeterminationContainer>
            _languageMap;

        /// <summary>
        /// Cached so a language chosen before the window exists is still applied; InitializeGUI
        /// passes it to the window after creating it.
        /// </summary>
        private int _languageID;

        public TorviraOverlayWindow TorviraOverlayWindow
        {
            get { return _window; }
        }

        public TorviraOverlayGUIController_WindowsStandaloneTorvira(
            TorviraOverlayWindowHandlerGUIProfile profile,
            TorviraOverlayWindowHandlerActions actions) :
            base(actions)
        {
            _profile = profile;
            _overlayActions = actions;
        }

        public override void OpenGUI()
        {
            base.OpenGUI();

            // The dropdown options are rebuilt on every open, so InitializeLanguages must have
            // been called first; the window iterates the map and a null map would throw.
            _window.InitializeLanguages(_languageMap);
            _window.SetActive(true);
        }

        public override void CloseGui()
        {
            base.CloseGui();

            _window.SetActive(false);
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // Placed under the transform given to PassOverlayParentTransform; with no parent set,
            // Unity puts the instance at the scene root.
            _window = Object.Instantiate(_profile.Window, _windowParent);
            // Must run before tabs are added, because the window's AddTab falls back to the
            // profile's default button prefab that Initialize stores.
            _window.Initialize(_profile, _overlayActions);
            _window.SetLanguageDropDown(_languageID);
            _window.SetActive(false);

            foreach (var tab in _tabDefinitions.Keys)
            {
                InstantiateTab(_tabDefinitions[tab], true);
            }

            // Both stream tabs start non-interactive; the window looks up LiveStream and
            // LiveXRStream buttons by key, so both tab types must be among the definitions or this
            // throws.
            _window.SetStreamStatus(
                TorviraConnectionStatus.Disconnected,
                false);

            return base.InitializeGUI(_window.gameObject);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Unity's bool conversion is false both when the window was never created and when it
            // was already destroyed, so there is nothing to tear down.
            if (!_window)
            {
                return null;
            }

            return DestroyGui(_window.gameObject, true);
        }

        public void PassOverlayParentTransform(Transform transform)
        {
            _windowParent = transform;
        }

        public void AddTabForInstantiating(
            TorviraOverlayTabDefinitionContainer tab)
        {
            // Always stored, so the tab is also built by any later InitializeGUI.
            _tabDefinitions.Add(tab.Type, tab);

            // If the window already exists, the button is created now instead of waiting for
            // InitializeGUI.
            if (_window)
            {
                InstantiateTab(tab, true);
            }
        }

        public void SetSelected(TorviraOverlayTabType type)
        {
            _window.SetSelected(type);
        }

        public void InitializeLanguages(
            List<TorviraOverlayLanguageDeterminationContainer> languageMap)
        {
            _languageMap = languageMap;
        }

        public void SetLanguageDropDown(int languageID)
        {
            _languageID = languageID;

            // Before the window exists the ID is only cached; InitializeGUI applies it.
            if (_window != null)
            {
                _window.SetLanguageDropDown(_languageID);
            }
        }

        public void SetStreamStatus(
            TorviraConnectionStatus status,
            bool isXrViewAvailable)
        {
            _window.SetStreamStatus(status, isXrViewAvailable);
        }

        private void InstantiateTab(TorviraOverlayTabDefinitionContainer tab,
            bool initializeGUI = false)
        {
            var tabButton = _window.AddTab(tab);

            if (initializeGUI)
            {
                // Registers the button with the base controller through its GameObject overload.
                InitializeGUI(tabButton.gameObject);
            }

            // A click on the button passes its tab type to the ChangeTab action of the overlay
            // actions.
            tabButton.Initialize(_overlayActions.ChangeTab, tab);
        }

        private void ChangeTab(TorviraOverlayTabType type)
        {
            Debug.Log($"Tab changed to: {type}");
            // The null-conditional only skips the call when no actions object was given.
            _overlayActions?.ChangeTab.Invoke(type);
        }
    }
}
