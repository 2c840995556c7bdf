/*
 * Coordinates the hand menu bar by linking menu item ids to the GUI mediators of individual menus.
 * It opens or closes those mediators when the bar's GUI asks, and forwards their opened and closed
 * events to the HandMenubarGUIController, which shows them as detachable menus. Initialize must
 * run before Update does any work, because it sets IsInitialized and stores the app world pose
 * that later moves are measured against. In each frame where the app world transform has changed,
 * detached menus are moved and turned by the same delta, so they keep their place relative to it.
 * Hand constraints filtered by TargetHandedness and per-hand position overrides feed the bar's
 * placement, and a confirmed disconnect notification restarts the XR loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;
using UnityEngine.XR.Management;

using Zenject;

using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.InputService;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.NotificationService;

namespace CalriNia.ARES.Systems.HandMenu
{
    public class HandMenubarMediator : BaseCalriNiaGUIMediator
    {
        #region Members

        /// <summary>
        /// Candidate GUI containers, from which InitializeGuiParameters picks the active one and
        /// supplies the controller.
        /// </summary>
        [SerializeField]
        private List<ARESHandMenuGUIContainer> _GUIContainers = new List<ARESHandMenuGUIContainer>();

        private ARESHandMenuGUIContainer _activeGUIContainer;

        /// <summary>
        /// Limited to 10 to 90 in the Inspector and copied to the FacingCameraTrackingThreshold of
        /// every constraint found by GetHandHandConstraint.
        /// </summary>
        [Range(10, 90)] [SerializeField]
        private int _facingCameraAngleThreshold = 45;

        /// <summary>
        /// Decides which hand constraints GetHandHandConstraint keeps; Both keeps every constraint,
        /// whatever hand it tracks.
        /// </summary>
        [field: SerializeField]
        public Handedness TargetHandedness { get; private set; } = Handedness.Both;

        /// <summary>
        /// Filled by GetHandHandConstraint, which appends without clearing, so each call adds its
        /// matches again.
        /// </summary>
        private List<ICalriNiaHandConstraintPalmUp> _handConstraints = new List<ICalriNiaHandConstraintPalmUp>();

        /// <summary>
        /// Each entry pairs a menu item id with an object whose BaseCalriNiaGUIMediator component
        /// FillMediatorMap registers.
        /// </summary>
        [SerializeField]
        private List<ARESMainMenuInvocationContainer> _invocationContainers = new List<ARESMainMenuInvocationContainer>();

        [SerializeField]
        private ManipulationPanelMediator _manipulationPanelMediator;

        [SerializeField]
        private QuickAccessMenuMediator _quickAccessMenuMediator;

        [SerializeField]
        private RealignmentMediator _realignmentMediator;

        /// <summary>
        /// Per-hand positions, searched by Handedness in SetUiPositionOffset,
        /// GetHandMenuBarLocalPosition and GetHandPositionOverride.
        /// </summary>
        [SerializeField]
        private List<HandednessPositionOverrides> _handnessOverridePositions;

        private Handedness _currentHandedness;
        private Transform _handConstraintTransform;

        /// <summary>
        /// GetMenuItemId searches this map by value, so finding the id of a mediator takes time
        /// linear in the number of menus.
        /// </summary>
        private readonly Dictionary<MainMenuItemId, BaseCalriNiaGUIMediator> _itemIdToMediatorMap = new();

        private bool _isManipulating;

        private Camera _sceneCamera;

        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;

        #endregion

        #region Properties

        public Dictionary<DetachableMenu, MainMenuItemId> AllMenus => HandMenubarController.AllMenus;

        /// <summary>
        /// Builds a new list on every access, pairing each detached menu with its id;
        /// HasDetachedMenus pays that cost too.
        /// </summary>
        public List<MenuData> DetachedMenus =>
            HandMenubarController.DetachedMenusById.ToList().ConvertAll(item => new MenuData()
            {
                MenuId = item.Key, Menu = item.Value
            });

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// A fresh list per access, so UpdateMenusOnAppWorldChanged can move the transforms while
        /// iterating over it.
        /// </summary>
        public List<Transform> DetachableMenuTransforms =>
            _handHandMenubarController.DetachedMenusById.ToList().ConvertAll(item => item.Value.transform);

        private GameObject _handMenuObject;
        private HandMenubarGUIController _handHandMenubarController;
        public HandMenubarGUIController HandMenubarController => _handHandMenubarController;

        public bool HasDetachedMenus => DetachedMenus?.Count > 0;

        #endregion

        #region Action

        public Action HandMenubarInitialized;

        #endregion

        #region Notification References
        public ARESConfirmationNotificationContainer DisconnectButtonNotification;
        #endregion
        
        protected ICalriNiaNotificationService _notificationService =>
            CalnoDex.NotificationService;

        private Transform _appWorldTransform => CalnoDex.AppWorldService?.AppWorldTransform;

        /// <summary>
        /// One-shot flag: the next handled app world change leaves detached menus where they are
        /// and clears it.
        /// </summary>
        private bool _menusStaysInPlace = false;

        /// <summary>
        /// App world pose at the last handled change; the delta from it to the current pose is what
        /// detached menus are moved by.
        /// </summary>
        private Vector3 _lastAppWorldPosition;
        private Quaternion _lastAppWorldRotation;

        /// <summary>
        /// Injected by Zenject; Initialize marks the hand menu bar as initialized on it.
        /// </summary>
        [Inject] private WelcomeModel _welcomeModel;

        #region Override_Functions

        /// <summary>
        /// Open and close requests go through the item id map, and a disconnect request shows a
        /// confirmation notification.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return new HandMenuActions()
            {
                OpenMenuGui = Gui_OpenMenuGui,
                CloseMenuGui = Gui_CloseMenuGui,
                DisconnectClientNotification = Gui_DisconnectClientNotification
            };
        }


        public override void Initialize()
        {
            // The controller is told about this mediator before the null check below, so that
            // happens even when no container is active.
            base.InitializeGuiParameters(_GUIContainers, out _activeGUIContainer, out HandMenuActions _,
                out _handHandMenubarController);

            _handHandMenubarController.SetMenubarMediator(this);

            // Without an active container, IsInitialized stays false, Update does nothing and no
            // events are wired.
            if (_activeGUIContainer == null)
            {
                return;
            }

            // Missing hand constraints only log a warning; the rest of the setup still runs.
            if (!GetInputObjects())
            {
                Debug.LogWarning("Did not receive all required input class references!");
            }

            FillMediatorMap(_invocationContainers);

            RegisterEvents();

            HandMenubarController.CreateHandMainMenuAnchor();

            // Cached for MakeMenuLookTowardsCamera, which relies on Initialize having run.
            _sceneCamera = Camera.main;

            _welcomeModel.IsHandMenubarInitialized = true;

            // Set before the callbacks are wired and the event is raised, so listeners already see
            // the bar as initialized.
            IsInitialized = true;
            
            DisconnectButtonNotification.AssignCallbacksToButtons(DisconnectClientNotification_Confirmed, DisconnectClientNotification_Cancelled);
            
            OnHandMenubarInitialized();

            // Baseline pose for UpdateMenusOnAppWorldChanged; without it, the first change would
            // be measured from default position and rotation values.
            var appWorldTransform = CalnoDex.AppWorldService.AppWorldTransform;

            _lastAppWorldPosition = appWorldTransform.position;
            _lastAppWorldRotation = appWorldTransform.rotation;
        }

        private void Gui_DisconnectClientNotification()
        {               
            _notificationService.CreateNotification(DisconnectButtonNotification);
        }

        private void DisconnectClientNotification_Confirmed()
        {
            // Started by name, so the string must match the ReloadLoader method name.
            StartCoroutine("ReloadLoader");
        }

        /// <summary>
        /// Subsystems stop before the loader is deinitialized. The coroutine then waits for
        /// InitializeLoader, and subsystems start again only if initialization completed; otherwise
        /// XR stays stopped.
        /// </summary>
        private IEnumerator ReloadLoader()
        {
            XRManagerSettings xrManager = XRGeneralSettings.Instance.Manager;

            xrManager.StopSubsystems();
            xrManager.DeinitializeLoader();

            yield return xrManager.InitializeLoader();

            if (xrManager.isInitializationComplete)
            {
                xrManager.StartSubsystems();
            }
        }

        private void DisconnectClientNotification_Cancelled()
        {
            
        }

        private void OnHandMenubarInitialized()
        {
            HandMenubarInitialized?.Invoke();
        }

        #endregion

        /// <summary>
        /// Clearing first means a repeated call rebuilds the map instead of merging into it.
        /// </summary>
        private void FillMediatorMap(List<ARESMainMenuInvocationContainer> invocationContainers)
        {
            _itemIdToMediatorMap.Clear();

            foreach (ARESMainMenuInvocationContainer invocationContainer in invocationContainers)
            {
                AddMenuMediator(invocationContainer);
            }
        }

        /// <summary>
        /// A container whose mediator is this bar is skipped, so the bar never maps or listens to
        /// itself; a repeated id replaces the earlier mediator in the map.
        /// </summary>
        public void AddMenuMediator(ARESMainMenuInvocationContainer container)
        {
            BaseCalriNiaGUIMediator guiMediator =
                container.GUIMediator.GetComponent<BaseCalriNiaGUIMediator>();

            if (guiMediator != this)
            {
                MainMenuItemId id = container.MenuItemID;
                _itemIdToMediatorMap[id] = guiMediator;

                RegisterMediatorGuiEvents(guiMediator);
            }
        }

        private void RegisterMediatorGuiEvents(BaseCalriNiaGUIMediator guiMediator)
        {
            guiMediator.OpenedGui += Mediator_OpenedGui;
            guiMediator.ClosedGui += Mediator_ClosedGui;
        }

        /// <summary>
        /// Finds the child mediator's id by reverse lookup and has the controller show the element
        /// as a detachable menu under that id.
        /// </summary>
        private void Mediator_OpenedGui(object sender, ICalriNiaGUIElement guiElement)
        {
            BaseCalriNiaGUIMediator mediator = sender as BaseCalriNiaGUIMediator;

            if (mediator == null)
            {
                Debug.LogWarning("Could not retrieve Gui Mediator when opening gui.");
                return;
            }

            MainMenuItemId menuItemId = GetMenuItemId(mediator);

            HandMenubarController.OpenDetachableMenu(menuItemId, guiElement);
        }

        /// <summary>
        /// An unmapped mediator yields the default MainMenuItemId value rather than an error.
        /// </summary>
        private MainMenuItemId GetMenuItemId(BaseCalriNiaGUIMediator mediator)
        {
            return _itemIdToMediatorMap.Keys.FirstOrDefault(menuItem => _itemIdToMediatorMap[menuItem] == mediator);
        }

        private void Mediator_ClosedGui(object mediator, ICalriNiaGUIElement guiElement)
        {
            BaseCalriNiaGUIMediator eventMediator = mediator as BaseCalriNiaGUIMediator;

            if (eventMediator == null)
            {
                Debug.LogWarning("Could not retrieve GUI Mediator from Opened GUI.");
                return;
            }

            MainMenuItemId itemId = GetMenuItemId(eventMediator);

            HandMenubarController.CloseDetachableMenu(itemId, guiElement);
        }

        public void OpenMenuItem(MainMenuItemId id)
        {
            HandMenubarController.OpenMenuItem(id);
        }

        /// <summary>
        /// Returns null when the id has no mediator, and the callers log a warning in that case.
        /// </summary>
        private BaseCalriNiaGUIMediator GetMediatorByItemId(MainMenuItemId menuItemId)
        {
            _itemIdToMediatorMap.TryGetValue(menuItemId, out BaseCalriNiaGUIMediator mediator);
            return mediator;
        }

        private void RegisterEvents()
        {
            _manipulationPanelMediator.ManipulationTriggered += ManipulationPanelMediator_ManipulationTriggered;
        }

        public void OpenLoadedMenus(List<MenuData> importedMenus)
        {
            HandMenubarController.OpenLoadedMenus(importedMenus, _appWorldService.AppWorldTransform);
        }

        /// <summary>
        /// Unity sets hasChanged whenever the transform changes; clearing it after handling means
        /// each change is processed once.
        /// </summary>
        private void Update()
        {
            if (!IsInitialized)
                return;

            if (_appWorldTransform.hasChanged)
            {
                UpdateMenusOnAppWorldChanged();

                _appWorldTransform.hasChanged = false;
            }
        }

        public void SetMenusStaysInPlaceOnRealignment(bool isStay)
        {
            _menusStaysInPlace = isStay;
        }

        /// <summary>
        /// The stay-in-place flag is consumed on the first change after it is set, without moving
        /// menus or updating the stored pose.
        /// </summary>
        private void UpdateMenusOnAppWorldChanged()
        {
            if (_menusStaysInPlace)
            {
                _menusStaysInPlace = false;
                return;
            }
            foreach (Transform currentDetachableMenuTransform in DetachableMenuTransforms)
            {
                // The rotation delta is the world-space rotation from the old to the new anchor
                // rotation. For example, a yaw from 30° to 75° gives a 45° turn. The menu's offset
                // from the old anchor position is rotated by it and added to the new anchor
                // position, so a menu 1 m in front of the anchor stays 1 m in front.
                Quaternion rotation = _appWorldTransform.rotation * Quaternion.Inverse(_lastAppWorldRotation);

                Vector3 position = rotation * (currentDetachableMenuTransform.position - _lastAppWorldPosition) +
                                   _appWorldTransform.position;
                // The menu turns by the same delta, so its facing relative to the app world is
                // kept.
                Quaternion menuRotation = rotation * currentDetachableMenuTransform.rotation;

                currentDetachableMenuTransform.position = position;
                currentDetachableMenuTransform.rotation = menuRotation;
            }

            // This pose becomes the reference for the next change.
            _lastAppWorldPosition = _appWorldTransform.position;
            _lastAppWorldRotation = _appWorldTransform.rotation;
        }

        /// <summary>
        /// Only stored here; OpenGUI passes it to the controller each time the bar opens.
        /// </summary>
        public void SetCurrentHandedness(Handedness handedness)
        {
            _currentHandedness = handedness;
        }

        public void SetTargetHandedness(Handedness handedness)
        {
            TargetHandedness = handedness;
        }

        private bool GetInputObjects()
        {
            if (!GetHandHandConstraint())
            {
                Debug.LogWarning("Did not receive required Hand Constraint!");
                return false;
            }

            return true;
        }

        private bool GetHandHandConstraint()
        {
            List<ICalriNiaHandConstraintPalmUp> handConstraints =
                InitializeInputHandlers<ICalriNiaHandConstraintPalmUp>();

            // A null list logs and fails here, while an empty list falls through to the not-found
            // warning below.
            if (handConstraints == null)
            {
                Debug.LogWarning("Could not get Hand Constraint!", this);
                return false;
            }

            bool receivedWantedConstraint = false;

            // Every constraint gets the threshold, including those for the other hand; the cast
            // expects the concrete CalriNiaHandConstraintPalmUp type.
            foreach (ICalriNiaHandConstraintPalmUp constraint in handConstraints)
            {
                ((CalriNia.Services.InputService.CalriNiaHandConstraintPalmUp)constraint)
                    .FacingCameraTrackingThreshold = _facingCameraAngleThreshold;

                // A constraint is kept when its SolverHandler tracks the target hand, and every
                // constraint is kept when TargetHandedness is Both.
                if (((Component)constraint).GetComponent<SolverHandler>().TrackedHandedness == TargetHandedness ||
                    TargetHandedness == Handedness.Both)
                {
                    _handConstraints.Add(constraint);
                    receivedWantedConstraint = true;
                }
            }

            if (!receivedWantedConstraint)
            {
                Debug.LogWarning("Could not get Target Hand Constraint!", this);
                return false;
            }

            return true;
        }


        private void ManipulationPanelMediator_ManipulationTriggered(
            IEnumerable<HierarchyTreeElement> affectedElements, bool triggered)
        {
        }

        public void SetUiPositionOffset(Handedness handedness, Transform handConstraintTransform)
        {
            // With no entry for the hand, FirstOrDefault returns the default struct, so
            // Vector3.zero is passed on.
            HandednessPositionOverrides handednessPositionOverride =
                _handnessOverridePositions.FirstOrDefault(a => a.Handedness == handedness);

            HandMenubarController.PassOverridePosition(handednessPositionOverride.OverridePosition);
        }

        /// <summary>
        /// Same lookup as GetHandPositionOverride, so an unconfigured hand gives Vector3.zero.
        /// </summary>
        public Vector3 GetHandMenuBarLocalPosition(Handedness handedness)
        {
            return _handnessOverridePositions
                .FirstOrDefault(a => a.Handedness == handedness)
                .OverridePosition;
        }


        public override void OpenGUI()
        {
            // While manipulating, the bar does not open at all.
            if (_isManipulating)
            {
                return;
            }

            base.OpenGUI();

            // Handedness is passed first so the controller has it when it opens, and the menu
            // object is cached afterwards for controller-based placement.
            HandMenubarController.PassHandedness(_currentHandedness);

            HandMenubarController.OpenGUI();
            _handMenuObject = HandMenubarController.GetMenuObject();
        }

        public override void CloseGUI()
        {
            // The controller closes its menu before the base mediator closes.
            HandMenubarController.CloseGui();

            base.CloseGUI();
        }

        /// <summary>
        /// When the opened mediator raises OpenedGui, Mediator_OpenedGui routes its element to a
        /// detachable menu.
        /// </summary>
        private void Gui_OpenMenuGui(MainMenuItemId id)
        {
            BaseCalriNiaGUIMediator mediator = GetMediatorByItemId(id);

            if (mediator != null)
            {
                mediator.OpenGUI();
            }
            else
            {
                Debug.LogWarning($"Could not access gui mediator for {id}.");
            }
        }

        private void Gui_CloseMenuGui(MainMenuItemId id)
        {
            BaseCalriNiaGUIMediator mediator = GetMediatorByItemId(id);

            if (mediator != null)
            {
                mediator.CloseGUI();
            }
            else
            {
                Debug.LogWarning($"Could not access gui mediator for {id}.");
            }
        }

        /// <summary>
        /// Removes both handlers from every mediator currently in the map.
        /// </summary>
        private void UnregisterMediatorGuiEvents()
        {
            foreach (var mediator in _itemIdToMediatorMap.Values)
            {
                mediator.OpenedGui -= Mediator_OpenedGui;
                mediator.ClosedGui -= Mediator_ClosedGui;
            }
        }

        private void UnregisterServiceEvents()
        {
            if (!CalnoDex.IsInitialized)
            {
                return;
            }

            if (_manipulationPanelMediator != null)
            {
                _manipulationPanelMediator.ManipulationTriggered -= ManipulationPanelMediator_ManipulationTriggered;
            }
        }

        /// <summary>
        /// Unhooks from the manipulation panel and from every mapped mediator before base cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            UnregisterServiceEvents();
            UnregisterMediatorGuiEvents();

            base.OnDestroy();
        }

        public Vector3 GetHandPositionOverride(Handedness activeHand)
        {
            return _handnessOverridePositions.FirstOrDefault(curData => curData.Handedness == activeHand)
                .OverridePosition;
        }

        /// <summary>
        /// Inspector pair of a hand and the position used for it.
        /// </summary>
        [Serializable]
        private struct HandednessPositionOverrides
        {
            [SerializeField]
            private Handedness _handedness;

            [SerializeField]
            private Vector3 _overridePositions;

            public Handedness Handedness => _handedness;
            public Vector3 OverridePosition => _overridePositions;
        }

        /// <summary>
        /// Acts only when a controller exists, the quick access menu is bound to it, and both menu
        /// objects exist.
        /// </summary>
        private void UpdateHandMenuPosForControllers()
        {
            var quickAccessMenuMediator = _quickAccessMenuMediator;
            QuickAccessMenu quickAccessMenu = quickAccessMenuMediator.QuickAccessMenuObject;
            if (_quickAccessMenuMediator.HandControllerInputMediator.DoesAnyControllerExist &&
                quickAccessMenuMediator.IsMenuBoundToController && _handMenuObject != null && quickAccessMenu != null)
            {
                // This is a point in the quick access menu's local space, so its scale applies
                // before the bar is turned toward the camera.
                var offset = new Vector3(0, -85, 0);
                _handMenuObject.transform.position = quickAccessMenu.transform.TransformPoint(offset);
                MakeMenuLookTowardsCamera(_handMenuObject);
            }
        }

        /// <summary>
        /// Null objects are ignored; the menu is turned toward the camera cached in Initialize.
        /// </summary>
        public void MakeMenuLookTowardsCamera(GameObject menuObject)
        {
            if (menuObject != null)
            {
                UtilityBox.TransformUtil.LookAtPosition(menuObject.transform, _sceneCamera.transform.position,
                    Vector3.back);
            }
        }
    }
}
