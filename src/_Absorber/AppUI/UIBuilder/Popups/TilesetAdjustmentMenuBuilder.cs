/*
 * Opens a centered tileset adjustment popup for the tileset named in each OnAdjustTileset data
 * signal, handled only while the component is enabled. TilesetNetworkManager turns the name into a
 * tileset pin. That pin's edit tool must carry a TilesetPinEditTool, and the pin's metadata and
 * that tool together build the controller. A close from the controller's ClosePressed or from the
 * popup's ClosePopup goes through CloseMenu.
 */
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Utility.Style;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.MapSDK;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Microsoft.Maps.Unity;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.Popups {
    
    
    [AbsLog]
    public partial class TilesetAdjustmentMenuBuilder : MonoBehaviour {
        private readonly SignalProcessor<StreamId.DataStream, string> _adjustTileset =
            new SignalProcessor<StreamId.DataStream, string>(StreamId.DataStream.OnAdjustTileset);

        private bool _isMenuOpen;
        private TilesetPinEditTool _pinEditTool;
        private IPopupData _currentPopup;
        private TilesetAdjustmentMenuElement _menuVisuals;
        private TilesetAdjustmentMenuController _menuController;

        private void OnEnable() {
            _adjustTileset.DataReceived += OnAdjustTileset;
        }

        private void OnDisable() {
            _adjustTileset.DataReceived -= OnAdjustTileset;
        }

        private void OnAdjustTileset(string tilesetName) {
            if (_isMenuOpen) {
                CloseMenu();
            }
            // The flag is set before the lookups. If either lookup fails, no popup exists, and
            // CloseMenu on the next request resets the flag because it handles null fields.
            _isMenuOpen = true;
            
            if (!TilesetNetworkManager.Instance.TryGetNetworkTilesetBehaviourByName(tilesetName, out var tilesetPin)) {
                return;
            }

            // Null when the pin has no edit tool or the tool has no TilesetPinEditTool;
            // CreatePopup needs _pinEditTool to be set because the controller is built with it.
            _pinEditTool = tilesetPin.GetEditTool()?.GetComponent<TilesetPinEditTool>();
            if (_pinEditTool == null) {
                Logger.Warning(this,$"Failed to find {typeof(TilesetPinEditTool)} for tileset {tilesetName}");
                        return;
            }
            
            CreatePopup(tilesetPin.PinMetadata);
        }

        private void CreatePopup(NetworkedTilesetData tilesetData) {
            _menuVisuals = new TilesetAdjustmentMenuElement();
            _menuController = new TilesetAdjustmentMenuController(tilesetData, _pinEditTool);
            _menuController.ClosePressed += CloseMenu;
            _currentPopup = new ElementPopup(_menuVisuals, _menuController, true);
            _currentPopup.VisualElement?.AlignSelf(Align.Center);
            _currentPopup.ClosePopup += CloseMenu;
            _currentPopup.Show();
        }
        
        /// <summary>
        /// Clears the tool along with the popup and the controller, so each request looks it up
        /// again.
        /// </summary>
        private void CloseMenu() {
            _currentPopup?.Close();
            _currentPopup = null;
            _isMenuOpen = false;
            _menuController?.Unbind();
            _menuController = null;
            _menuVisuals = null;
            _pinEditTool = null;
        }
    }
}
