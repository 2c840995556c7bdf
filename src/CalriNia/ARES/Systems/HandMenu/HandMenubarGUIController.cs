using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.AppNavigation;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.HandMenu
{
    [Serializable]
    public class ARESMainMenuInvocationContainer
    {
        [Tooltip("The Menu Item that determines the invocation of the GUIMediator's GUI.")]
        public MainMenuItemId MenuItemID;

        [TypeConstraint(typeof(BaseCalriNiaGUIMediator))]
        [Tooltip("The GUIMediator that responds to the Menu Item Click.")]
        public MonoBehaviour GUIMediator;
    }

    /// <summary>
    /// HandMenubarGUIController manages actions for the HandMenu Bar.
    /// </summary>
    public class HandMenubarGUIController : BaseUiController, IARESHandMenuGUIController
    {
        private HandMenubarGUIProfile _GUIProfile;
        private HandMenuActions _actions;
        private HandMenubarGUIElement _handMenubarGUIElement;
        private Vector3 _overridePosition = Vector3.zero;
        private Quaternion _overrideRotation = Quaternion.identity;
        private Handedness _currentHandedness;
        private Transform _handConstraintTransform;
        private GameObject _handMenuBarUiObject;
        private HandMenubarMediator _handMenubarMediator;

        private readonly DetachedMenuManager _detachedMenuManager;
        private AresSettingSerializer _settingSerializer;

        /// <summary>
        /// Constructor for the <see cref="HandMenubarGUIController"/> class.
        /// </summary>
        /// <param name="gUIProfile">GUIProfile that contains the settings for the HandMenu Bar GUI.</param>
        /// <param name="actions">Actions that can reference methods to defined methods.</param>
        public HandMenubarGUIController(HandMenubarGUIProfile gUIProfile, HandMenuActions actions) : base(actions)
        {
            _GUIProfile = gUIProfile;
            _actions = actions;
            _detachedMenuManager = new DetachedMenuManager(this);
        }

        /// <summary>
        /// Gets or sets the GUI profile for the Hand Menu Bar.
        /// </summary>
        public HandMenubarGUIProfile GUIProfile
        {
            get => _GUIProfile;
            set => _GUIProfile = value;
        }

        /// <summary>
        /// Gets or sets the actions associated with the Hand Menu Bar.
        /// </summary>
        public HandMenuActions Actions
        {
            get => _actions;
            set => _actions = value;
        }

        /// <summary>
        /// Returns the currently attached detachable menu.
        /// </summary>
        public DetachableMenu CurrentDetachableMenu => _detachedMenuManager.AttachedMenu;

        /// <summary>
        /// Provides access to all open menus in the app.
        /// </summary>
        public Dictionary<DetachableMenu, MainMenuItemId> AllMenus =>
            _detachedMenuManager.AllOpenMenus;

        /// <summary>
        /// Provides access to all detached menus by their ID.
        /// </summary>
        public Dictionary<MainMenuItemId, DetachableMenu> DetachedMenusById =>
            _detachedMenuManager.DetachedMenusById;

        /// <summary>
        /// Provides access to all loaded menus.
        /// </summary>
        public List<MenuData> LoadedMenus => _detachedMenuManager.LoadedMenus;

        /// <summary>
        /// Stays null until CreateHandMainMenuAnchor runs. OpenMenuItem on a detached menu and
        /// UpdateDetachableMenuAnchor dereference it, so the anchor must exist before any
        /// detachable menu opens.
        /// </summary>
        public MenuAnchor HandMenuAnchor { get; private set; }

        /// <summary>
        /// Sets the HandMenubar Medator to the given HandMenubarMediator.
        /// </summary>
        /// <param name="handMenubarMediator">HandMenubar Mediator that is passed to the HandMenubar GUI Controller.</param>
        public void SetMenubarMediator(HandMenubarMediator handMenubarMediator)
        {
            _handMenubarMediator = handMenubarMediator;
        }

        /// <summary>
        /// Creates a MenuAnchor on the client as MainMenu reference point.
        /// </summary>
        public void CreateHandMainMenuAnchor()
        {
            Transform cameraTransform = CameraCache.Main.transform;
            Vector3 viewDir = cameraTransform.forward;
            // Dropping the vertical part keeps the anchor upright, turned only around the vertical
            // axis. If the camera looks straight up or down, the vector becomes zero and
            // LookRotation returns identity.
            viewDir.y = 0;
            Vector3 cameraPosition = cameraTransform.position;
            Quaternion lookRotation = Quaternion.LookRotation(viewDir, Vector3.up);
            // The anchor is created only once. Later calls compute the pose but leave the existing
            // anchor where it is.
            if (HandMenuAnchor == null)
            {
                var handMenuAnchor = UnityEngine.Object.Instantiate(_GUIProfile.MenuAnchor, cameraPosition, lookRotation,
                    AppUiTransform);
                // The MenuAnchor component may sit on a child of the instantiated prefab, so the
                // search covers the object and its children.
                HandMenuAnchor = handMenuAnchor.GetComponentInChildren<MenuAnchor>();
            }
        }

        /// <summary>
        /// Opens the Menu GUI belonging to the specified menu item.
        /// </summary>
        /// <param name="menuId">ID of the menu item.</param>
        public void OpenMenuItem(MainMenuItemId menuId)
        {
            // Check if the menu is detached
            if (_detachedMenuManager.IsDetachedMenu(menuId))
            {
                // Retrieve the DetachableMenu associated with the menu
                DetachableMenu window = _detachedMenuManager.GetDetachableMenu(menuId);

                // If a DetachableMenu is found, toggle its attached state
                if (window != null)
                {
                    // Re-anchoring before the toggle gives the panel the current hand menu anchor
                    // in case it is being re-attached.
                    window.SetAnchor(HandMenuAnchor.transform);
                    window.ToggleAttachedState();
                }

                // On this path a detached menu never closes the attached one itself. If the toggle
                // raises OnAttachedStateChanged with true, the handler does that.
                return;
            }

            // Determine which menu item is currently attached
            var attachedMenuItemId = _detachedMenuManager.AttachedMenu != null
                ? _detachedMenuManager.AllOpenMenus[
                    _detachedMenuManager.AttachedMenu]
                : MainMenuItemId.None;

            // Close the currently attached menu GUI, if any
            CloseMenuGui(attachedMenuItemId);

            // Open the new menu GUI for the specified menu item
            OpenMenuGui(menuId);

            // Update the state to reflect that this menu item is now open
            _detachedMenuManager.SetCurrentOpenMenuItem(menuId);
        }


        /// <summary>
        /// Informs the Mediator to open the GUI having the specified Menu ID.
        /// </summary>
        /// <param name="menuId">ID of the menu item.</param>
        private void OpenMenuGui(MainMenuItemId menuId)
        {
            // None is the "nothing open" value, so opening or closing it does nothing and closing
            // with no attached menu is a no-op.
            if (menuId == MainMenuItemId.None) return;
            Actions?.OpenMenuGui(menuId);
        }

        /// <summary>
        /// Informs the Mediator to close the GUI having the specified Menu ID.
        /// </summary>
        /// <param name="menuId">ID of the menu item.</param>
        public void CloseMenuGui(MainMenuItemId menuId)
        {
            if (menuId == MainMenuItemId.None) return;
            Actions?.CloseMenuGui(menuId);
        }

        /// <summary>
        /// Funnily enough, this triggers a notification.
        /// </summary>
        public void ShowDisconnectNotification()
        {
            Actions?.DisconnectClientNotification();
        }
        /// <summary>
        /// Stores a copy of the saved layout in the manager, then opens each entry at its stored
        /// pose relative to appWorldTransform.
        /// </summary>
        public void OpenLoadedMenus(List<MenuData> loadedMenus, Transform appWorldTransform)
        {
            _detachedMenuManager.ResetLoadedMenus(loadedMenus);
            UpdateMenus(loadedMenus, appWorldTransform);
        }

        /// <summary>
        /// Updates the menus based on the provided menu data.
        /// </summary>
        /// <param name="menus">List of menu data to update.</param>
        /// <param name="appTransform">Transform of the application.</param>
        public void UpdateMenus(List<MenuData> menus, Transform appTransform)
        {
            foreach (var menu in menus)
            {
                var menuId = menu.MenuId;
                var functionalDataTransform = menu.Transform;

                // Check if the menu is detached and close it if it is
                if (_detachedMenuManager.IsDetachedMenu(menuId))
                {
                    // CloseMenuGui only forwards to Actions. OpenMenuItem below takes its open
                    // path only if that close removed menuId from the detached set; otherwise it
                    // toggles the existing panel.
                    CloseMenuGui(menuId);
                }

                // Open the new menu item now that the state is not in competition with old states
                OpenMenuItem(menuId);

                // Retrieve the DetachableMenu associated with the menu
                DetachableMenu window = _detachedMenuManager.GetDetachableMenu(menuId);

                // Entries whose open registered no DetachableMenu are left unplaced.
                if (window == null) continue;
                // Transform the window functional data to world space
                Vector3 position = appTransform.TransformPoint(functionalDataTransform.LocalPosition);
                Quaternion rotation = appTransform.rotation * functionalDataTransform.LocalRotation;
                window.Detach(position, rotation);
            }
        }

        /// <summary>
        /// Set the general parameters on the opened detachable window.
        /// </summary>
        /// <param name="menuId">ID for the opened detachable window.</param>
        /// <param name="guiElement">Instance of the GUI element (here, this would be the DetachableMenu component).</param>
        public void OpenDetachableMenu(MainMenuItemId menuId, ICalriNiaGUIElement guiElement)
        {
            // An explicit cast: null stays null, but any other element type throws
            // InvalidCastException, so only a DetachableMenu or null may be passed.
            var detachableMenu = (DetachableMenu)guiElement;
            if (detachableMenu != null)
            {
                // Must be registered before SetDetachableMenuParameters, which looks the id up
                // through GetMenuId and throws for an unregistered menu.
                _detachedMenuManager.AddOpenedMenu(menuId, detachableMenu);
                InitializeDetachableMenu(detachableMenu, menuId);
                // Subscribed after InitializeDetachableMenu, so any OnAttachedStateChanged raised
                // by its SetAttachedState(true) does not reach the handler.
                detachableMenu.OnAttachedStateChanged += DetachableWindow_AttachedStateChanged;
                SetDetachableMenuParameters(detachableMenu, detachableMenu.IsAttached);
            }
        }

        /// <summary>
        /// Initializes the detachable menu window
        /// </summary>
        /// <param name="detachableMenu">The instance of the detachable menu</param>
        /// <param name="menuId">The ID for the opened detachbale window</param>
        private void InitializeDetachableMenu(DetachableMenu detachableMenu, MainMenuItemId menuId)
        {
            // Every newly opened menu starts attached to the hand menu anchor, so HandMenuAnchor
            // must already exist.
            detachableMenu.SetAttachedState(true);
            detachableMenu.Initialize(menuId);
            UpdateDetachableMenuAnchor(detachableMenu);
        }

        /// <summary>
        /// Cleans detachable menu from all lists.
        /// </summary>
        /// <param name="menuItemId">MenuItemId of the detachable window.</param>
        /// <param name="guiElement">Instance of the GUI element (here, this would be the DetachableMenu component).</param>
        public void CloseDetachableMenu(MainMenuItemId menuItemId, ICalriNiaGUIElement guiElement)
        {
            var detachableMenu = (DetachableMenu)guiElement;
            if (detachableMenu != null)
            {
                _detachedMenuManager.UpdateDetachedState(menuItemId, detachableMenu, false);
                if (_detachedMenuManager.IsDetachedMenu(menuItemId))
                {
                    DetachedMenusById.Remove(menuItemId);
                }

                // Attached and open state are cleared only when this menu is the current one, so
                // closing a detached menu leaves the attached menu untouched.
                _detachedMenuManager.SetCurrentlyAttachedMenu(detachableMenu, false);
                _detachedMenuManager.SetCurrentOpenMenuItem(menuItemId, false);
                // Unsubscribed before removal from the open list, since the handler calls
                // GetMenuId, which throws for menus no longer tracked.
                detachableMenu.OnAttachedStateChanged -= DetachableWindow_AttachedStateChanged;
                _detachedMenuManager.RemoveDetachedMenu(detachableMenu);
            }
        }

        /// <summary>
        /// Event method for the detachable window that is triggered when the attached state of the window is changed.
        /// </summary>
        /// <param name="sender">The DetachableWindow reference calling the event method.</param>
        /// <param name="isAttached">Boolean value determining the attach state of the said DetachableWindow.</param>
        private void DetachableWindow_AttachedStateChanged(object sender, bool isAttached)
        {
            if (sender == null) return;
            var detachableMenu = sender as DetachableMenu;
            // we can now safely cast sender to DetachableWindow as we checked for null earlier
            if (detachableMenu == null) return;
            
            if (_detachedMenuManager == null)
            {
                Debug.LogWarning("Objects null.");
                return;
            }

            if (isAttached)
            {
                // Must run before SetDetachableMenuParameters. It reads the old attached menu;
                // once this menu becomes the attached one, it would close the menu just attached.
                _detachedMenuManager.CloseAttachedMenu();
            }

            SetDetachableMenuParameters(detachableMenu, isAttached);
        }

        /// <summary>
        /// Updates values according to the detachable window instance.
        /// </summary>
        /// <param name="detachableMenu">DetachableWindow instance triggering the changes.</param>
        /// <param name="isAttached">Boolean value determining the attach state of the said DetachableWindow.</param>
        private void SetDetachableMenuParameters(DetachableMenu detachableMenu, bool isAttached)
        {
            // Throws KeyNotFoundException unless the menu was registered through AddOpenedMenu.
            MainMenuItemId menuId = _detachedMenuManager.GetMenuId(detachableMenu);
            UpdateDetachableMenuAnchor(detachableMenu);
            _detachedMenuManager.SetCurrentOpenMenuItem(menuId, isAttached);
            _detachedMenuManager.SetCurrentlyAttachedMenu(detachableMenu, isAttached);
            _detachedMenuManager.UpdateDetachedState(menuId, detachableMenu, !isAttached);
            if (!isAttached)
            {
                _detachedMenuManager.AddDetachedMenu(menuId, detachableMenu);
            }
        }

        /// <summary>
        /// Updates the anchor of the detachable menu to use the Hand Menu Anchor.
        /// </summary>
        /// <param name="detachableMenu">The DetachableMenu instance to update.</param>
        private void UpdateDetachableMenuAnchor(DetachableMenu detachableMenu)
        {
            detachableMenu.SetAnchor(HandMenuAnchor.transform);
        }

        /// <summary>
        /// Initializes the GUI with the Hand Menu Bar GUI.
        /// </summary>
        /// <returns>Initialized Hand Menubar GUI Element.</returns>
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The bar is built only once. While it exists, further calls return null.
            if (_handMenubarGUIElement == null)
            {
                // create the needed object
                _handMenuBarUiObject = UnityEngine.Object.Instantiate(_GUIProfile.HandMenuPrefab, _handConstraintTransform);

                // get the component and initialize
                _handMenubarGUIElement = _handMenuBarUiObject.GetComponent<HandMenubarGUIElement>();
                _handMenubarGUIElement.Initialize(_currentHandedness);

                // Dereferences the mediator, so SetMenubarMediator must have been called first.
                Vector3 localPosition =
                    _handMenubarMediator.GetHandMenuBarLocalPosition(_currentHandedness);
                _handMenuBarUiObject.transform.localPosition = localPosition;

                // The serializer exists only after the bar has been built, so
                // GetViewDistanceToggleUiValue depends on InitializeGUI having run.
                _settingSerializer = new AresSettingSerializer(SettingCategory.ToolCustomization.Id, null);
                
                _handMenuBarUiObject.transform.localRotation = _overrideRotation;
            
                if (_handMenubarGUIElement == null) return null;
                StartListeningToHandMenuEvents();
                return base.InitializeGUI(_handMenuBarUiObject);
            }
            return null;
        }
        private bool GetViewDistanceToggleUiValue()
        {
            string viewDistanceKey = "ViewDistanceMode";
            return _settingSerializer.GetBoolData(viewDistanceKey, false);
        }
        
        
        
        
        /// <summary>
        /// Destroy the initialized GUI.
        /// </summary>
        /// <returns>Destroyed GUI Element.</returns>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_handMenubarGUIElement != null)
            {
                // Unsubscribing reads the element field, so it has to happen before the field is
                // nulled.
                StopListeningToHandMenuEvents();
                GameObject gameObjectToDestroy = _handMenubarGUIElement.gameObject;
                // Clearing the field lets the next InitializeGUI build a new bar.
                _handMenubarGUIElement = null;
                return base.DestroyGui(gameObjectToDestroy, true);
            }

            return null;
        }

        private void StartListeningToHandMenuEvents()
        {
            _handMenubarGUIElement.MenuButtonClicked += HandMenubarGUIElement_MenuButtonClicked;
            _handMenubarGUIElement.DisconenctButtonClicked += ShowDisconnectNotification;
        }

        private void StopListeningToHandMenuEvents()
        {
            _handMenubarGUIElement.MenuButtonClicked -= HandMenubarGUIElement_MenuButtonClicked;
            _handMenubarGUIElement.DisconenctButtonClicked -= ShowDisconnectNotification;
        }

        private void HandMenubarGUIElement_MenuButtonClicked(MainMenuItemId id)
        {
            OpenMenuItem(id);
        }

        protected void OnMainMenuToggled(bool isMenuToggled)
        {
            Actions.MainMenuToggled(isMenuToggled);
        }

        /// <inheritdoc/>
        public void PassHandedness(Handedness handedness)
        {
            // Read only when InitializeGUI builds the bar. Changing it afterwards does not affect
            // an existing bar.
            _currentHandedness = handedness;
        }

        public void PassHandConstraintTransform(Transform handConstraintTransform)
        {
            _handConstraintTransform = handConstraintTransform;
        }

        public void PassOverridePosition(Vector3 overridePosition)
        {
            _overridePosition = overridePosition;
        }

        public void PassOverrideRotation(Quaternion overrideRotation)
        {
            // Applied as the bar's local rotation only when InitializeGUI builds it. Defaults to
            // identity.
            _overrideRotation = overrideRotation;
        }

        public GameObject GetMenuObject()
        {
            return _handMenuBarUiObject;
        }
    }
}
