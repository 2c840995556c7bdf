/*
 * Listens on the OpenFavoritesEditor stream for signals that carry an optional NamedLocation, and
 * when a menu session ends it commits the controller's location and closes the popup. The handler
 * is subscribed in Start and removed in OnDestroy. FinalizeMenuState acts only while both the
 * visuals and the controller are set, and ClearMenuVisuals resets them, so calling it a second
 * time does nothing.
 */
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using static Doozy.Runtime.Signals.StreamId;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    public partial class AddFavoriteMenuBuilder : MonoBehaviour
    {
        private readonly SignalProcessor<DataStream, NamedLocation?> _favoriteAdded = new(DataStream.OpenFavoritesEditor);
        private IPopupData _currentPopup;
        private AddFavoriteMenuController _menuController;
        private AddFavoriteMenuElement _menuVisuals;
        private NamedLocation _initialLocation;
        private bool _isMenuOpen;

        public void Start()
        {
            _favoriteAdded.DataReceived += AddFavoriteDataReceived;
        }

        private void OnDestroy()
        {
            _favoriteAdded.DataReceived -= AddFavoriteDataReceived;
        }

        private void FinalizeMenuState()
        {
            if (_menuVisuals == null || _menuController == null) return;
            // The finally block closes and unbinds the popup even when adding the location throws,
            // so a failed add never leaves the menu open.
            try
            {
                AddFavoriteLocation(_menuController.Location);
            }
            finally
            {
                ClearMenuVisuals();
            }
        }

        private void ClearMenuVisuals()
        {
            _currentPopup?.Close();
            _isMenuOpen = false;

            // The controller is unbound before the references are nulled; nulling _menuVisuals and
            // _menuController is what makes the guard in FinalizeMenuState return early
            // afterwards.
            _menuController?.Unbind();
            _menuController = null;
            _currentPopup = null;
            _menuVisuals = null;
        }
    }
}
