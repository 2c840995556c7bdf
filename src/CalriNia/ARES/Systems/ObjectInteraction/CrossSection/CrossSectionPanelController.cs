/*
 * Mediates the cross-section panel. Initialize builds the GUI controller from the serialized
 * containers, fetches the world and user-action-history services, and binds the outside-clipping
 * delete notification to the widget mediator. Opening and closing pass through the base mediator,
 * the GUI controller and the widget mediator in turn; after opening, the controller receives the
 * widget mediator's tool network containers. The HMD controller instantiates the profile's panel
 * prefab under whatever parent PassContentToController last stored. CrossSectionPanelGUIContainer
 * copies its typed controller type and profile into the base container's fields.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Input;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionPanelMediator : BasePanelMediator
    {
        [SerializeField]
        private CrossSectionWidgetMediator _crossSectionWidgetMediator;

        
        [SerializeField] private ARESConfirmationNotificationContainer _outsideClippingLimitationNotification;
        [SerializeField] private ARESConfirmationNotificationContainer _outsideClippingLimitationOnPickSecondWidgetNotification;
        /// <summary>
        /// Its three buttons are bound in Initialize to deleting the first widget, deleting the
        /// second widget, or cancelling.
        /// </summary>
        [SerializeField] private ARESCancelConfirmationNotificationContainer _outsideClippingDeleteWidgetNotification;

        [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent _noActiveWidgetsInSpaceStrEvent;
        [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent _outsideClippingLimitationOnPickSecondWidgetStrEvent;

        /// <summary>
        /// Taken from CalnoDex in Initialize; ShowNotificationOutsideClippingLimitation
        /// dereferences it, so it must not be called earlier.
        /// </summary>
        private ICalriNiaNotificationService _notificationService;
        
        [SerializeField]
        [Header("Settings")]
        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        private List<CrossSectionPanelGUIContainer> _GUIContainers;

        /// <summary>
        /// Assigned through the out parameter of InitializeGuiParameters in Initialize; open,
        /// close, update and content methods all dereference it without a null check, so none of
        /// them may run before Initialize.
        /// </summary>
        private ICalriNiaCrossSectionPanelGUIController _crossSectionGuiController;

        private ICalriNiaUserActionsHistoryService _userActionHistoryService;
        private IVeldeLinWorldService _appWorldService;

        /// <summary>
        /// Keeps the widget mediator's GUI enabled state in step with this panel's.
        /// </summary>
        public override void SetGUIEnabled(bool enable)
        {
            base.SetGUIEnabled(enable);
            _crossSectionWidgetMediator.SetGUIEnabled(enable);
        }

        /// <summary>
        /// The GUI controller is created before anything else uses it; a missing service is only
        /// logged, and initialization still goes on to set up the notification.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeGuiParameters(_GUIContainers, out CrossSectionPanelGUIContainer guiContainer, out CrossSectionPanelGUIActions guiActions,
                out _crossSectionGuiController);

            if (!InitializeDependencies())
            {
                Debug.LogError("Could not initialize all dependencies!", this);
            }

            _notificationService = CalnoDex.NotificationService;
            // Hooks the three private handlers below to the delete-widget notification so its
            // buttons act on the widget mediator.
            _outsideClippingDeleteWidgetNotification.AssignCallbacksToButtons(DeleteFirstWidget,DeleteSecondWidget,CancelDeletion);
        }

        private void DeleteFirstWidget()
        {
            _crossSectionWidgetMediator.DeleteFirstWidget();
        }

        private void DeleteSecondWidget()
        {
            _crossSectionWidgetMediator.DeleteSecondWidget();
        }

        private void CancelDeletion()
        {
            _crossSectionWidgetMediator.CancelDeletion();
        }

        /// <summary>
        /// Only CloseGUI is wired, letting the panel GUI close the whole panel through this
        /// mediator.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return new CrossSectionPanelGUIActions
            {
                CloseGUI = CloseGUI
            };
        }

        /// <summary>
        /// The containers are handed over last, after both the GUI controller and the widget
        /// mediator have opened.
        /// </summary>
        public override void OpenGUI()
        {
            base.OpenGUI();
            _crossSectionGuiController.OpenGUI();
            _crossSectionWidgetMediator.OpenGUI();
            _crossSectionGuiController.InitializeContainers(_crossSectionWidgetMediator.WidgetToolNetworkContainers);
        }

        /// <summary>
        /// Returns with no effect while the panel is not instantiated or has been destroyed, since
        /// Unity's null comparison treats a destroyed object as null.
        /// </summary>
        public void UpdateWidgetAlignmentDropdownGui(int boxAlignmentType, int planeAlignmentType)
        {
            if (_crossSectionGuiController.Panel == null)
            {
                return;
            }
            _crossSectionGuiController.UpdateBoxWidgetDropdownGui(boxAlignmentType);
            _crossSectionGuiController.UpdatePlaneWidgetDropdownGui(planeAlignmentType);
        }

        /// <summary>
        /// The widget mediator is tested with Unity's bool conversion, so a missing or destroyed
        /// reference skips only its own close step.
        /// </summary>
        public override void CloseGUI()
        {
            base.CloseGUI();
            _crossSectionGuiController.CloseGui();
            if (!_crossSectionWidgetMediator)
            {
                return;
            }

            _crossSectionWidgetMediator.CloseGUI();
        }

        public override void PassContentToController(Transform contentParent)
        {
            _crossSectionGuiController.PassContentBody(contentParent);
        }

        /// <summary>
        /// Shows the delete-widget notification bound in Initialize, letting the user choose which
        /// widget to remove or cancel.
        /// </summary>
        public void ShowNotificationOutsideClippingLimitation()
        {
            _notificationService.CreateNotification(_outsideClippingDeleteWidgetNotification);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: when the history service is missing, the world service is
        /// not looked up at all.
        /// </summary>
        private bool InitializeDependencies()
        {
            return InitializeUserActionsHistoryService()
                   && InitializeAppWorldService();
        }

        private bool InitializeAppWorldService()
        {
            _appWorldService = CalnoDex.GetService<IVeldeLinWorldService>();
            if (_appWorldService == null)
            {
                Debug.LogError("Could not get AppWorldService!", this);
                return false;
            }

            return true;
        }

        private bool InitializeUserActionsHistoryService()
        {
            _userActionHistoryService = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
            if (_userActionHistoryService == null)
            {
                Debug.LogError("Could not get UserActionHistoryService!", this);
                return false;
            }

            return true;
        }
    }

    public class CrossSectionPanelGUIActions : CalriNiaGUIActions
    {
    }

    /// <summary>
    /// Serializable so Unity shows it in the inspector; the editor type picker is restricted to
    /// ICalriNiaCrossSectionPanelGUIController implementations.
    /// </summary>
    [Serializable]
    public class CrossSectionPanelGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// Limits the editor type picker to types that implement
        /// ICalriNiaCrossSectionPanelGUIController.
        /// </summary>
        [ImplementsAttribute(typeof(ICalriNiaCrossSectionPanelGUIController), TypeGrouping.None)] [SerializeField]
        private SystemType _GUIController;

        [SerializeField] private CrossSectionGUIPanelProfile _GUIProfile;

        /// <summary>
        /// Copies the typed serialized fields into the base class's fields of the same names, which
        /// they hide.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }

    /// <summary>
    /// HMD variant of the panel GUI controller; it owns the instantiated panel and forwards
    /// dropdown updates to it.
    /// </summary>
    public class CrossSectionPanelGUIController_HMD : BaseUiController, ICalriNiaCrossSectionPanelGUIController
    {
        private readonly CrossSectionGUIPanelProfile _GUIProfile;
        private readonly CrossSectionPanelGUIActions _actions;

        private Transform _panelParent;
        private CrossSectionPanelGUIElement _panel;
        public CrossSectionPanelGUIElement Panel => _panel;

        public CrossSectionPanelGUIController_HMD(CrossSectionGUIPanelProfile gUIProfile,
            CrossSectionPanelGUIActions actions) : base(actions)
        {
            _GUIProfile = gUIProfile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // _panelParent is null until PassContentToController runs; Instantiate with a null
            // parent places the panel at the scene root.
            _panel = UnityEngine.Object.Instantiate(_GUIProfile.GUIPrefab, _panelParent);
            return base.InitializeGUI(_panel.gameObject);
        }

        /// <summary>
        /// Destroys the panel object while it still exists; otherwise falls back to the base
        /// parameterless destroy.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_panel)
            {
                return base.DestroyGui(_panel.gameObject);
            }

            return base.DestroyGui();
        }

        /// <summary>
        /// Does nothing while no panel exists; otherwise registers the element the panel returns,
        /// which is the panel itself, with the base GUI.
        /// </summary>
        public void InitializeContainers(Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> containers)
        {
            if (_panel)
            {
                var element = _panel.Initialize(containers, _actions);
                InitializeGUI(element.gameObject);
            }
        }

        /// <summary>
        /// No null check here; the panel mediator checks Panel before calling either update method.
        /// </summary>
        public void UpdateBoxWidgetDropdownGui(int boxAlignmentType)
        {
            _panel.UpdateBoxWidgetDropdownGui(boxAlignmentType);
        }

        public void UpdatePlaneWidgetDropdownGui(int planeAlignmentType)
        {
            _panel.UpdatePlaneWidgetDropdownGui(planeAlignmentType);
        }

        /// <summary>
        /// Only stores the parent for the next instantiation; a panel that already exists is not
        /// moved.
        /// </summary>
        public void PassContentBody(Transform parent)
        {
            _panelParent = parent;
        }
    }
}
