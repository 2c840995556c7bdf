/*
 * Builds the About window on demand and fills it with a version string and licence information.
 * The window is created from the profile's prefab under AppUiTransform only when none exists, and
 * the stored version and the demo-mode state from LicensingService are pushed into it at that
 * point. SetVersion only stores the string, so it must be called before the window is built to be
 * shown. DestroyGui forgets the window so that the next open builds a fresh one, and UpdateUi
 * refreshes the licence text only while a window exists.
 */
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.AboutMenu
{
    public class AboutMenuController : ARESDetachableMenuGUIController, IAboutMenuGUIController
    {
        #region Attributes
        [Inject] LicensingService _licensingService;
        #endregion

        #region Attributes
        private AboutWindow _aboutWindow;
        private AboutMenuGUIProfile _profile;
        private string _version;
        #endregion

        #region Constructors
        public AboutMenuController(AboutMenuGUIProfile profile, AboutMenuActions actions) : base(actions)
        {
            _profile = profile;
        }
        #endregion

        #region Methods
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // Unity's bool conversion is false both for null and for a destroyed window, so either
            // case leads to a new instance.
            if (!_aboutWindow)
            {
                _aboutWindow = Object.Instantiate(_profile.AboutWindowPrefab, AppUiTransform);
                _aboutWindow.SetVersion(_version);
                UpdateLicenseText();
            }

            return base.InitializeGUI(_aboutWindow.gameObject);
        }
        public void SetVersion(string version)
        {
            _version = version;
        }
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_aboutWindow)
            {
                var go = _aboutWindow.gameObject;
                // The field is cleared before the destroy call, so the next InitializeGUI builds a
                // new window instead of reusing a dead one.
                _aboutWindow = null;
                return DestroyGui(go);
            }
            return null;
        }

        public void UpdateUi()
        {
            if(_aboutWindow)
                UpdateLicenseText();
        }
        private bool _isDemoMode => _licensingService.IsDemoMode;

        void UpdateLicenseText()
        {
            _aboutWindow.SetLicenseInfo(_isDemoMode);
        }
        #endregion
    }
}
