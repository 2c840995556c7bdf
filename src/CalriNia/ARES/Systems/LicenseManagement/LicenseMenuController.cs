/*
 * Creates and tears down the license window for a detachable menu. InitializeGUI instantiates the
 * profile's LicenseWindow prefab under AppUiTransform only when no window exists, placing it at
 * GuiAnchor's position and rotation if an anchor is set, then hands the window's GameObject to the
 * base class. DestroyGui drops the reference before passing the GameObject to the base, so the
 * next open builds a fresh window.
 */
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    public class LicenseMenuController : ARESDetachableMenuGUIController, ILicenseMenuGUIController
    {
        private LicenseWindow _licenseWindow;

        private LicenseMenuGUIProfile _profile;
        private LicenseMenuActions _actions;

        public LicenseMenuController(LicenseMenuGUIProfile profile, LicenseMenuActions actions) : base(actions)
        {
            _profile = profile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            if (_licenseWindow == null)
            {
                CreateLicenseWindow();
            }

            return base.InitializeGUI(_licenseWindow.gameObject);
        }

        private void CreateLicenseWindow()
        {
            if (GuiAnchor)
            {
                var position = GuiAnchor.position;
                var rotation = GuiAnchor.rotation;
                
                _licenseWindow = GameObject.Instantiate(_profile.LicenseWindowPrefab, position, rotation, this.AppUiTransform);

                // Clearing the anchor makes it single-use: a later window is placed by its parent
                // alone unless SetGuiAnchor is called again.
                GuiAnchor = null;
            }
            else
            {
                _licenseWindow = GameObject.Instantiate(_profile.LicenseWindowPrefab, this.AppUiTransform);
            }
        }
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_licenseWindow == null)
            {
                return null;
            }

            var licenseWindowGameObject = _licenseWindow.gameObject;

            _licenseWindow = null;

            return base.DestroyGui(licenseWindowGameObject, true);
        }
    }
}
