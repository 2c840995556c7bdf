/*
 * Sets up the welcome panel's GUI system: the callback holder, a serializable container, the
 * controller, a profile asset and the panel component. The container hands its serialized
 * controller type and profile to its base class. The controller builds the panel from the
 * profile's prefab in front of the camera, records its open state and anchor in WelcomeModel, and
 * shows the demo or licensed section depending on IsSpaceLicensed. It also switches that section
 * again whenever the model reports a licensing change.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization.Components;
using CalriNia.VeldeLin.Core.Application;
using Zenject;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.GlobalGUI.Toggles;
using TMPro;

namespace CalriNia.ARES.Systems.WelcomePanel
{
    /// <summary>
    /// Callbacks passed to the controller's constructor and from there to its base UI controller.
    /// </summary>
    public class ARESWelcomePanelGUIActions : CalriNiaGUIActions
    {
        public Action<RectTransform> OpenModelImportPanel;
        public Action<RectTransform> OpenSceneLoadPanel;
        public Action<RectTransform> OpenLicensePanel;
        public Action<RectTransform> OpenSessionWindow;
        public Action ClosePanel;
        public EventHandler<bool> SetPanelOnOff;
    }

    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field names when the
    /// container is deserialized.
    /// </summary>
    [Serializable]
    public class WelcomePanelContainer : BaseCalnoDexGUIContainer
    {
        [FormerlySerializedAs("_GUIController")]
        [SerializeField]
        [Implements(typeof(IWelcomePanelController), TypeGrouping.None)]
        private SystemType _guiController;

        [FormerlySerializedAs("_GUIProfile")]
        [SerializeField]
        private WelcomePanelProfile _profile;

        /// <summary>
        /// Copies the container's own serialized fields into the base class fields, which have the
        /// former names.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            _GUIController = _guiController;
            _GUIProfile = _profile;
        }
    }

    public class WelcomePanelController : BaseUiController, IWelcomePanelController
    {
        private readonly WelcomePanelProfile _profile;

        private WelcomePanel _welcomePanel;
        public WelcomePanel WelcomePanel => _welcomePanel;

        [Inject] private WelcomeModel _welcomeModel;

        public override void OpenGUI()
        {
            base.OpenGUI();

            // The open flag is set only after the base class has opened the GUI; CloseGui clears
            // it the same way after closing.
            _welcomeModel.IsWelcomePanelOpen = true;
        }

        public override void CloseGui()
        {
            base.CloseGui();

            _welcomeModel.IsWelcomePanelOpen = false;
        }

        public WelcomePanelController(WelcomePanelProfile profile, ARESWelcomePanelGUIActions actions) :
            base(actions)
        {
            _profile = profile;
        }

        /// <summary>
        /// An existing panel is reused, so the prefab is only instantiated when there is no panel
        /// yet or the previous one has been destroyed.
        /// </summary>
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _welcomeModel.PropertyChanged += WelcomeModel_PropertyChanged;

            if (_welcomePanel == null)
                _welcomePanel = InstantiatePanel();

            var instance = base.InitializeGUI(_welcomePanel.gameObject);

            // Initialize caches the RectTransform, so it must run before PanelAnchor is read on
            // the next line, or the model would receive null.
            _welcomePanel.Initialize();

            _welcomeModel.WelcomePanelAnchor = _welcomePanel.PanelAnchor;

            bool isLicensed = _welcomeModel.IsSpaceLicensed;
            // The demo section is shown when the space is unlicensed, and the licensed section
            // when it is licensed.
            _welcomePanel.ActivateDemoSection(!isLicensed);

            return instance;
        }

        private void WelcomeModel_PropertyChanged(object model, string propertyName)
        {
            if (propertyName == nameof(_welcomeModel.IsSpaceLicensed))
            {
                bool isLicensed = _welcomeModel.IsSpaceLicensed;
                // The licensing state can change while no panel exists, so the section is only
                // switched when a panel is alive. The next InitializeGUI applies the current state
                // in any case.
                if(_welcomePanel != null)
                    _welcomePanel.ActivateDemoSection(!isLicensed);
            }

        }

        private WelcomePanel InstantiatePanel()
        {
            var panelPrefab = _profile.Prefab;
            Transform cameraTransform = CameraCache.Main.transform;
            // The panel is placed 0.4 units ahead of the camera and faces the camera's forward
            // direction, parented under AppUiTransform.
            Vector3 spawnPosition = cameraTransform.position + cameraTransform.forward * 0.4f; // Adjust the distance as needed
            Quaternion spawnRotation = Quaternion.LookRotation(cameraTransform.forward, cameraTransform.up);
            return UnityEngine.Object
                .Instantiate(panelPrefab.gameObject, spawnPosition, spawnRotation, AppUiTransform).GetComponent<WelcomePanel>();
        }

        /// <summary>
        /// Clearing the field lets the next InitializeGUI build a fresh panel. Returns null when
        /// there is nothing to destroy.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_welcomePanel != null)
            {
                var welcomePanelCopy = _welcomePanel.gameObject;
                _welcomePanel = null;
                return DestroyGui(welcomePanelCopy, true);
            }

            return null;
        }
    }

    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Welcome Panel/GUI Profile",
        fileName = "WelcomePanelGUIProfile", order = 21)]
    public class WelcomePanelProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// FormerlySerializedAs keeps prefab references that were saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("GUIPrefab")] [Tooltip("Prefab for the panel")]
        public WelcomePanel Prefab;
    }

    public class WelcomePanel : CalriNiaGUIElement
    {
        [SerializeField] private GameObject _demoSection;
        [SerializeField] private GameObject _licensedSection;
        [SerializeField] private CalriNiaAction _importModelButtonLicensed;
        [SerializeField] private CalriNiaAction _importModelButtonDemo;
        [SerializeField] private CalriNiaAction _loadSceneButton;
        [SerializeField] private CalriNiaAction _activateLicenseButton;
        [SerializeField] private CalriNiaAction _openSessionWindowButtonLicensed;
        [SerializeField] private CalriNiaAction _openSessionWindowButtonDemo;
        [SerializeField] private CalriNiaAction _closeButton;
        [SerializeField] private LocalizeStringEvent _localizedTitleLabel;
        [SerializeField] private TMP_Text _versionLabel;
        [SerializeField] private CheckmarkToggle _showWelcomePanelAtStartToggle;

        private RectTransform _panelAnchor;
        public RectTransform PanelAnchor => _panelAnchor;

        public void Initialize()
        {
            _panelAnchor = GetComponent<RectTransform>();
        }

        /// <summary>
        /// The two sections are always set to opposite states: true shows the demo section and
        /// hides the licensed one.
        /// </summary>
        public void ActivateDemoSection(bool isEnabled)
        {
            _demoSection.SetActive(isEnabled);
            _licensedSection.SetActive(!isEnabled);
        }
    }
}
