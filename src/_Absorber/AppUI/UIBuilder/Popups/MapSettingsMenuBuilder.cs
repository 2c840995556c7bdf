/*
 * Opens a map settings popup each time the MapSettingsMenu ping arrives on the popup stream. Start
 * subscribes the ping handler and OnDestroy removes it; each ping runs BuildPopup, which creates a
 * fresh element and popup and routes the popup's close event to CloseWindow, which releases both
 * references.
 */
using System;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.Popups {
    [AbsLog]
    [Obsolete]
    public partial class MapSettingsMenuBuilder : MonoBehaviour {
        
        /// <summary>
        /// This processor carries no data, so the handler reacts to the ping alone.
        /// </summary>
        private readonly SignalProcessor<StreamId.Popup> _editMapSignal =
            new SignalProcessor<StreamId.Popup>(StreamId.Popup.MapSettingsMenu);
        
        private MapSettingsMenuElement _menuVisuals;
        private IPopupData _currentPopup;

        private void Start() {
            _editMapSignal.PingReceived += OnEditMapSettingsPinged;
        }

        private void OnDestroy() {
            _editMapSignal.PingReceived -= OnEditMapSettingsPinged;
        }

        public void BuildPopup() {
            _menuVisuals = new MapSettingsMenuElement();
            _currentPopup = new ElementPopup(_menuVisuals);
            // Routing ClosePopup here means the references are also cleared when the popup closes
            // itself.
            _currentPopup.ClosePopup += CloseWindow;
            _currentPopup.Show();
        }

        private void OnEditMapSettingsPinged() {
            BuildPopup();
        }
        


        /// <summary>
        /// Closes the popup and drops both references so the next ping builds a new window.
        /// </summary>
        void CloseWindow() {
            // The null-conditional lets this run even when no popup was built.
            _currentPopup?.Close();
            _currentPopup = null;
            _menuVisuals = null;
        }
    }
}
