/*
 * Connects a quick access menu GUI to palm-up hand constraints and to controller buttons, and
 * routes its buttons to the selection, manipulation, undo, file-browser, realignment and
 * view-distance systems. Initialize picks a GUI container, subscribes to controller, platform,
 * manipulation, interaction-state and settings events, and applies saved settings either at once
 * or when the hand-menu settings mediator reports it is ready. A palm-up or a controller button
 * press calls OpenGUI, which pushes the cached mode lists into the controller and opens the hand
 * menubar alongside it. While the menu is bound to a controller, LateUpdate moves it beside that
 * controller and turns it toward the camera. The open flag, the menu object and the bound
 * controller handedness are shared by all these paths, and CloseGUI resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Input;
using CalriNia.ARES.Runtime.Systems;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.ARES.Systems.ViewDistance;
using CalriNia.VeldeLin;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.Isar.Native;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UtilityBox;
using Zenject;

namespace CalriNia.ARES.Systems.QuickAccess
{
    /// <summary>
    /// Mediator class for quick access menu GUI
    /// </summary>
    public class QuickAccessMenuMediator : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Candidate containers. InitializeGuiParameters picks one into _activeGuiContainer, and if
        /// none is picked Initialize returns before subscribing to any event.
        /// </summary>
        [SerializeField] private List<ARESQuickAccessMenuGUIContainer> _GUIContainers = new List<ARESQuickAccessMenuGUIContainer>();
        private ARESQuickAccessMenuGUIContainer _activeGuiContainer;

        [SerializeField] private UndoRedoMediator _undoRedoMediator;
        [SerializeField] private ObjectInteractionStateHandler _interactionStateHandler;
        [SerializeField] private VisionLibModelTrackingMediator _modelTrackingMediator;
        [SerializeField] private AppWorldManager.AppWorldManager _appWorldManager;
        [SerializeField] private SelectionPanelMediator _selectionMediator;
        [SerializeField] private ViewDistanceMediator _viewDistanceMediator;
        [SerializeField] private HandMenuSettingsGUIMediator _handMenuSettingsGUIMediator;
        [SerializeField] private ManipulationPanelMediator _manipulationPanelMediator;
        [SerializeField] private ImageTrackingHandler _imageTrackingHandler;
        [SerializeField] private SceneViewManager _sceneViewManager;
        [SerializeField] private EnableMxInkSettingObserver _enableMxInkSettingObserver;
        /// <summary>
        /// Filled by Zenject injection rather than the inspector. Of these three, only
        /// _handMenubarMediator is checked for null, in OpenHandMenuBarGUI and in the palm-detected
        /// handler.
        /// </summary>
        [Inject] private HandMenubarMediator _handMenubarMediator;
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;
        [Inject] private HandControllerInputMediator _handControllerInputMediator;

        /// <summary>
        /// Palm-up constraints whose SolverHandler tracks Left or Right. GetHandHandConstraint
        /// fills the list, and ApplyHandAttachmentSettings rebuilds it after detaching the palm
        /// handlers from the previous entries.
        /// </summary>
        private readonly List<ICalriNiaHandConstraintPalmUp> _handConstraints = new List<ICalriNiaHandConstraintPalmUp>();

        /// <summary>
        /// Flags built from the LeftHand and RightHand settings. HasFlag checks against this value
        /// decide whether the base panel is shown for a given hand.
        /// </summary>
        private Handedness _userPreferenceHandedness = Handedness.None;
        /// <summary>
        /// Written only when a palm-up opens the menu with its base panel visible.
        /// UpdateGuiOnSettingsChanged reopens the menubar on this hand.
        /// </summary>
        private Handedness _lastPalmUpDetectedHandedness = Handedness.None;
        private IQuickAccessMenuController _quickAccessMenuController;
        private ICalriNiaUserActionsHistoryService _userActionHistoryService;
        private ICalnoDexSettingsProvider _settingsService;
        private Transform _handConstraintTransform;

        /// <summary>
        /// Names looked up by the integer indices stored in the SelectionMode MultiEnum setting, so
        /// the order matters: index 2 gives "Add". An index of 9 or more throws
        /// ArgumentOutOfRangeException inside the Select in ApplyToolCustomizationSettings.
        /// </summary>
        private readonly List<string> _selectionModes = new List<string>
        {
            "Off",
            "SelectRoot",
            "Add",
            "Remove",
            "Replace",
            "Invert",
            "Intersect",
            "DeselectAll",
            "SelectAll"
        };

        /// <summary>
        /// Looked up by position, the same way, from the ManipulationMode setting: index 3 gives
        /// "Scale". This order differs from the MANIPULATION_* constants below.
        /// </summary>
        private readonly List<string> _manipulationModes = new List<string>
        {
            "Off",
            "Move",
            "Rotate",
            "Scale",
            "Grab",
            "BoundingBox",
            "TapToPlace"
        };

        /// <summary>
        /// Looked up by position from the GeneralMode setting: index 3 gives "Undo".
        /// </summary>
        private readonly List<string> _generalModes = new List<string>
        {
            "Off",
            "RealignSpaceManually",
            "LoadSpace",
            "Undo",
            "LoadObject",
            "RealignSpaceByQR"
        };

        /// <summary>
        /// Names from the last applied settings. OpenGUI passes them to the controller each time,
        /// so a newly opened menu shows them. Each settings change replaces the whole list.
        /// </summary>
        private List<string> _activeSelectionModes = new List<string>();
        private List<string> _activeManipulationModes = new List<string>();
        private List<string> _activeGeneralModes = new List<string>();

        /// <summary>
        /// Indices passed to ChangeToManipulationMode. They follow a different order than
        /// _manipulationModes (TapToPlace is 0 here and 6 there), so an index from one list must
        /// not be used with the other.
        /// </summary>
        private const int MANIPULATION_TAPTOPLACE_INDEX = 0;
        private const int MANIPULATION_GRAB_INDEX = 1;
        private const int MANIPULATION_BOUNDING_BOX_INDEX = 2;
        private const int MANIPULATION_SCALE_INDEX = 3;
        private const int MANIPULATION_ROTATE_INDEX = 4;
        private const int MANIPULATION_MOVE_INDEX = 5;

        /// <summary>
        /// Keys read from the HandAttachment settings container in ApplyHandAttachmentSettings.
        /// </summary>
        private const string LEFTHAND_KEY = "LeftHand";
        private const string RIGHTHAND_KEY = "RightHand";
        /// <summary>
        /// Keys matched as switch cases in ApplyToolCustomizationSettings; any other key in that
        /// container is ignored.
        /// </summary>
        private const string SETTINGS_TOOLCUSTOMIZATION_GENERALMODE_KEY = "GeneralMode";
        private const string SETTINGS_TOOLCUSTOMIZATION_SELECTION_KEY = "SelectionMode";
        private const string SETTINGS_TOOLCUSTOMIZATION_MANIPULATION_KEY = "ManipulationMode";
        private const string SETTINGS_TOOLCUSTOMIZATION_VIEWDISTANCE_KEY = "ViewDistanceMode";
        private const string SETTINGS_GENERAL_SHOWMAINMENU_KEY = "ShowMainMenu";
        private const string SETTINGS_GENERAL_SHOWHANDMESH_KEY = "ShowHandMesh";

        /// <summary>
        /// A manipulation is triggered by selecting a model and manipulating it
        /// using the hand-based manipulation modes (i.e., Grab, Scale, etc.).
        /// Or turning the quickMenuHandMenubar into the selection mode.
        /// Use this flag to avoid bringing back the quickMenuHandMenubar while manipulating.
        /// </summary>
        private bool _isManipulating = false;

        /// <summary>
        /// _isViewDistanceActive is the saved setting ANDed with _isViewDistanceSupported. Support
        /// is recomputed from the remote device type in Initialize and on each XR platform change.
        /// </summary>
        private bool _isViewDistanceActive = true;
        private bool _isViewDistanceSupported = true;
        private GameObject _fileBrowserAnchor;
        /// <summary>
        /// Camera.main, cached once in Initialize. CalculateMenuPosition and
        /// MakeMenuLookTowardsCamera both read it.
        /// </summary>
        private Camera _sceneCamera;

        /// <summary>
        /// The controller side the menu is bound to; None means palm-up mode. Controller buttons
        /// toggle it. It goes back to None on palm lost, on a ViewbeamMrc hand switch, and when a
        /// bound ViewbeamMrc loses all controllers.
        /// </summary>
        [SerializeField] private Handedness _controllerMenuHandedness =
            Handedness.None;

        /// <summary>
        /// The QuickAccessMenu game object (if exists).
        /// This refers to the game object of the active GUI container.
        /// </summary>
        private QuickAccessMenu _quickAccessMenuObject;

        public bool IsViewDistanceActive => _isViewDistanceActive;
        /// <summary>
        /// True from OpenGUI until CloseGUI. A controller toggle closes first when it is set,
        /// settings changes reopen the menu only when it is set, and ResetHandedness closes only
        /// when it is set.
        /// </summary>
        private bool _isMenuOpen;

        /// <summary>
        /// Is used to determine if the quick access menu should be bound to a particular controller. In case when
        /// Handedness.None, palm up trigger is responsible to open and close the quick access menu.
        /// </summary>
        public bool IsMenuBoundToController => _controllerMenuHandedness != Handedness.None;

        public QuickAccessMenu QuickAccessMenuObject => _quickAccessMenuObject;

        public HandControllerInputMediator HandControllerInputMediator => _handControllerInputMediator;

        private ICalriNiaPlatformProvider _platformProvider;
        /// <summary>
        /// Last value from the MxInk setting observer. UpdateMenuPosForController compares it with
        /// 1 on the left branch and 2 on the right. On a match the menu is placed once rather than
        /// every frame.
        /// </summary>
        private int _isMxInkDetectedId;
        /// <summary>
        /// Guards that one-time placement. CloseGUI clears it, and so does each new setting value.
        /// </summary>
        private bool _isMxInkMenuSpawned = false;
        /// <summary>
        /// Hand of the palm-up that last opened the menu. OpenGUI writes it into the menu through
        /// SetHandedness, and HandPalmLost compares it with the lost hand.
        /// </summary>
        private Handedness _currentHandedness = Handedness.None;

        /// <inheritdoc cref="BaseCalriNiaGUIMediator.SetGuiActions" />
        public override CalriNiaGUIActions SetGuiActions()
        {
            // Binds each GUI button action to one of the private Gui_ handlers; the GUI invokes
            // these delegates when its buttons are used.
            return new QuickAccessMenuActions
            {
                StartRealignSpaceManually = Gui_StartRealignSpaceManually,
                StartLoadSpace = Gui_LoadSpace,
                Undo = Gui_Undo,
                StartLoadObject = Gui_LoadObject,
                StartRealignSpaceByQR = Gui_StartRealignSpaceByQR,
                StartGrab = Gui_Grab,
                StartBoundingBox = Gui_BoundingBox,
                StartMove = Gui_StartMove,
                StartRotate = Gui_StartRotate,
                StartScale = Gui_StartScale,
                StartTapToPlace = Gui_StartTapToPlace,
                StartDeSelectAll = Gui_DeSelectAll,
                StartReplace = Gui_Replace,
                StartSelectRoot = Gui_SelectRoot,
                StartSelectAll = Gui_SelectAll,
                StartAdd = Gui_Add,
                StartRemove = Gui_Remove,
                StartInvert = Gui_Invert,
                StartIntersect = Gui_Intersect,
                SetUndoButtonState = Gui_SetUndoButtonState,
                EnableDisableViewDistance = Gui_EnableDisableViewDistance,
                ScaleUpViewDistance = Gui_ScaleUpViewDistance,
                ScaleDownViewDistance = Gui_ScaleDownViewDistance
            };
        }

        /// <summary>
        /// Called to initialize the mediator once.
        /// </summary>
        public override void Initialize()
        {
            // Check and getting the GUI.
            base.InitializeGuiParameters(_GUIContainers, out _activeGuiContainer, out QuickAccessMenuActions quickAccessMenuActions,
                out _quickAccessMenuController);
            //Stop if no GUI element was found
            if (_activeGuiContainer == null) return;

            //Get CalriNia input mediators and class instances
            if (!GetInputObjects())
            {
                // Initialization continues anyway. If no constraint was found the list is empty
                // and RegisterInputEvents does nothing. Each later hand-attachment settings change
                // scans for constraints again.
                Debug.LogWarning("Did not receive all required input class references!");
            }

            // Subscribes so that view-distance support is recomputed, and an open menu closed,
            // whenever the XR platform changes.
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            // Support is computed before GetSettings below, because ApplyToolCustomizationSettings
            // can run inside it and masks the view-distance setting with this flag.
            var platformRemoteTypeAtStart = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            // Note: Currently only HoloInker and Varjo are allowing this.
            _isViewDistanceSupported = platformRemoteTypeAtStart == IsarDeviceType.HOLOINKER ||
                                       platformRemoteTypeAtStart == IsarDeviceType.VARJO;

            _userActionHistoryService = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();

            // From this event, triggered == true closes the menu and blocks palm-up opening until
            // a false call arrives.
            _manipulationPanelMediator.ManipulationTriggered += ManipulationPanelMediator_ManipulationTriggered;

            // These four handlers react only to controller input; palm-up input arrives through
            // the hand constraint events.
            HandControllerInputMediator.ControllerInputButtonDown += HandControllerMediator_ControllerButtonDown;
            HandControllerInputMediator.FirstActiveControllerFound += HandControllerInputMediator_FirstActiveControllerFound;
            HandControllerInputMediator.ControllerHandSwitched += HandControllerInputMediator_ControllerHandSwitched;
            HandControllerInputMediator.AllControllersLost += HandControllerInputMediator_AllControllersLost;

            // Every interaction state change is forwarded to the controller so the buttons reflect
            // the current mode.
            _interactionStateHandler.StateChanged += InteractionStateHandler_StateChanged;

            // _settingsService has to be set before GetSettings. When settings are already
            // initialized, ApplyHandAttachmentSettings deregisters the handlers that
            // RegisterInputEvents attaches here before attaching them again, so nothing is
            // subscribed twice.
            _settingsService = CalnoDex.ApplicationSettingsProvider;
            RegisterInputEvents();
            GetSettings();

            _sceneCamera = Camera.main;

            // The anchor is a child of this object; SetFileBrowserGuiAnchor moves it each time
            // before a file browser or space loader opens.
            GuiAnchor = CreateGuiAnchor();
            _enableMxInkSettingObserver.ValueChanged += EnableMxInkSettingObserver_ValueChanged;
        }

        /// <summary>
        /// When a ViewbeamMrc controller first becomes active, an open menu and its menubar are
        /// closed. The bound handedness is left unchanged here.
        /// </summary>
        private void HandControllerInputMediator_FirstActiveControllerFound(DeviceModel deviceModel, IMixedRealityController mixedRealityController)
        {
            if (_isMenuOpen && Equals(deviceModel, DeviceModel.ViewbeamMrc))
            {
                CloseGUI();
                CloseHandMenuBarGUI();
            }
        }

        /// <summary>
        /// Any hand switch on a ViewbeamMrc closes both menus and unbinds them, whether or not they
        /// were open. Other device models are ignored.
        /// </summary>
        private void HandControllerInputMediator_ControllerHandSwitched(DeviceModel deviceModel, IMixedRealityController mixedRealityController)
        {
            if (!Equals(deviceModel, DeviceModel.ViewbeamMrc)) return;

            CloseGUI();
            CloseHandMenuBarGUI();
            _controllerMenuHandedness = Handedness.None;
        }

        /// <summary>
        /// Acts only when the menu was bound to a controller and the lost device is a ViewbeamMrc.
        /// </summary>
        private void HandControllerInputMediator_AllControllersLost(DeviceModel deviceModel)
        {
            if (IsMenuBoundToController && Equals(deviceModel, DeviceModel.ViewbeamMrc))
            {
                CloseGUI();
                CloseHandMenuBarGUI();
                _controllerMenuHandedness = Handedness.None;
            }
        }

        /// <summary>
        /// _isViewDistanceActive is not changed here; the new support flag takes effect the next
        /// time ToolCustomization settings are applied.
        /// </summary>
        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            if (_platformProvider == null) return;
            var platformRemoteType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            _isViewDistanceSupported = platformRemoteType == IsarDeviceType.HOLOINKER ||
                                  platformRemoteType == IsarDeviceType.VARJO;

            // An open menu is closed because its layout may depend on the platform that just
            // changed.
            if(_quickAccessMenuObject != null)
            {
                CloseGUI();
                CloseHandMenuBarGUI();
            }
        }

        /// <summary>
        /// Each press toggles the binding for its side. First PrimaryTrigger: None to Left, so the
        /// menu opens on the left. Second press: Left to None, so it closes. PrimaryTrigger while
        /// bound Right: Right to Left, so it closes and reopens on the left. An event carries one
        /// button, so at most one branch runs.
        /// </summary>
        private void HandControllerMediator_ControllerButtonDown(ControllerInputButton controllerButton,
            InputEventData eventData)
        {
            // Without any controller, button events are ignored and the binding stays as it is.
            if (!_handControllerInputMediator.DoesAnyControllerExist) return;

            if (controllerButton == ControllerInputButton.PrimaryTrigger)
            {
                _controllerMenuHandedness = _controllerMenuHandedness == Handedness.Left ? Handedness.None : Handedness.Left;
                ToggleMenuOnControllerButtonPress(IsMenuBoundToController, Handedness.Left);
            }
            else if(controllerButton == ControllerInputButton.RightButtonA)
            {
                _controllerMenuHandedness = _controllerMenuHandedness == Handedness.Right ? Handedness.None : Handedness.Right;
                ToggleMenuOnControllerButtonPress(IsMenuBoundToController, Handedness.Right);
            }

            if (controllerButton == ControllerInputButton.PrimaryBumper)
            {
                _controllerMenuHandedness = _controllerMenuHandedness == Handedness.Left ? Handedness.None : Handedness.Left;
                ToggleMenuOnControllerButtonPress(IsMenuBoundToController, Handedness.Left);
            }
            else if (controllerButton == ControllerInputButton.SecondaryBumper)
            {
                _controllerMenuHandedness = _controllerMenuHandedness == Handedness.Right ? Handedness.None : Handedness.Right;
                ToggleMenuOnControllerButtonPress(IsMenuBoundToController, Handedness.Right);
            }
        }

        /// <summary>
        /// Handles the quick access menu support for controllers. Different from palm up trigger where
        /// each hand has different instance.
        /// </summary>
        private void ToggleMenuOnControllerButtonPress(bool showMenu, Handedness handedness)
        {
            // showMenu is IsMenuBoundToController read after the caller has toggled the binding,
            // so false means that press unbound the menu.
            if (showMenu)
            {
                // Closing first makes a switch between sides rebuild both the menu and the menubar
                // instead of keeping the previous placement.
                if (_isMenuOpen)
                {
                    CloseAllHandGui();
                }

                OpenGUI();

                // The base panel shows only if the user's hand preference includes this side; the
                // menubar opens either way.
                bool openOnSelectedHandedness = _userPreferenceHandedness.HasFlag(handedness);
                _quickAccessMenuObject.QuickAccessBasePanel.SetActive(openOnSelectedHandedness);
                // OpenGUI has already placed the menu beside the controller; this turns it toward
                // the camera before the menubar attaches to it.
                MakeMenuLookTowardsCamera(_quickAccessMenuObject);

                OpenHandMenuBarGUI(handedness);
            }
            else
            {
                CloseAllHandGui();
                if (handedness == _controllerMenuHandedness)
                {
                    _controllerMenuHandedness = Handedness.None;
                }
            }
        }

        /// <summary>
        /// CloseGUI leaves the menubar alone, so callers that want both closed use this method or
        /// make both calls.
        /// </summary>
        private void CloseAllHandGui()
        {
            CloseGUI();
            CloseHandMenuBarGUI();
        }

        private void CloseHandMenuBarGUI()
        {
            _handMenubarMediator.CloseGUI();
        }

        /// <summary>
        /// Returns silently when the controller or menubar pieces are missing. Otherwise the
        /// menubar is constrained to the menu's transform and given the side, so it follows the
        /// menu.
        /// </summary>
        private void OpenHandMenuBarGUI(Handedness handedness)
        {
            if(_quickAccessMenuController == null || _handMenubarMediator == null || _handMenubarMediator.HandMenubarController == null)
            {
                return;
            }

            var menuObject = _quickAccessMenuController.GetMenuObject();
            _handMenubarMediator.HandMenubarController.PassHandConstraintTransform(menuObject.transform);
            _handMenubarMediator.HandMenubarController.PassHandedness(handedness);
            _handMenubarMediator.SetCurrentHandedness(handedness);
            _handMenubarMediator.OpenGUI();
        }

        /// <summary>
        /// A new setting value re-arms the one-time placement in UpdateMenuPosForController.
        /// </summary>
        private void EnableMxInkSettingObserver_ValueChanged(int value)
        {
            _isMxInkDetectedId = value;
            _isMxInkMenuSpawned = false;
        }

        /// <summary>
        /// Late update is used to make sure that all Monobehaviours have already finished Update.
        /// </summary>
        private void LateUpdate()
        {
            // Runs only while bound to a controller. In palm-up mode the menu follows the hand
            // constraint transform passed in OpenGUI.
            if (IsMenuBoundToController)
            {
                if (_quickAccessMenuController != null)
                {
                    var menuObject = _quickAccessMenuController.GetMenuObject();
                    UpdateMenuPosForController(menuObject);
                }
            }
        }

        private void UpdateMenuPosForController(QuickAccessMenu menuObject)
        {
            // A null menu or an unbound state skips positioning and rotation for this frame.
            if (menuObject == null || _controllerMenuHandedness == Handedness.None) return;

            switch (_controllerMenuHandedness)
            {
                case Handedness.Left:
                    // With value 1, the left menu is placed and turned once per spawn and then
                    // stays where it is. Otherwise it follows the tracked left controller every
                    // frame and keeps its last position while tracking is lost.
                    if (_isMxInkDetectedId == 1)
                    {
                        if (!_isMxInkMenuSpawned)
                        {
                            _isMxInkMenuSpawned = true;
                            menuObject.transform.position =
                            CalculateMenuPosition(_handControllerInputMediator.LeftControllerObject, true, 0.15f);
                            MakeMenuLookTowardsCamera(menuObject);
                        }
                    }
                    else if (_handControllerInputMediator.IsLeftControllerTracked)
                    {
                        menuObject.transform.position =
                            CalculateMenuPosition(_handControllerInputMediator.LeftControllerObject, true, 0.15f);
                    }
                    break;
                case Handedness.Right:
                    // Same rule for the right side, with value 2 and a negative offset direction.
                    if (_isMxInkDetectedId == 2)
                    {
                        if (!_isMxInkMenuSpawned)
                        {
                            _isMxInkMenuSpawned = true;
                            menuObject.transform.position =
                            CalculateMenuPosition(_handControllerInputMediator.RightControllerObject, false, 0.15f);
                            MakeMenuLookTowardsCamera(menuObject);
                        }
                    }
                    else 
                    if (_handControllerInputMediator.IsRightControllerTracked)
                    {
                        menuObject.transform.position =
                            CalculateMenuPosition(_handControllerInputMediator.RightControllerObject, false, 0.15f);
                    }
                    break;
                // Reached for Both, Other or any combined flags. It logs and returns before the
                // rotation below.
                default:
                    Debug.LogError(
                        $"The Controller Handedness is set to '{_controllerMenuHandedness}' which is not a proper Menu state..",
                        this.gameObject);
                    return;
            }

            // Runs every frame in both branches, so even a menu placed once keeps turning toward
            // the camera.
            MakeMenuLookTowardsCamera(menuObject);
        }

        /// <summary>
        /// Finds the position of the quick access menu given the offsets and orientation.
        /// </summary>
        /// <param name="controllerObject">The controller on which the quick access menu will be positioned.</param>
        /// <param name="addOrSubtractFlag">Defines whether to add or substract offset for smartphone AR devices.
        /// For VR adding is the way so we'll pass true.</param>
        /// <param name="offsetMultiplier">Multiplier for the cross product offset.</param>
        /// <returns></returns>
        private Vector3 CalculateMenuPosition(GameObject controllerObject, bool addOrSubtractFlag, float offsetMultiplier)
        {
            // A missing controller yields Vector3.zero, which places the menu at the world origin.
            if (controllerObject == null) return Vector3.zero;

            // Crossing the controller-to-camera direction with -Vector3.up gives a horizontal
            // vector perpendicular to the line of sight, so the offset moves the menu sideways.
            // Its length depends on the length of GetDirection's result and on how far that
            // direction is from vertical.
            Vector3 crossVector = Vector3.Cross(
                UtilityBox.VectorUtil.GetDirection(controllerObject.transform.position, _sceneCamera.transform.position), -Vector3.up);

            // true adds the offset and false subtracts it. Left passes true and right passes
            // false, both with 0.15, so with a unit-length cross vector the two menus sit 0.15
            // units out on opposite sides of their controllers.
            int operatorAdditionMultiplier = addOrSubtractFlag ? 1 : -1;

            Vector3 offset = crossVector * (operatorAdditionMultiplier * offsetMultiplier);

            var menuContainerPosition = controllerObject.transform.position + offset;
            return menuContainerPosition;
        }

        /// <summary>
        /// Rotates the quick access menu towards the camera.
        /// </summary>
        /// <param name="menuObject"></param>
        private void MakeMenuLookTowardsCamera(QuickAccessMenu menuObject)
        {
            if (menuObject != null)
            {
                menuObject.transform.LookAtPosition(_sceneCamera.transform.position, Vector3.back);
            }
        }

        /// <summary>
        /// Gets the user-saved settings from the settings service.
        /// </summary>
        private void GetSettings()
        {
            // Applies at once if the settings service is ready; otherwise it waits for the
            // hand-menu settings mediator's event. The data-changed subscription is made in both
            // cases.
            if (_settingsService.IsInitialized)
            {
                SettingsInitialized();
            }
            else
            {
                _handMenuSettingsGUIMediator.SettingsInitialized += SettingsInitialized;
            }

            _settingsService.SettingsDataChanged += SettingsService_SettingsDataChanged;
        }

        /// <summary>
        /// This call has been added to circumvent a race condition with the <paranme>_handMenuSettingsGUIMediator</paranme> script execution.
        /// The QuickAccessMenuMediator relies on the <paranme>_handMenuSettingsGUIMediator</paranme> script to initialize its GUIs, and therefore
        /// can not finish running its <see cref="GetSettings"/> function in Awake.
        /// </summary>
        private void SettingsInitialized()
        {
            // Unsubscribes first, so a later firing of that event does not apply everything again.
            // Removing a handler that was never added is a no-op in C#.
            _handMenuSettingsGUIMediator.SettingsInitialized -= SettingsInitialized;


            // Hand attachment is applied before tool customization, so the constraints are rebuilt
            // before the mode lists and the delayed state refresh.
            var handAttachmentContainer =
                _settingsService.GetParsedSettingsContainer(SettingsCategory.HandAttachment.ToString());
            var toolCustomizationContainer =
                _settingsService.GetParsedSettingsContainer(SettingsCategory.ToolCustomization.ToString());
            var generalContainer = _settingsService.GetParsedSettingsContainer(SettingsCategory.General.ToString());
            ApplyHandAttachmentSettings(handAttachmentContainer);
            ApplyToolCustomizationSettings(toolCustomizationContainer);
            ApplyGeneralSettings(generalContainer);
        }


        /// <summary>
        /// Called when settings are updated while ARES is open.
        /// </summary>
        private void SettingsService_SettingsDataChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Categories are compared as the enum's ToString names. Only a hand attachment change
            // rebuilds the open GUI; the other two update the cached values in place.
            if (container.Category == SettingsCategory.HandAttachment.ToString())
            {
                ApplyHandAttachmentSettings(container);
                UpdateGuiOnSettingsChanged();
            }
            else if (container.Category == SettingsCategory.ToolCustomization.ToString())
            {
                ApplyToolCustomizationSettings(container);
            }
            else if (container.Category == SettingsCategory.General.ToString())
            {
                ApplyGeneralSettings(container);
            }
        }

        /// <summary>
        /// Update the visuals of the GUI: called after users change the settings
        /// </summary>
        private void UpdateGuiOnSettingsChanged()
        {
            // Nothing happens while the menu is closed. An open menu is reopened so the new hand
            // preference takes effect.
            if (_isMenuOpen)
            {
                CloseGUI();
                CloseHandMenuBarGUI();
                OpenGUI();
                // If no palm-up has shown the base panel yet, this is still None, and the menubar
                // is opened with None.
                OpenHandMenuBarGUI(_lastPalmUpDetectedHandedness);

                //Only show the quick access menu panel if its hand's palm is up
                if (_userPreferenceHandedness.HasFlag(_lastPalmUpDetectedHandedness))
                {
                    _quickAccessMenuObject.QuickAccessBasePanel.SetActive(true);
                }
                else
                {
                    _quickAccessMenuObject.QuickAccessBasePanel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only ShowHandMesh is read from this container. Its value is stored and also applied
        /// immediately. The value is cast straight to bool.
        /// </summary>
        private void ApplyGeneralSettings(IParsedSettingsContainer container)
        {
            var containerSettings = container.Settings;
            foreach (var setting in containerSettings)
            {
                if (setting.Key.Equals(SETTINGS_GENERAL_SHOWHANDMESH_KEY))
                {
                    bool isHandMeshVisible = (bool)setting.Value;
                    _handCapturePanelGUIMediator.SetHandMeshVisibilitySetting(isHandMeshVisible);
                    _handCapturePanelGUIMediator.ApplyHandMeshVisibilitySetting(isHandMeshVisible);
                }
            }
        }

        /// <summary>
        /// Keys come in the container's enumeration order. Each known key updates the controller
        /// and its cached field, and unknown keys are skipped.
        /// </summary>
        private void ApplyToolCustomizationSettings(IParsedSettingsContainer container)
        {
            var containerSettings = container.Settings;
            foreach (var key in containerSettings.Keys)
            {
                switch (key)
                {
                    case SETTINGS_TOOLCUSTOMIZATION_SELECTION_KEY:
                        var selectionModes = (MultiEnum)containerSettings[key];
                        // MultiEnums holds indices into _selectionModes. For example [0, 2]
                        // becomes ["Off", "Add"].
                        var activeSelectionModes = selectionModes.MultiEnums.Select(index => _selectionModes[index]).ToList();
                        _quickAccessMenuController.UpdateActiveSelectionModes(activeSelectionModes);
                        _activeSelectionModes = activeSelectionModes;
                        break;
                    case SETTINGS_TOOLCUSTOMIZATION_MANIPULATION_KEY:
                        var manipulationModes = (MultiEnum)containerSettings[key];
                        var activeManipulationModes = manipulationModes.MultiEnums.Select(index => _manipulationModes[index]).ToList();
                        _quickAccessMenuController.UpdateActiveManipulationModes(activeManipulationModes);
                        _activeManipulationModes = activeManipulationModes;
                        break;
                    case SETTINGS_TOOLCUSTOMIZATION_VIEWDISTANCE_KEY:
                        // With the AND below, a true setting on an unsupported device becomes
                        // false, and the controller and _isViewDistanceActive both receive false.
                        bool viewDistanceMode = (bool)containerSettings[key];
                        // Since View Distance is broken on some devices through ARES,
                        // we are disabling the tool on those specific devices.
                        viewDistanceMode &= _isViewDistanceSupported; // Will set 'false' when not supported.
                        _quickAccessMenuController.UpdateViewDistanceMode(viewDistanceMode);
                        _isViewDistanceActive = viewDistanceMode;
                        break;

                    case SETTINGS_TOOLCUSTOMIZATION_GENERALMODE_KEY:
                        var generalModes = (MultiEnum)containerSettings[key];
                        var activeGeneralModes = generalModes.MultiEnums.Select(index => _generalModes[index]).ToList();
                        _quickAccessMenuController.UpdateActiveGeneralModes(activeGeneralModes);
                        _activeGeneralModes = activeGeneralModes;
                        break;
                }
            }

            // Started even while the menu is closed. After 0.1 s it refreshes the view-distance
            // buttons and the interaction state on the controller.
            StartCoroutine(UpdateStateWithDelay());
        }

        private void ApplyHandAttachmentSettings(IParsedSettingsContainer container)
        {
            // A missing key keeps its default of false, so an empty container gives a None
            // preference.
            bool isLeftHand = false;
            bool isRightHand = false;
            var containerSettings = container.Settings;
            foreach (var setting in containerSettings)
            {
                switch (setting.Key)
                {
                    case LEFTHAND_KEY:
                        isLeftHand = (bool)setting.Value;
                        break;
                    case RIGHTHAND_KEY:
                        isRightHand = (bool)setting.Value;
                        break;
                }
            }

            // For example, LeftHand true and RightHand false give Left; both true give Both.
            _userPreferenceHandedness = GetUserPreferenceHandedness(isLeftHand, isRightHand);

            //Check if new hand constraint has to be found, i.e. found hand does not comply with hand preference
            DeregisterInputEvents();
            _handConstraints.Clear();
            GetHandHandConstraint();
            RegisterInputEvents();
        }

        private Handedness GetUserPreferenceHandedness(bool isLeftHand, bool isRightHand)
        {
            // Both, Left, Right, or None when neither flag is set.
            Handedness userPreferenceHandedness = Handedness.None;
            if (isLeftHand && isRightHand)
            {
                userPreferenceHandedness = Handedness.Both;
            }
            else if (isLeftHand)
            {
                userPreferenceHandedness = Handedness.Left;
            }
            else if (isRightHand)
            {
                userPreferenceHandedness = Handedness.Right;
            }

            return userPreferenceHandedness;
        }

        private void InteractionStateHandler_StateChanged(ObjectInteractionState newState) =>
            _quickAccessMenuController.UpdateState(newState);

        #region MRTK

        /// <summary>
        /// Only the hand constraints are checked. Its false result only triggers the warning in
        /// Initialize.
        /// </summary>
        private bool GetInputObjects()
        {
            if (!GetHandHandConstraint())
            {
                Debug.LogWarning("Did not receive required Hand Constraint!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks for CalriNiaHandConstraintPalmUp components on the Inking rig. If one is found the HandConstraintHandler will be initialized.
        /// </summary>
        /// <returns>True if a CalriNiaHandConstraintPalmUp component was found</returns>
        private bool GetHandHandConstraint()
        {
            // A null result from the base class's InitializeInputHandlers is treated as "no
            // constraints found".
            List<ICalriNiaHandConstraintPalmUp> handConstraints =
                InitializeInputHandlers<ICalriNiaHandConstraintPalmUp>();

            //Return false if no CalriNiaHandConstraintPalmUp found, i.e. the inking rig is not present 
            if (handConstraints == null)
            {
                Debug.LogWarning("Could not get Hand Constraint!", this);
                return false;
            }

            bool isProperHand = false;
            // Each entry is cast to CalriNiaHandConstraintPalmUp, and each needs a SolverHandler.
            // Another implementation of the interface would throw InvalidCastException here.
            foreach (CalriNiaHandConstraintPalmUp handConstraint in handConstraints)
            {
                // Constraints whose SolverHandler tracks Both, None or any other value are
                // skipped. A rig with only a left constraint still counts as success.
                var handConstraintHandIndex =
                    handConstraint.GetComponent<SolverHandler>().TrackedHandedness;
                if (handConstraintHandIndex != Handedness.Left && handConstraintHandIndex != Handedness.Right)
                {
                    continue;
                }

                //Add all CalriNiaHandConstraintPalmUp components found on inking rig
                _handConstraints.Add(handConstraint);
                isProperHand = true;
            }

            //Return false if this CalriNiaHandConstraintPalmUp is neither left nor right hand constraint, i.e. it is not the desired one
            if (!isProperHand)
            {
                Debug.LogWarning("Could not get Target Hand Constraint!", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers all input mediator events and functions
        /// </summary>
        public void RegisterInputEvents()
        {
            // Does nothing on an empty list. Calling it again without DeregisterInputEvents
            // attaches each handler a second time, because C# events allow duplicate
            // subscriptions.
            if (_handConstraints.Count == 0) return;
            foreach (ICalriNiaHandConstraintPalmUp handConstraint in _handConstraints)
            {
                handConstraint.HandPalmDetectedEvent += HandConstraint_HandPalmDetected;
                handConstraint.HandPalmLostEvent += HandConstraint_HandPalmLost;
            }
        }

        /// <summary>
        /// Deregisters all input mediator events and functions
        /// </summary>
        public void DeregisterInputEvents()
        {
            if (_handConstraints.Count == 0)
            {
                return;
            }

            // Removes exactly the handlers that RegisterInputEvents added to the same list
            // entries, so it has to run before the list is cleared.
            foreach (ICalriNiaHandConstraintPalmUp handConstraint in _handConstraints)
            {
                handConstraint.HandPalmDetectedEvent -= HandConstraint_HandPalmDetected;
                handConstraint.HandPalmLostEvent -= HandConstraint_HandPalmLost;
            }
        }

        #endregion

        /// <summary>
        /// Once the guards below pass, this handler opens the menu and its menubar for the detected
        /// hand. The base panel appears only when both hand preferences allow that hand.
        /// </summary>
        private void HandConstraint_HandPalmDetected(object sender, Handedness detectedHandedness)
        {
            // The quick access menu is already opened
            if (_quickAccessMenuObject != null) return;

            // When any of these below conditions become "true", dont open the quick access menu
            // - hand-based manipulation (i.e. grab, scale etc.) in action
            // - controller button menu toggle case
            // - Quick access menu sees handedness is present in selected controller
            if (_isManipulating
                || (_handControllerInputMediator.DoesAnyControllerExist
                    && _handControllerInputMediator.CurrentDeviceModel !=
                    DeviceModel.ViewbeamMrc)
                || (_handControllerInputMediator.CurrentDeviceModel ==
                    DeviceModel.ViewbeamMrc
                    && IsMenuBoundToController)
                || (_handControllerInputMediator.CurrentDeviceModel ==
                    DeviceModel.ViewbeamMrc
                    && _handControllerInputMediator.HasControllerWithHandedness(detectedHandedness)))
            {
                return;
            }

            // Uses the menubar mediator's target hand, or Both when that mediator is missing, so a
            // missing menubar does not restrict which hand shows the panel.
            var userSettingsHandsHandedness = _handMenubarMediator == null
                 ? Handedness.Both
                 : _handMenubarMediator.TargetHandedness;

            // The sender must be an CalriNiaHandConstraintPalmUp; any other sender throws here.
            _handConstraintTransform = ((CalriNiaHandConstraintPalmUp)sender).transform;
            // Set before OpenGUI because OpenGUI writes it into the menu object, which
            // HandPalmLost later compares with the lost hand.
            _currentHandedness = detectedHandedness;

            // OpenGUI passes the _handConstraintTransform set above to the controller, so the menu
            // follows this palm.
            OpenGUI();
            OpenHandMenuBarGUI(detectedHandedness);

            // HasFlag(Handedness.None) returns true for any value, so the explicit None check is
            // what hides the panel for an unknown hand. For example, a Left preference and a Right
            // palm open the menubar but hide the base panel.
            if (_userPreferenceHandedness.HasFlag(detectedHandedness) &&
                (userSettingsHandsHandedness.HasFlag(detectedHandedness))
                && detectedHandedness != Handedness.None)
            {
                _lastPalmUpDetectedHandedness = detectedHandedness;
                _quickAccessMenuObject.QuickAccessBasePanel.SetActive(true);
            }
            else
            {
                _quickAccessMenuObject.QuickAccessBasePanel.SetActive(false);
            }
        }

        /// <summary>
        /// While a controller exists, this returns for any model other than ViewbeamMrc, and for a
        /// ViewbeamMrc when the menu is bound to a controller. Otherwise the menu closes only when
        /// the lost hand matches the menu's own hand, so losing the other palm keeps it open.
        /// </summary>
        private void HandConstraint_HandPalmLost(object sender, Handedness detectedHandedness)
        {
            if (_handControllerInputMediator.DoesAnyControllerExist)
            {
                if (_handControllerInputMediator.CurrentDeviceModel !=
                    DeviceModel.ViewbeamMrc
                    || (_handControllerInputMediator.CurrentDeviceModel ==
                        DeviceModel.ViewbeamMrc
                        && IsMenuBoundToController))
                {
                    return;
                }
            }

            if (_quickAccessMenuObject != null)
            {
                if (_quickAccessMenuObject.MenuHandedness == detectedHandedness)
                {
                    CloseGUI();
                    CloseHandMenuBarGUI();
                    _controllerMenuHandedness = Handedness.None;
                }
            }
        }

        /// <summary>
        /// Open the quick access menu GUI.
        /// The menu objects is set to active and a timestamp is set for the GUI control paradigm,
        /// i.e. make sure that no other (or the same) button is triggered while the GUI is still opening.
        /// </summary>
        public override void OpenGUI()
        {
            // The base call runs first, then the flag is set. The constraint transform must reach
            // the controller before the controller's own OpenGUI call.
            base.OpenGUI();
            _isMenuOpen = true;

            _quickAccessMenuController.PassHandConstraintTransform(_handConstraintTransform);
            _quickAccessMenuController.OpenGUI();

            // The delayed refresh starts before the mode lists are pushed below and runs 0.1 s
            // later, after the opening animation has had time to finish.
            StartCoroutine(UpdateStateWithDelay());

            _quickAccessMenuController.UpdateActiveSelectionModes(_activeSelectionModes);
            _quickAccessMenuController.UpdateActiveManipulationModes(_activeManipulationModes);
            _quickAccessMenuController.UpdateActiveGeneralModes(_activeGeneralModes);
            _quickAccessMenuController.UpdateViewDistanceMode(_isViewDistanceActive);

            // Set only after the controller has opened. Its non-null value is what makes the
            // palm-detected handler skip opening the menu again.
            _quickAccessMenuObject = _quickAccessMenuController.GetMenuObject();
            _quickAccessMenuObject.SetHandedness(_currentHandedness);

            // With a controller present, the menu is placed beside it at once instead of waiting
            // for the next LateUpdate.
            if (_handControllerInputMediator.DoesAnyControllerExist)
            {
                UpdateMenuPosForController(_quickAccessMenuObject);
            }
        }

        /// <summary>
        /// Close the quick access menu GUI once it is no longer required.
        /// The menu object is set to inactive and all feedback passed are removed.
        /// </summary>
        public override void CloseGUI()
        {
            // Clears the open flag and the menu reference, so the next palm-up can open the menu.
            // It also re-arms the MxInk placement. The menubar and the bound handedness are left
            // unchanged.
            _isMenuOpen = false;
            _quickAccessMenuController.CloseGui();
            base.CloseGUI();
            DestroyFileBrowserAnchor();
            _isMxInkMenuSpawned = false;
            _quickAccessMenuObject = null;
        }

        /// <summary>
        /// Clears the palm-derived hand state. It closes both menus only if the controller exists
        /// and the menu is open.
        /// </summary>
        public void ResetHandedness()
        {
            _handConstraintTransform = null;
            _lastPalmUpDetectedHandedness = Handedness.None;
            _currentHandedness = Handedness.None;

            if (_quickAccessMenuController != null && _isMenuOpen)
            {
                CloseGUI();
                CloseHandMenuBarGUI();
            }
        }

        /// <summary>
        /// A true call closes any open menu and sets _isManipulating, which blocks palm-up opening
        /// until a false call arrives. The controller button path does not read this flag.
        /// </summary>
        private void ManipulationPanelMediator_ManipulationTriggered(IEnumerable<HierarchyTreeElement> affectedElements,
            bool triggered)
        {
            // Close the Quick Access Menu while a manipulation mode is being triggered (entering or currently in).
            if (triggered)
            {
                if (_quickAccessMenuObject != null)
                {
                    CloseGUI();
                    CloseHandMenuBarGUI();
                }

                _isManipulating = true;
            }
            // Set that the manipulation is not triggered to reactivate the QAM
            else
            {
                _isManipulating = false;
            }
        }

        /// <summary>
        /// If the GUI is still setting itself up (with its animation) the current feedback from the interaction handler will result in
        /// an all becoming gray. This method sets a delay allowing the GUI to finish the opening process and then applies the current
        /// feedback state to it.
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateStateWithDelay()
        {
            // The state is read after the wait, so the controller receives the interaction state
            // and view-distance results current at that moment. Overlapping runs each apply their
            // own refresh.
            yield return new WaitForSeconds(0.1f);
            _quickAccessMenuController.SetViewDistanceButtonsOn(_viewDistanceMediator.IsScaleUpSucceed,
                _viewDistanceMediator.IsScaleDownSucceed);
            var state = _interactionStateHandler.CurrentState;
            _quickAccessMenuController.UpdateState(state);
        }

        /// <summary>
        /// On Destroy of this mediator, remove event listeners
        /// </summary>
        protected override void OnDestroy()
        {
            // The null checks cover an Initialize that returned early, before these services were
            // fetched.
            if (_platformProvider != null)
            {
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            }

            if (_settingsService != null)
            {
                _settingsService.SettingsDataChanged -= SettingsService_SettingsDataChanged;
            }

            if (HandControllerInputMediator != null)
            {
                HandControllerInputMediator.ControllerInputButtonDown -= HandControllerMediator_ControllerButtonDown;
                HandControllerInputMediator.FirstActiveControllerFound -= HandControllerInputMediator_FirstActiveControllerFound;
                HandControllerInputMediator.ControllerHandSwitched -= HandControllerInputMediator_ControllerHandSwitched;
                HandControllerInputMediator.AllControllersLost -= HandControllerInputMediator_AllControllersLost;
            }

            // Detaches the palm handlers from the constraints currently in _handConstraints.
            DeregisterInputEvents();
            base.OnDestroy();
        }

        #region QuickAccessMenu

        private void Gui_DeSelectAll()
        {
            // Does nothing when nothing is selected.
            if (!_interactionStateHandler.SelectionModel.HasSelection) return;
            _selectionMediator.DeselectAll();
        }

        private void Gui_SelectAll()
        {
            _selectionMediator.SelectAll();
        }

        /// <summary>
        /// Like the other manipulation handlers, this requires a selection and passes its
        /// MANIPULATION_* index with false as the second argument.
        /// </summary>
        private void Gui_BoundingBox()
        {
            if (_interactionStateHandler.SelectionModel.HasSelection)
            {
                _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_BOUNDING_BOX_INDEX,
                    false);
            }
        }

        private void Gui_TrackObject() => _modelTrackingMediator.StartTrackingOfSelectedElements();

        private void Gui_LoadSpace()
        {
            // Places the anchor in front of the camera first, because the space loader receives
            // GuiAnchor as its parent position.
            SetFileBrowserGuiAnchor();
            _sceneViewManager.Gui_LoadSpace(GuiAnchor);
        }

        private void Gui_Grab()
        {
            if (!_interactionStateHandler.SelectionModel.HasSelection)
            {
                return;
            }

            _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_GRAB_INDEX,
                false);
        }

        /// <summary>
        /// Selection-mode handlers switch modes without requiring a selection.
        /// </summary>
        private void Gui_SelectRoot()
        {
            _interactionStateHandler.ChangeToSelectionMode(SelectionModes.Root, false);
        }

        private void Gui_Replace()
        {
            _interactionStateHandler.ChangeToSelectionMode(SelectionModes.Replace,
                false);
        }

        private void Gui_Add()
        {
            _interactionStateHandler.ChangeToSelectionMode(SelectionModes.Add, false);
        }

        private void Gui_Remove()
        {
            _interactionStateHandler.ChangeToSelectionMode(SelectionModes.Remove,
                false);
        }

        private void Gui_Invert()
        {
            _selectionMediator.InvertSelection();
        }

        private void Gui_Intersect()
        {
            _interactionStateHandler.ChangeToSelectionMode(SelectionModes.Intersect,
                false);
        }

        private void Gui_StartMove()
        {
            if (!_interactionStateHandler.SelectionModel.HasSelection)
            {
                return;
            }

            _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_MOVE_INDEX,
                false);
        }

        private void Gui_StartRotate()
        {
            if (!_interactionStateHandler.SelectionModel.HasSelection)
            {
                return;
            }

            _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_ROTATE_INDEX,
                false);
        }

        private void Gui_StartScale()
        {
            if (!_interactionStateHandler.SelectionModel.HasSelection)
            {
                return;
            }

            _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_SCALE_INDEX,
                false);
        }

        private void Gui_StartTapToPlace()
        {
            if (!_interactionStateHandler.SelectionModel.HasSelection)
            {
                return;
            }

            _interactionStateHandler.ChangeToManipulationMode(MANIPULATION_TAPTOPLACE_INDEX,
                false);
        }

        private void Gui_Undo()
        {
            _undoRedoMediator.OnUndo();
        }

        private void Redo()
        {
            _undoRedoMediator.OnRedo();
        }

        /// <summary>
        /// async void: the anchor is placed before awaiting the file browser. The catch writes the
        /// exception to the standard console and rethrows it.
        /// </summary>
        private async void Gui_LoadObject()
        {
            try
            {
                SetFileBrowserGuiAnchor();
                await _sceneViewManager.OpenFileBrowserAsync(GuiAnchor);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        private Transform CreateGuiAnchor()
        {
            // An empty object named "GUIAnchor", parented to this mediator, that the file browser
            // placement reuses.
            GameObject guiAnchor = new GameObject("GUIAnchor");
            guiAnchor.transform.SetParent(transform);
            return guiAnchor.transform;
        }

        private void SetFileBrowserGuiAnchor()
        {
            // Puts the anchor 0.6 units along the camera's forward with yaw-only rotation, so it
            // stays upright. For example, a camera pitched 30° down with yaw 90° gives a rotation
            // of (0, 90, 0), while the position still follows the pitched forward and ends up
            // below eye level.
            Transform camera = CameraCache.Main.transform;
            Vector3 cameraForward = camera.forward;
            Vector3 position = camera.position + cameraForward * 0.6f;
            Vector3 upVector = camera.up;
            Vector3 rotation = Quaternion.LookRotation(cameraForward, upVector).eulerAngles;
            Vector3 eulerAngles = new Vector3(0, rotation.y, 0);

            GuiAnchor.position = position;
            GuiAnchor.rotation = Quaternion.Euler(eulerAngles);
            // A uniform 0.001 scale is applied to the anchor every time it is placed.
            GuiAnchor.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        }

        private void DestroyFileBrowserAnchor()
        {
            if (_fileBrowserAnchor != null)
            {
                Destroy(_fileBrowserAnchor);
                _fileBrowserAnchor = null;
            }
        }

        private void Gui_StartRealignSpaceByQR() => _imageTrackingHandler.RealignAppOrigin();

        private void Gui_StartRealignSpaceManually() => _appWorldManager.StartRealignWorldOrigin();

        /// <summary>
        /// Reports the history service's CanUndo to the controller, which sets the undo button
        /// state from it.
        /// </summary>
        private void Gui_SetUndoButtonState()
        {
            if (_userActionHistoryService.CanUndo)
            {
                _quickAccessMenuController.FeedbackToSetUndoButtonState(true);
            }
            else
            {
                _quickAccessMenuController.FeedbackToSetUndoButtonState(false);
            }
        }

        #region ViewDistance

        /// <summary>
        /// Triggered from the GUI to scale down from the ViewDistance script.
        /// </summary>
        private void Gui_ScaleDownViewDistance()
        {
            // Without a view-distance mediator, this logs an error and leaves the buttons
            // unchanged.
            if (_viewDistanceMediator == null)
            {
                Debug.LogError("Missing the view distance mediator");
                return;
            }

            // After scaling, both buttons are refreshed from the mediator's success flags, so a
            // button turns off once its direction can no longer scale.
            _viewDistanceMediator.ScaleUpDown(false);
            _quickAccessMenuController.SetViewDistanceButtonsOn(_viewDistanceMediator.IsScaleUpSucceed,
                _viewDistanceMediator.IsScaleDownSucceed);
        }

        /// <summary>
        /// Triggered from the GUI to scale up from the ViewDistance script.
        /// </summary>
        private void Gui_ScaleUpViewDistance()
        {
            if (_viewDistanceMediator == null)
            {
                Debug.LogError("Missing the view distance mediator");
                return;
            }

            _viewDistanceMediator.ScaleUpDown(true);
            _quickAccessMenuController.SetViewDistanceButtonsOn(_viewDistanceMediator.IsScaleUpSucceed,
                _viewDistanceMediator.IsScaleDownSucceed);
        }

        /// <summary>
        /// Triggered from the GUI to use the enable/disable method from the ViewDistance script.
        /// </summary>
        private void Gui_EnableDisableViewDistance()
        {
            if (_viewDistanceMediator == null)
            {
                Debug.LogError("Missing the view distance mediator");
                return;
            }

            // Toggles view distance, then refreshes both scale buttons from the mediator's flags
            // in the same way as the scale handlers.
            _viewDistanceMediator.EnableDisableViewDistance();
            _quickAccessMenuController.SetViewDistanceButtonsOn(_viewDistanceMediator.IsScaleUpSucceed,
                _viewDistanceMediator.IsScaleDownSucceed);
        }

        #endregion ViewDistance

        #endregion QuickAccessMenu
    }
}
