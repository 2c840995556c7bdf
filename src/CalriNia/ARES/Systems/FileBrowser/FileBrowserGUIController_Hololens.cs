/*
 * HoloLens controller that instantiates the file browser prefab from the profile under the GUI
 * anchor, initializes it with the GUI actions, and forwards directory listings and Omniverse
 * toggle states to it. The prefab is created only while _browser is null, and DestroyGui clears
 * that reference, so each open-close cycle builds a fresh instance. The forwarding methods do
 * nothing while no browser exists.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileUtils;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;
using UtilityBox;
using UtilityBox.MixedReality;
using Zenject;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class FileBrowserGUIController_Hololens : BaseUiController, IFileBrowserGUIController
    {
        public FileBrowserGuiElement FileBrowserGuiElement => _browser;

        private FileBrowserGUIProfile _profile;
        private FileBrowserGUIActions _actions;
        private FileBrowserGuiElement _browser;
        private DetachablePanel _detachablePanel;
        
        
        public FileBrowserGUIController_Hololens(FileBrowserGUIProfile profile, FileBrowserGUIActions actions) : base(actions)
        {
            _profile = profile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            if (_browser == null)
            {
                // The prefab root must carry both FileBrowserGuiElement and DetachablePanel; the
                // instance is parented to GuiAnchor and the panel is anchored to the same
                // transform.
                GameObject browserParent = UnityEngine.Object.Instantiate(_profile.BrowserBase, GuiAnchor);
                _browser = browserParent.GetComponent<FileBrowserGuiElement>();
                _detachablePanel = browserParent.GetComponent<DetachablePanel>();
                _browser.Initialize(_actions,_profile, OnDestroyBrowser);
                _detachablePanel.SetAnchor(GuiAnchor);

                return InitializeGUI(browserParent);
            }

            // A call while a browser already exists returns null instead of creating a second one.
            return null;
        }

        public void SetOmniverseToggleEnabled(bool isEnabled)
        {
            if (_browser)
            {
                _browser.SetOmniverseToggleEnabled(isEnabled);
            }
        }

        public void SetOmniverseToggled(bool isToggled)
        {
            if (_browser)
            {
                _browser.SetOmniverseToggled(isToggled);
            }
        }

        public void SetLocalDriveToggled(bool isToggled)
        {
            if (_browser)
            {
                _browser.SetLocalDriveToggled(isToggled);
            }
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_browser != null)
            {
                GameObject gameObject = _browser.gameObject;
                // Cleared before destroying so the next InitializeGUI builds a new browser and
                // setter calls skip the object being destroyed.
                _browser = null;
                return DestroyGui(gameObject, true);
            }

            return null;
        }

        private void OnDestroyBrowser()
        {
        }

        public void UpdateDirectory(ICalriNiaDirectory directory, List<ICalriNiaDirectoryContentFilter> filters,
            bool disableSwitchDirectories, FileCategory fileCategory)
        {
            // Null-conditional, so listing updates made while the GUI is closed are dropped.
            _browser?.UpdateList(directory, filters, disableSwitchDirectories, fileCategory);
        }
    }
}
