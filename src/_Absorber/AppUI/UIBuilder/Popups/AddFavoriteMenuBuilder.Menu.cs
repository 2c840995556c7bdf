using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using Ulink.Runtime;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    public partial class AddFavoriteMenuBuilder
    {
        /// <summary>
        /// Opens the favourite editor for the place the signal carries (a new point from the map's
        /// context menu, or an existing favourite to edit). One editor is open at a time: a new
        /// request replaces the open one without saving it.
        /// </summary>
        private void AddFavoriteDataReceived(NamedLocation? location)
        {
            if (location == null) return;
            if (_isMenuOpen) ClearMenuVisuals();

            _initialLocation = location.Value;
            _menuVisuals = new AddFavoriteMenuElement();
            _menuController = new AddFavoriteMenuController { Location = location.Value };
            _menuController.Initialize(_menuVisuals);
            _menuVisuals.userData = _menuController;
            _menuController.ApplyMenu += FinalizeMenuState;
            _menuController.CancelMenu += ClearMenuVisuals;

            _currentPopup = new ElementPopup(_menuVisuals, _menuController, true)
                .SetPosition(PopupPosition.RightTopCorner);
            _isMenuOpen = true;
            _currentPopup.Show();
        }

        /// <summary>
        /// Saves the edited place: an existing favourite (the place the editor was opened with) is
        /// updated in place, any other place is added. Nothing is saved without the favourites
        /// manager.
        /// </summary>
        private void AddFavoriteLocation(NamedLocation location)
        {
            if (!AbsorberNetworkSingleton<FavoritePlacesManager>.IsBuilt) return;

            var favorites = AbsorberNetworkSingleton<FavoritePlacesManager>.Instance;
            if (favorites.Contains(_initialLocation))
                favorites.UpdateLocation(_initialLocation, location);
            else
                favorites.Add(location);
        }
    }
}
