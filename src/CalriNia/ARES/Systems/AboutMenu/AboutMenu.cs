/*
 * Connects the About menu to the GUI mediator framework. A serializable container chooses the
 * controller type, a ScriptableObject profile holds the window prefab, and the manager acts as the
 * mediator. On Initialize the manager runs the base setup, subscribes to license changes and sends
 * the version from CalnoDex to the controller. Each license change then asks the controller to
 * refresh its UI. OnDestroy removes the subscription before the base teardown runs.
 */
using System;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Application;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.AboutMenu
{
    /// <see cref="ARESBaseCalriNiaGUIContainer"/>
    [Serializable]
    public class AboutMenuGUIContainer : ARESBaseCalriNiaGUIContainer<AboutMenuGUIProfile>
    {
        /// <summary>
        /// Limits the inspector's type picker to implementations of IAboutMenuGUIController,
        /// grouped by namespace. The chosen type is returned through GetGUIControllerType.
        /// </summary>
        [Implements(typeof(IAboutMenuGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController = default;

        protected override SystemType GetGUIControllerType => _GUIController;
    }

    [CreateAssetMenu(menuName ="CalriNia/ARES/Systems/About Menu/About Menu GUI Profile", fileName="AboutGUIProfile.asset", order=1)]
    public class AboutMenuGUIProfile : BaseCalnoDexGUIProfile
    {
        public AboutWindow AboutWindowPrefab;
    }

    /// <see cref="ARESBaseCalriNiaGUIMediator"/>
    public class AboutMenuManager : ARESBaseCalriNiaGUIMediator<AboutMenuGUIContainer, IAboutMenuGUIController, AboutMenuActions>
    {
        [SerializeField] private LicensingService _licenseManager = default;

        /// <summary>
        /// Reads the license service on each access rather than caching the value.
        /// </summary>
        private bool _isDemo => _licenseManager.IsDemoMode;

        public override void Initialize()
        {
            // The base setup runs before the controller calls that follow it.
            base.Initialize();
            InitializeDemo();

            string version = CalnoDex.GetVersion();

            GuiController.SetVersion(version);
        }

        private void InitializeDemo()
        {
            // Subscribing first means later changes are caught. The immediate UpdateLicenseState
            // covers the state as it is now.
            _licenseManager.SpaceLicenseChanged += LicenseManager_LicenseChanged;
            UpdateLicenseState();
        }

        private void LicenseManager_LicenseChanged()
        {
            UpdateLicenseState();
        }

        private void UpdateLicenseState()
        {
            GuiController.UpdateUi();
        }
        
        protected override AboutMenuActions CreateGUIActions()
        {
            // Only CloseGUI is wired, and it points at the mediator's own CloseGUI method.
            return new AboutMenuActions()
            {
                CloseGUI = CloseGUI
            };
        }

        protected override void OnDestroy()
        {
            // Unity's overloaded bool check skips the unsubscribe when the service is unassigned
            // or already destroyed.
            if (_licenseManager)
            {
                _licenseManager.SpaceLicenseChanged -= LicenseManager_LicenseChanged;
            }
            
            base.OnDestroy();
        }
    }
}
