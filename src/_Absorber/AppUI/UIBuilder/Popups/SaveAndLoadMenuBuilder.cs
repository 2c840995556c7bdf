/*
 * Opens a save and load popup at the right top corner for each ping on the OpenSaveMenu command
 * stream. Any popup that is already open is closed first, so at most one exists at a time. Either
 * the controller's MenuClosed event or the popup's ClosePopup event leads to CloseMenu, which
 * closes the popup and drops both the element and the controller.
 */
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Plugins.Doozy.Runtime.SignalUtility;
using Ulink.Runtime;
using UnityEngine;

namespace _Absorber.AppUI.UIBuilder.Popups {
    [AbsLog]
    public partial class SaveAndLoadMenuBuilder : MonoBehaviour {
        
        /// <summary>
        /// Subscribed in Awake and released in OnDestroy, so pings are handled for the object's
        /// whole lifetime.
        /// </summary>
        readonly SignalProcessor<StreamId.CommandStream> _openSaveMenu = 
            new SignalProcessor<StreamId.CommandStream>(StreamId.CommandStream.OpenSaveMenu);
        private bool _isMenuOpen;
        private IPopupData _currentPopup;
        private SaveAndLoadMenuElement _menuVisuals;
        private SaveAndLoadMenuController _menuController;

        public void Awake() {
            _openSaveMenu.PingReceived += OpenSaveMenu;
        }

        public void OnDestroy() {
            _openSaveMenu.PingReceived -= OpenSaveMenu;
        }

        private void OpenSaveMenu() {
            if (_isMenuOpen) {
                CloseMenu();
            }
            _isMenuOpen = true;
            _menuVisuals = new SaveAndLoadMenuElement();
            _menuController = new SaveAndLoadMenuController();
            _menuController.MenuClosed += CloseMenu;
            _currentPopup = new ElementPopup(_menuVisuals, _menuController, true)
                .SetPosition(PopupPosition.RightTopCorner);
            _currentPopup.ClosePopup += CloseMenu;
            _currentPopup.Show();
        }
        
        private void CloseMenu() {
            _currentPopup?.Close();
            _currentPopup = null;
            _isMenuOpen = false;
            // MenuClosed is detached before the controller is dropped, so a discarded controller
            // cannot close a later menu.
            if (_menuController != null) {
                _menuController.Unbind();
                _menuController.MenuClosed -= CloseMenu;
            }
            _menuController = null;
            _menuVisuals = null;
        }
        
        
    }

}
