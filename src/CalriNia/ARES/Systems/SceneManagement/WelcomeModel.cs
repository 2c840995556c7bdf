/*
 * Holds welcome-panel and version data for binding. Each bindable property stores its backing
 * field through BindableObject.SetProperty. The version strings, the panel anchor and the menubar
 * flag are plain public fields.
 */
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Utilities;
using Peppermint.DataBinding;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class WelcomeModel : BindableObject
    {
        #region Bindable Properties
        private string _appName;
        public string AppName 
        {
            get => _appName;
            set => SetProperty(ref _appName, value);
        }
        private string _appVersion;
        public string AppVersion 
        {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value);
        }
        /// <summary>
        /// Starts as an empty string, unlike AppName and AppVersion, which start as null.
        /// </summary>
        private string _version = "";
        public string Version 
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }
        /// <summary>
        /// Plain fields bypass SetProperty, so writing them raises no property-change notification
        /// for bound views.
        /// </summary>
        public string AvailableOnlineVersion = "";
        public string LastAvailableVersion = "";
        private bool _isSpaceLicensed;
        public bool IsSpaceLicensed 
        {
            get => _isSpaceLicensed;
            set => SetProperty(ref _isSpaceLicensed, value);
        }
        private bool _showWelcomePanel;
        public bool ShowWelcomePanel 
        {
            get => _showWelcomePanel;
            set => SetProperty(ref _showWelcomePanel, value);
        }
        private bool _isWelcomePanelOpen;
        /// <summary>
        /// Kept apart from ShowWelcomePanel; each flag is stored and notified on its own.
        /// </summary>
        public bool IsWelcomePanelOpen 
        {
            get => _isWelcomePanelOpen;
            set => SetProperty(ref _isWelcomePanelOpen, value);
        }
        private bool _showVersionPanel;
        public bool ShowVersionPanel
        {
            get => _showVersionPanel;
            set => SetProperty(ref _showVersionPanel, value);
        }
        #endregion 

        /// <summary>
        /// Also a plain field, so assigning it notifies no binding.
        /// </summary>
        public RectTransform WelcomePanelAnchor;
        public bool IsHandMenubarInitialized;
    }

}
