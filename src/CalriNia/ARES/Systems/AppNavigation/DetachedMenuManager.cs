using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.AppNavigation
{
    /// <summary>
    /// Manages the state and operations related to detached menus in the CalriNia ARES Systems.
    /// It handles the attachment, detachment, loading, and state management of various menus.
    /// </summary>
    public class DetachedMenuManager
    {
        /// <summary>
        /// Dictionary to keep track of all open menus and their corresponding IDs.
        /// </summary>
        private readonly Dictionary<DetachableMenu, MainMenuItemId> _allOpenMenus = new();

        /// <summary>
        /// Dictionary to manage all currently detached menus by their unique IDs.
        /// </summary>
        private readonly Dictionary<MainMenuItemId, DetachableMenu> _detachedMenusById = new();

        /// <summary>
        /// List of menu data that has been loaded in the application.
        /// </summary>
        private readonly List<MenuData> _loadedMenus = new();

        /// <summary>
        /// The currently attached detachable menu.
        /// </summary>
        private DetachableMenu _attachedMenu;

        /// <summary>
        /// The ID of the currently open menu item.
        /// </summary>
        private MainMenuItemId _openMenuItemId;

        /// <summary>
        /// Reference to the HandMenubarGUIController for menu management.
        /// </summary>
        private HandMenubarGUIController _controller;

        /// <summary>
        /// Property to access the currently attached detachable menu.
        /// </summary>
        public DetachableMenu AttachedMenu => _attachedMenu;

        /// <summary>
        /// Property to access the dictionary of all open menus.
        /// </summary>
        public Dictionary<DetachableMenu, MainMenuItemId> AllOpenMenus => _allOpenMenus;

        /// <summary>
        /// Property to access the dictionary of all detached menus by their IDs.
        /// </summary>
        public Dictionary<MainMenuItemId, DetachableMenu> DetachedMenusById => _detachedMenusById;

        /// <summary>
        /// Property to access the list of loaded menus.
        /// </summary>
        public List<MenuData> LoadedMenus => _loadedMenus;

        /// <summary>
        /// Checks if there is a currently attached menu.
        /// </summary>
        private bool HasAttachedMenu => _attachedMenu != null;

        /// <summary>
        /// Property to access the ID of the currently open menu item.
        /// </summary>
        public MainMenuItemId OpenMenuItemId => _openMenuItemId;

        /// <summary>
        /// Constructor for the DetachedMenuManager class.
        /// </summary>
        /// <param name="controller">Reference to the HandMenubarGUIController for menu management.</param>
        public DetachedMenuManager(HandMenubarGUIController controller)
        {
            // The manager keeps this controller so CloseAttachedMenu can route the close through
            // CloseMenuGui.
            _controller = controller;
        }

        /// <summary>
        /// Retrieves the MenuID associated with a detachable menu.
        /// </summary>
        /// <param name="detachableMenu">The detachable menu instance.</param>
        /// <returns>The MenuID associated with the menu.</returns>
        public MainMenuItemId GetMenuId(DetachableMenu detachableMenu) => _allOpenMenus[detachableMenu];

        /// <summary>
        /// Updates the detachment state of a menu by its ID.
        /// </summary>
        /// <param name="menuId">The ID of the menu to update.</param>
        /// <param name="detachableMenu">The DetachableMenu instance associated with the menu.</param>
        /// <param name="isDetached">A boolean that represents whether the menu is detached or not.</param>
        public void UpdateDetachedState(MainMenuItemId menuId, DetachableMenu detachableMenu, bool isDetached)
        {
            // Dictionary.Add throws on a duplicate key, so current membership is read first. A
            // call that matches the tracked state changes nothing.
            bool isMenuDetached = _detachedMenusById.ContainsKey(menuId);
            // Check if the menu isn't tracked as detached and needs to be marked as detached
            if (isDetached && !isMenuDetached)
            {
                // Only the first instance registered for an id is kept here. A later call with
                // another instance for the same id is ignored.
                _detachedMenusById.Add(menuId, detachableMenu);
            }
            // Check if the menu is tracked as detached and needs to be marked as not detached (attached)
            else if (!isDetached && isMenuDetached)
            {
                _detachedMenusById.Remove(menuId);
            }
        }

        /// <summary>
        /// Adds a detached menu to the tracking list
        /// </summary>
        /// <param name="menuId">The ID of the menu</param>
        /// <param name="detachableMenu">The instance of DetachableMenu</param>
        public void AddDetachedMenu(MainMenuItemId menuId, DetachableMenu detachableMenu)
        {
            // The indexer overwrites any entry for menuId. Unlike UpdateDetachedState this never
            // throws, and the last instance passed wins.
            DetachedMenusById[menuId] = detachableMenu;
        }

        /// <summary>
        /// Adds an opened menu to the tracking list.
        /// </summary>
        /// <param name="menuId">The ID of the menu.</param>
        /// <param name="detachableMenu">The instance of DetachableMenu.</param>
        public void AddOpenedMenu(MainMenuItemId menuId, DetachableMenu detachableMenu)
        {
            // Keyed by instance, so reopening the same instance replaces its id, while two
            // instances sharing one id both stay tracked.
            _allOpenMenus[detachableMenu] = menuId;
        }
        
        /// <summary>
        /// Sets the currently attached menu.
        /// </summary>
        /// <param name="detachableMenu">The DetachableMenu instance to set as attached.</param>
        /// <param name="isAttached">A boolean that represents whether the menu is attached or not.</param>
        public void SetCurrentlyAttachedMenu(DetachableMenu detachableMenu, bool isAttached)
        {
            // Clearing only happens when the given menu is the attached one, so reporting another
            // menu as not attached leaves the attached reference in place.
            if (isAttached)
            {
                _attachedMenu = detachableMenu;
            }
            else if (_attachedMenu == detachableMenu)
            {
                _attachedMenu = null;
            }
        }

        /// <summary>
        /// Sets the MenuId of the currently opened menu item.
        /// </summary>
        /// <param name="menuId">The MenuId associated with the menu item.</param>
        /// <param name="isMenuItemOpen">A boolean that represents whether the menu item is open.</param>
        public void SetCurrentOpenMenuItem(MainMenuItemId menuId, bool isMenuItemOpen = true)
        {
            // Closing an id that is not the open one leaves the open id unchanged. None means
            // nothing is open.
            if (isMenuItemOpen)
            {
                _openMenuItemId = menuId;
            }
            else if (_openMenuItemId == menuId)
            {
                _openMenuItemId = MainMenuItemId.None;
            }
        }
        
        /// <summary>
        /// Closes the attached menu, if any.
        /// </summary>
        public void CloseAttachedMenu()
        {
            if (HasAttachedMenu)
            {
                // The attached menu must still be in _allOpenMenus, otherwise the dictionary
                // lookup throws KeyNotFoundException.
                MainMenuItemId attachedMenuId = GetMenuId(_attachedMenu);
                // This only asks the controller to close. _attachedMenu stays set until
                // SetCurrentlyAttachedMenu reports it as not attached.
                _controller.CloseMenuGui(attachedMenuId);
            }
        }
        
        /// <summary>
        /// Removes a detached menu from the tracking list
        /// </summary>
        /// <param name="detachableMenu">The instance of DetachableMenu</param>
        public void RemoveDetachedMenu(DetachableMenu detachableMenu)
        {
            // remove it from the tracking list
            _allOpenMenus.Remove(detachableMenu);
        }
        
        /// <summary>
        /// Resets the list of loaded menus with a new list.
        /// </summary>
        /// <param name="loadedMenus">List of MenuData to reset the loaded menus with.</param>
        public void ResetLoadedMenus(List<MenuData> loadedMenus)
        {
            // Contents are copied rather than the reference kept. Passing LoadedMenus itself
            // leaves it empty, since Clear runs before AddRange.
            _loadedMenus.Clear();
            _loadedMenus.AddRange(loadedMenus);
        }

        /// <summary>
        /// Checks if a menu is in the collection of detached menus.
        /// </summary>
        /// <param name="menuItemId">The ID of the menu item to check.</param>
        /// <returns>True if the menu is detached, false otherwise.</returns>
        public bool IsDetachedMenu(MainMenuItemId menuItemId)
        {
            return _detachedMenusById.ContainsKey(menuItemId);
        }

        /// <summary>
        /// Returns the DetachableMenu associated with the specified menu ID.
        /// </summary>
        /// <param name="menuItemId">The ID of the menu to retrieve.</param>
        /// <returns>DetachableMenu associated with the specified menu ID.</returns>
        public DetachableMenu GetDetachableMenu(MainMenuItemId menuItemId)
        {
            // Linear search over open menus. With no match, FirstOrDefault yields a default pair
            // whose Key is null, so callers get null. If several instances share an id, the first
            // in enumeration order is returned.
            return _allOpenMenus.FirstOrDefault(menuMap => menuMap.Value == menuItemId).Key;
        }
    }
}
