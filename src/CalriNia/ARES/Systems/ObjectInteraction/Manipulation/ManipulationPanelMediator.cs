/*
 * Connects the manipulation panel GUI to a single shared ManipulationModel and to the
 * manipulation, multi-user, undo/redo, selection and notification services. Awake sets the model
 * defaults and creates the Manipulator. Initialize hooks undo/redo and asks the interaction state
 * handler to start. StartInitialization then builds the GUI controller, creates the services,
 * subscribes to events and reports back to the handler. GUI callbacks usually turn an index into a
 * configured value, write it into the model and push the whole model to the controller. A running
 * manipulation is identified by a tool ID from the manipulation service, with -1 meaning none. In
 * a session the host does the resets, undo logging and transform syncing, while clients forward or
 * skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using JetBrains.Annotations;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Serialization;
using Zenject;

using Debug = UnityEngine.Debug;
using UnitsSystem = CalriNia.VeldeLin.Utilities.FloatUtilities.FloatUtilities.System;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
   /// <summary>
   /// Implements IStateManageableMediator so the ObjectInteractionStateHandler can drive its
   /// initialization and push state changes, which are applied in
   /// InteractionStateHandler_StateChanged.
   /// </summary>
   public sealed class ManipulationPanelMediator : BasePanelMediator, IStateManageableMediator
   {
      /// <summary>
      /// Passed to InitializeGuiParameters in StartInitialization, which produces the GUI actions
      /// and the controller used by every later GUI update.
      /// </summary>
      [Header("Settings")]
      [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
      [SerializeField]
      private List<ManipulationGUIContainer> _GUIContainers = new List<ManipulationGUIContainer>();

      /// <summary>
      /// The one model instance shared by all handlers. Each Update* method mutates it and then
      /// hands the whole object to the controller. Its Services are only assigned in
      /// InitializeDependencies, so anything reaching Services before StartInitialization runs sees
      /// the field's initial value.
      /// </summary>
      [FormerlySerializedAs("_currentManipulationServiceParameters")]
      [SerializeField]
      private ManipulationModel _manipulationGuiModel = new ManipulationModel();

      [SerializeField]
      private RealignmentMediator _realignmentMediator;

      [SerializeField]
      private CADImportProgressHandler _cadImportProgressHandler;

      [SerializeField]
      private ObjectVisualizer _objectVisualizer;

      [SerializeField]
      private ObjectInteractionMediator _objectInteractionMediator;

      [SerializeField]
      [UsedImplicitly]
      [FormerlySerializedAs("_selectionHandler")]
      [FormerlySerializedAs("selectionPanelHandler")]
      private SelectionPanelMediator selectionMediator;

      [SerializeField]
      private ObjectInteractionStateHandler _interactionStateHandler;

      [SerializeField]
      private ARESConfirmationNotificationContainer _resetManipulationConfirmationNotificationContainer;

      [SerializeField]
      private SettingsIOMediator _settingsIOMediator;

      /// <summary>
      /// Source of the locked hierarchy elements used to filter objects at manipulation start and
      /// exposed through LockHierarchyElements.
      /// </summary>
      [Inject]
      private SpaceManagerMediator _spaceManagerMediator;

      /// <summary>
      /// Used to inject the GUI controller, which is created at runtime by InitializeGuiParameters
      /// rather than resolved by Zenject.
      /// </summary>
      [Inject]
      private DiContainer _diContainer;

      /// <summary>
      /// Assigned with an 'as' cast in StartInitialization, so it is null if the produced
      /// IGuiController is not a ManipulationGuiController.
      /// </summary>
      private ManipulationGuiController _manipulationGuiController;
      private ManipulationGUIActions    _manipulationGuiActions;

      /// <summary>
      /// Created in Awake with a back-reference to this mediator. Its CurrentBeforeTransformInfos
      /// list holds the before-state used to build undo entries in
      /// HandleManipulationEndedByService.
      /// </summary>
      private Manipulator _manipulator;

      private UnitsSystem _currentUnitSystem;

      /// <summary>
      /// Filled through the out parameter of ManipulationService.StartManipulation. A negative
      /// value means no manipulation is running, and UpdateManipulation, EndManipulation and
      /// HandleManipulationEndedByService return early in that case. It is reset to -1 when the
      /// service ends a manipulation.
      /// </summary>
      [UsedImplicitly]
      public int _currentToolID = -1;

      /// <summary>
      /// Host-side record of which remote user is manipulating, set in
      /// RPC_RemoteStartedManipulation and compared with the leaving user in
      /// MultiUserService_OtherClientLeftSession. -1 means none.
      /// </summary>
      [UsedImplicitly]
      public int _currentManipulatingClient = -1;

      /// <summary>
      /// Resolved on every access through _objectInteractionMediator, so that reference must be
      /// assigned before Initialize subscribes to undo and redo.
      /// </summary>
      private UndoRedoMediator _undoRedoMediator => _objectInteractionMediator.UndoRedoMediator;

      public ManipulationModel ManipulationModel => _manipulationGuiModel;
      public ObjectInteractionState CurrentState => _interactionStateHandler.CurrentState;

      /// <summary>
      /// Raised with the hierarchy elements of the manipulated objects and true when a manipulation
      /// starts, or false when it ends. The enumerable is a lazy Select over the model list, so
      /// subscribers see the list as it is when they enumerate it.
      /// </summary>
      public event Action<IEnumerable<HierarchyTreeElement>, bool> ManipulationTriggered;

      public List<HierarchyTreeElement> LockHierarchyElements => _spaceManagerMediator.LockElementManager.LockTreeElements;

      public ManipulationGUIActions ManipulationGuiActions => _manipulationGuiActions;

      public ManipulationPanelServices Services => _manipulationGuiModel.Services;

      /// <summary>
      /// Remembers the user's bounding-box visibility choice. It only takes effect while the Grab
      /// tool is active, because UpdateGui and SetManipulationMode force IsBoundingActive to true
      /// for every other tool.
      /// </summary>
      private bool _isShowBoundingBox = true;

      protected override void Awake()
      {
         base.Awake();

         // A tab index of -1 means no tool has been selected yet. SetManipulationMode overwrites
         // it with the chosen tool index.
         _manipulationGuiModel.ManipulationToolTabIndex = -1;
         _manipulationGuiModel.IsBoundingActive = true;

         // Created in Awake so it exists before any GUI or network callback can reach the
         // manipulator.
         _manipulator = new Manipulator(this);
      }

      public override void Initialize()
      {
         // base.Initialize is not called here. It runs in StartInitialization, which ends by
         // reporting UpdateInitializationFinished to this same handler.
         _interactionStateHandler.RequestInitialization(this);

         // Undo and redo change transforms outside the panel, so both handlers only refresh the
         // GUI to show the restored values.
         _undoRedoMediator.Actions.Undo += UndoRedoMediator_Undo;
         _undoRedoMediator.Actions.Redo += UndoRedoMediator_Redo;
      }

      private void UndoRedoMediator_Undo()
      {
         UpdateGui();
      }

      private void UndoRedoMediator_Redo()
      {
         UpdateGui();
      }

      private void InteractionStateHandler_StateChanged(ObjectInteractionState newState)
      {
         // The state is applied to the mediator before the controller is told, so the controller
         // reads model values the state may just have changed.
         newState.ApplyState(this);
         _manipulationGuiController.UpdateState(newState);
      }

      public void StartInitialization()
      {
         base.Initialize();

         // The first out value is discarded. Only the actions and the controller are kept.
         InitializeGuiParameters<ManipulationGUIContainer, ManipulationGUIActions, IGuiController>(
            _GUIContainers, out _, out _manipulationGuiActions, out var guiController);
         _manipulationGuiController = guiController as ManipulationGuiController;

         // Injection must happen before any controller call below that may rely on injected
         // fields.
         _diContainer.Inject(_manipulationGuiController);

         // On failure no events are subscribed and UpdateInitializationFinished is never reported,
         // so the panel stays uninitialized.
         if (!InitializeDependencies())
         {
            Debug.LogError("Failed to Initialize Dependencies!", this);
            return;
         }

         RegisterServiceEvents();
         // Safe to read Services here because InitializeDependencies has just created and
         // initialized it.
         _manipulationGuiController.UpdateAppWorld(_manipulationGuiModel.Services.AppWorld);

         _interactionStateHandler.UpdateInitializationFinished(this);
      }

      /// <summary>
      /// Subscribes every external event the panel reacts to. It must run after
      /// InitializeDependencies, because it reads MultiUserService and HierarchyService from the
      /// newly created Services.
      /// </summary>
      private void RegisterServiceEvents()
      {
         var manipulationServices = _manipulationGuiModel.Services;

         manipulationServices.MultiUserService.ClientLeftSession    += MultiUserService_OtherClientLeftSession;
         manipulationServices.MultiUserService.DisconnectedFromSession += MultiuserService_DisconnectedFromSession;

         manipulationServices.HierarchyService.Register(HierarchyStatus.BeforeTreeRemoved,
                                                        HierarchyService_BeforeTreeDestroyed);

         _settingsIOMediator.AllSettingsSaved  += SettingsIoMediator_AllSettingsSavedOrLoaded;
         _settingsIOMediator.AllSettingsLoaded += SettingsIoMediator_AllSettingsSavedOrLoaded;

         selectionMediator.SelectionChanged += SelectionMediator_SelectionChanged;

         _cadImportProgressHandler.ImportCompleted   += CadImportProgressHandler_ImportCompleted;
         _interactionStateHandler.StateChanged       += InteractionStateHandler_StateChanged;
         _realignmentMediator.OnModelsReAligned      += RealignMediator_ModelsReAligned;
         _realignmentMediator.OnReAlignedDone        += RealignmentMediatorRealignDone;
         // Binds the reset handler to the confirmation notification's confirm button and passes
         // null for the other button, so the notification shown by
         // ResetAllManipulationsWithConfirmation triggers the actual reset.
         _resetManipulationConfirmationNotificationContainer.AssignCallbacksToButtons(ResetManipulationConfirmNotifyContainer_ResetAllManipulations, null);
      }

      /// <summary>
      /// Removes the multi-user, realignment, import, settings, selection and state subscriptions
      /// made in RegisterServiceEvents. It is called from OnDestroy.
      /// </summary>
      private void DeregisterServiceEvents()
      {
         Services.MultiUserService.ClientLeftSession      -= MultiUserService_OtherClientLeftSession;
         Services.MultiUserService.DisconnectedFromSession -= MultiuserService_DisconnectedFromSession;

         _realignmentMediator.OnModelsReAligned -= RealignMediator_ModelsReAligned;
         _realignmentMediator.OnReAlignedDone   -= RealignmentMediatorRealignDone;

         _cadImportProgressHandler.ImportCompleted -= CadImportProgressHandler_ImportCompleted;

         _settingsIOMediator.AllSettingsSaved  -= SettingsIoMediator_AllSettingsSavedOrLoaded;
         _settingsIOMediator.AllSettingsLoaded -= SettingsIoMediator_AllSettingsSavedOrLoaded;

         selectionMediator.SelectionChanged -= SelectionMediator_SelectionChanged;

         _interactionStateHandler.StateChanged -= InteractionStateHandler_StateChanged;
      }

      public override void OpenGUI()
      {
         // Base opening first, then the controller opens, then it is filled from the full model,
         // and only then is the current interaction state applied on top.
         base.OpenGUI();

         _manipulationGuiController.OpenGUI();
         _manipulationGuiController.InitializeGUIWithCurrentState(_manipulationGuiModel);

         var currentObjectInteractionState = _interactionStateHandler.CurrentState;
         _manipulationGuiController.UpdateState(currentObjectInteractionState);
      }

      public override void CloseGUI()
      {
         // Base close first, then the controller hides its own GUI.
         base.CloseGUI();

         _manipulationGuiController.CloseGui();
      }

      public override void PassContentToController(Transform contentParent)
      {
         _manipulationGuiController.PassContentBody(contentParent);
      }

      public override CalriNiaGUIActions SetGuiActions()
      {
         // Supplies the action set built in CreateGuiActions to the base panel logic.
         return CreateGuiActions();
      }

      /// <summary>
      /// Refreshes the local GUI after roots were realigned by undo or redo. A host then pushes the
      /// root transforms to peers and remotely calls UpdateGui so their panels refresh too.
      /// </summary>
      private void HierarchyTree_RealignAfterUndoRedo(object sender, ICollection<Transform> roots)
      {
         UpdateGui();


         var multiUserService = Services.MultiUserService;

         if (multiUserService.Role == MultiUserRole.Host)
         {
            multiUserService.SyncTransformsHard(roots);
            
            multiUserService.RemoteMethod(this, nameof(UpdateGui));
         }
      }

      private void RealignMediator_ModelsReAligned(ICollection<Transform> models)
      {
         // Records the realigned transforms as the original transforms in the manipulation
         // service.
         Services.ManipulationService.UpdateOriginalTransforms(models);
         // Both host and client sync the realigned transforms. Only a standalone instance
         // (NotInSession) skips this.
         if (Services.MultiUserService.Role != MultiUserRole.NotInSession)
         {
            Services.MultiUserService.SyncTransformsHard(models);
         }
      }

      private void RealignmentMediatorRealignDone(Transform reference)
      {
         UpdateGui();
      }

      /// <summary>
      /// Reapplies the bounding-box rule and pushes the whole model to the controller. Example:
      /// with the Grab tool active and the user having hidden the box, IsBoundingActive becomes
      /// false. After switching to another tool it becomes true, but _isShowBoundingBox keeps false
      /// and is applied again when Grab returns.
      /// </summary>
      public void UpdateGui()
      {
         if (_manipulationGuiModel.ToolConfiguration.ToolType == typeof(GrabTool))
         {
            _manipulationGuiModel.IsBoundingActive = _isShowBoundingBox;
         }
         else
         {
            _manipulationGuiModel.IsBoundingActive = true;
         }

         _manipulationGuiController.UpdateGui(_manipulationGuiModel);
      }

      /// <summary>
      /// Maps each GUI event to a handler in this class. Most handlers just forward an index or
      /// value to the matching public Update* method.
      /// </summary>
      private CalriNiaGUIActions CreateGuiActions()
      {
         return new ManipulationGUIActions
         {
            CloseGUI = Gui_ClosedGui,
            OnChangeMultipleObjectsBehavior = Gui_MultipleObjectsBehaviorChanged,
            OnChangeReferenceSpace = Gui_ReferenceSpaceChanged,
            OnChangeBoundsType = Gui_BoundsTypeChanged,
            OnChangeReferencePosition = Gui_ReferencePositionChanged,
            ToolConfigurationChanged = Gui_ToolConfigurationChanged,
            OnLockAxes = Gui_AxesLocked,
            OnSetLockAxes = Gui_LockedAxesSet,
            OnChangeConstraintConfiguration = Gui_ConstraintConfigChanged,
            OnChangeSnappingMode = Gui_SnappingModeChanged,
            OnChangeSnappingReference = Gui_SnappingReferenceChanged,
            OnChangeMoveStep = Gui_MoveStepChanged,
            OnChangeRotationStep = Gui_StepwiseRotationStepChanged,
            OnChangeScaleStep = Gui_ScaleStepChanged,
            OnChangeFixedMoveStep = Gui_SetFixedMoveStep,
            OnChangeFixedRotationStep = Gui_FixedRotateStepChanged,
            OnChangeFixedScaleStep = Gui_FixedScaleStepChanged,
            OnChangeFixedMoveAxis = Gui_FixedMoveAxisChanged,
            OnChangedFixedRotateAxis = Gui_FixedRotationAxisChanged,
            OnFixedMovePlus = Gui_FixedMovePlusChanged,
            OnFixedMoveMinus = Gui_FixedMoveMinusChanged,
            OnFixedRotatePlus = Gui_FixedRotatePlusChanged,
            OnFixedRotateMinus = Gui_FixedRotateMinusChanged,
            OnFixedScaleUp = Gui_FixedScaleUpChanged,
            OnFixedScaleDown = Gui_FixedScaleDownChanged,
            OnChangeApplyScaleStep = Gui_ApplyScaleStepChanged,
            OnApplyScale = Gui_ScaleApplied,
            OnStartManipulation = Gui_ManipulationStarted,
            OnUpdateManipulation = Gui_ManipulationUpdated,
            OnEndManipulation = Gui_ManipulationEnded,
            ResetAllManipulations = Gui_AllManipulationsReset,
            OnChangeTapToPlaceRotationMode = Gui_TapToPlaceRotationModeChanged,
            OnShowBoundingVisual = Gui_OnChangeBoundingVisuals,
         };
      }

      /// <summary>
      /// Stores the choice both in the model and in the field, so later UpdateGui and
      /// SetManipulationMode calls can restore it for the Grab tool.
      /// </summary>
      private void Gui_OnChangeBoundingVisuals(bool isShow)
      {
         _manipulationGuiModel.IsBoundingActive = isShow;
         _isShowBoundingBox                     = isShow;

         UpdateBoundingVisual(_manipulationGuiModel.IsBoundingActive);
      }

      private void Gui_ClosedGui()
      {
         CloseGUI();
      }

      private void Gui_MultipleObjectsBehaviorChanged(object sender, int index)
      {
         UpdateMultipleObjectsManipulationType(index);
      }

      private void Gui_ReferenceSpaceChanged(object sender, int index)
      {
         UpdateReferenceSpace(index);
      }

      private void Gui_BoundsTypeChanged(object sender, int index)
      {
         UpdateBoundsType(index);
      }

      private void Gui_ReferencePositionChanged(object sender, int index)
      {
         UpdateReferencePosition(index);
      }

      private void Gui_ToolConfigurationChanged(object sender, int index)
      {
         SetManipulationMode(index);
      }

      private void Gui_AxesLocked(object sender, LockAxesEventArgs args)
      {
         // Derives the new mask from the current LockAxes, the axes in the event and the lock
         // flag. The result still passes through UpdateLockedAxes, which ignores a mask equal to
         // LockAxes.All.
         LockAxes axes = _manipulationGuiModel.LockAxes.SetFlags(args.Axes, args.Lock);
         UpdateLockedAxes(axes);
      }

      private void Gui_LockedAxesSet(object sender, LockAxes axes)
      {
         UpdateLockedAxes(axes);
      }

      private void Gui_AllManipulationsReset()
      {
         // Does not reset directly. It only shows a confirmation, and the reset runs from the
         // confirm callback bound in RegisterServiceEvents.
         ResetAllManipulationsWithConfirmation();
      }

      private void Gui_TapToPlaceRotationModeChanged(object sender, int index)
      {
         UpdateTapToPlaceRotationMode(index);
      }

      /// <summary>
      /// Starts a local manipulation. Objects whose hierarchy element is locked are moved out of
      /// the manipulated set first, then the widget is recorded, the Manipulator starts, the
      /// selection shader is hidden and ManipulationTriggered is raised.
      /// </summary>
      private void Gui_ManipulationStarted(object sender, ManipulationEventArgs args)
      {
         var toLock = _spaceManagerMediator.LockElementManager.LockTreeElements;

         var manipulationHierarchyElements = _manipulationGuiModel.ObjectsToManipulate
                                                                  .Select(i => i.HierarchyElementOfManipulationObject())
                                                                  .ToList();

         // Counts how many locked elements are among the manipulated ones. Example: 3 objects with
         // 3 of them locked gives 3 == 3, so the method returns; with only 1 locked it continues.
         // An empty object list gives 0 == 0 and also returns early.
         if (toLock.Select(i => manipulationHierarchyElements.Contains(i)).Where(j => j).Count()
          == manipulationHierarchyElements.Count)
         {
            // Don't try to lock if all objects being manipulated are already locked.
            return;
         }

         // Walks backwards so removing index i from ObjectsToManipulate leaves the lower indices
         // still aligned with the manipulationHierarchyElements snapshot. Locked objects go to
         // LockedObjectsToManipulate and take no part in this manipulation.
         for (var i = manipulationHierarchyElements.Count - 1; i >= 0; i--)
         {
            var element = manipulationHierarchyElements[i];

            if (toLock.Contains(element))
            {
               var objectInfo = _manipulationGuiModel.ObjectsToManipulate.ElementAt(i);
               _manipulationGuiModel.ObjectsToManipulate.Remove(objectInfo);
               _manipulationGuiModel.LockedObjectsToManipulate.Add(objectInfo);
            }
         }

         // The widget is stored before the Manipulator starts, so later SetWidgetsManipulating
         // calls can mark which widget is the active one.
         AddWidget(sender);
         _manipulator.StartManipulation(args);
         // Hidden for the whole manipulation and shown again in Gui_ManipulationEnded.
         _objectVisualizer.ToggleSelectionShader(false);

         // Built after the lock filtering, so subscribers only receive the unlocked objects that
         // are actually being moved.
         var hierarchyElementsOfManipulatingObjects = _manipulationGuiModel.ObjectsToManipulate
                                                                           .Select(i =>
                                                                                      i.HierarchyElementOfManipulationObject());

         ManipulationTriggered?.Invoke(hierarchyElementsOfManipulatingObjects, true);
      }

      /// <summary>
      /// Reverses the lock filtering for one element by moving its object from
      /// LockedObjectsToManipulate back into ObjectsToManipulate. If the object is not in the
      /// locked list, only the GUI is refreshed.
      /// </summary>
      public void ReleaseLockedObjectFromLockedObjectToManipulateList(HierarchyTreeElement element)
      {
         var manipulationObject = element.GetProperty<ElementMeshRenderersProperty>().Value;
         if (_manipulationGuiModel.LockedObjectsToManipulate.Contains(manipulationObject))
         {
            _manipulationGuiModel.ObjectsToManipulate.Add(manipulationObject);
            _manipulationGuiModel.LockedObjectsToManipulate.Remove(manipulationObject);
         }

         _manipulationGuiController.UpdateGui(_manipulationGuiModel);
      }

      /// <summary>
      /// Any sender that is not a BaseManipulationWidget clears the stored widget, so no widget is
      /// treated as active.
      /// </summary>
      private void AddWidget(object sender)
      {
         if (sender is BaseManipulationWidget widget)
         {
            _manipulationGuiModel.Widget = widget;
         }
         else
         {
            _manipulationGuiModel.Widget = null;
         }
      }

      private void Gui_ManipulationUpdated(object sender, ManipulationEventArgs args)
      {
         UpdateManipulation(args);
      }

      private void Gui_ManipulationEnded(object sender)
      {
         // Ends the service-side manipulation first, then restores the shader hidden at start and
         // reports the same object set with false.
         EndManipulation();
         _objectVisualizer.ToggleSelectionShader(true);
         var hierarchyElementsOfManipulatingObjects = _manipulationGuiModel.ObjectsToManipulate
                                                                           .Select(i => i.HierarchyElementOfManipulationObject());
         ManipulationTriggered?.Invoke(hierarchyElementsOfManipulatingObjects, false);
      }

      private void Gui_ConstraintConfigChanged(object sender, int index)
      {
         UpdateConstraint(index);
      }

      private void Gui_MoveStepChanged(object sender, int index)
      {
         UpdateMoveStep(index);
      }

      private void Gui_StepwiseRotationStepChanged(object sender, int index)
      {
         UpdateStepwiseRotationStep(index);
      }

      private void Gui_SetFixedMoveStep(int index)
      {
         UpdateFixedMoveStep(index);
      }

      private void Gui_FixedRotateStepChanged(int index)
      {
         UpdateFixedRotateStep(index);
      }

      private void Gui_FixedScaleStepChanged(int index)
      {
         UpdateFixedScaleStep(index);
      }

      private void Gui_FixedMoveAxisChanged(object sender, Axis axis)
      {
         UpdateFixedMoveAxis(axis);
      }

      private void Gui_FixedRotationAxisChanged(object sender, Axis axis)
      {
         UpdateFixedRotationAxis(axis);
      }

      private void Gui_FixedMovePlusChanged()
      {
         // The fixed-step buttons delegate to the Manipulator. Step sizes and axes come from the
         // model values set by the UpdateFixed* methods.
         _manipulator.IncrementMove();
      }

      private void Gui_FixedMoveMinusChanged()
      {
         _manipulator.DecrementMove();
      }

      private void Gui_FixedRotatePlusChanged()
      {
         _manipulator.IncrementRotation();
      }

      private void Gui_FixedRotateMinusChanged()
      {
         _manipulator.RotateMinus();
      }

      private void Gui_FixedScaleUpChanged()
      {
         _manipulator.ScaleUp();
      }

      private void Gui_FixedScaleDownChanged()
      {
         _manipulator.ScaleDown();
      }

      private void Gui_ApplyScaleStepChanged(int index)
      {
         UpdateApplyScaleStep(index);
      }

      private void Gui_ScaleApplied()
      {
         // Builds a uniform scale from the chosen ApplyScale value, so 2 becomes (2, 2, 2).
         // IsDelta false marks the value as not a delta.
         var args = new ManipulationEventArgs
         {
            Scale = Vector3.one * _manipulationGuiModel.ApplyScale,
            IsDelta = false,
         };
         _manipulator.ApplyManipulation(args);
      }

      private void Gui_ScaleStepChanged(object sender, int index)
      {
         UpdateStepwiseScaleStep(index);
      }

      private void Gui_SnappingModeChanged(object sender, int index)
      {
         UpdateSnappingMode(index);
      }

      private void Gui_SnappingReferenceChanged(object sender, int index)
      {
         UpdateSnappingReference(index);
      }

      private void SelectionMediator_SelectionChanged()
      {
         // Any running manipulation is ended before the object list is replaced, so the service
         // never keeps manipulating the previous selection.
         EndManipulation();
         UpdateSelectedObjects();
      }

      /// <summary>
      /// Creates a fresh services object on every call and returns false at the first failed check.
      /// Services stays assigned even when a later check fails.
      /// </summary>
      private bool InitializeDependencies()
      {
         _manipulationGuiModel.Services = new ManipulationPanelServices();

         // Requires a PersistentNetworkIdentity component on the same GameObject.
         if (!GetComponent<PersistentNetworkIdentity>())
         {
            Debug.LogError("This component requires a PersistentNetworkIdentity");
            return false;
         }

         if (!selectionMediator)
         {
            Debug.LogError("SelectionHandler not referenced");
            return false;
         }

         ManipulationPanelServices services = _manipulationGuiModel.Services;
         // The input handler provider must be set before services.InitializeDependencies runs.
         services.InputHandlerProvider = _InputHandlerProvider;

         if (!services.InitializeDependencies())
         {
            return false;
         }

         if (!_cadImportProgressHandler)
         {
            Debug.LogError("No CADImportProgressHandler referenced!", this);
            return false;
         }

         return true;
      }

      private void SettingsIoMediator_AllSettingsSavedOrLoaded()
      {
         // The unit system is re-read before the GUI refresh, so the refresh shows values in the
         // current units.
         UpdateUnitSystem();
         UpdateGui();
      }

      /// <summary>
      /// Reads the integer setting "UnitsSystem" from the "SceneManagement" container and casts it
      /// to the enum. If the value is missing, Metric is used and a warning is logged. If the
      /// container is missing, the model is left unchanged with no warning. UpdateFixedMoveStep
      /// picks its step table from this value.
      /// </summary>
      public void UpdateUnitSystem()
      {
         if (SettingsProvider.TryGetContainer("SceneManagement", out var container))
         {
            if (container.TryGetSettingsValue("UnitsSystem", out int unit))
            {
               _manipulationGuiModel.UnitsSystem = (UnitsSystem)unit;
            }
            else
            {
               _manipulationGuiModel.UnitsSystem = UnitsSystem.Metric;
               Debug.LogWarning("Could not get UnitsSystem settings", this);
            }
         }
      }

      /// <summary>
      /// Runs when a client asks for a reset through a remote call, and does nothing unless this
      /// instance is the host. The host resets, syncs the resulting transforms, refreshes the
      /// peers' GUIs, logs the undo entry and refreshes its own GUI, so the undo history lives on
      /// the host.
      /// </summary>
      private void RPC_ResetAllManipulationsOnHost()
      {
         if (Services.MultiUserService.Role != MultiUserRole.Host)
         {
            return;
         }

         Services.ManipulationService.ResetAllManipulations(out var before, out var after);

         Services.MultiUserService.SyncTransformsHard(after.Select(info => info.Transform).ToArray());
         Services.MultiUserService.RemoteMethod(this, nameof(UpdateGui));

         var undo = new UndoableManipulationAction(before, after, UndoRedoMediator_HandleUndoRedo, this);
         UndoRedoMediator.LogUserAction(undo);

         UpdateGui();
      }

      /// <summary>
      /// Applies a target transform state for undo or redo. Clients return at once, so only a host
      /// or a standalone instance applies it. The host then pushes the transforms to peers.
      /// </summary>
      public void HandleUndoRedo(List<TransformInfo> to)
      {
         if (Services.MultiUserService.Role == MultiUserRole.Client)
         {
            return;
         }

         foreach (var info in to)
         {
            info.Apply();
         }

         // Marks the restored transforms as manipulated in the manipulation service.
         Services.ManipulationService.MarkAsManipulated(to);

         UpdateGui();

         var multiUserService = Services.MultiUserService;

         // Handle Sync to other clients, clients are syncing when the host is updating
         if (multiUserService.Role == MultiUserRole.Host)
         {
            multiUserService.SyncTransformsHard(to.Select(info => info.Transform).ToArray());
            multiUserService.RemoteMethod(this, nameof(UpdateGui));
         }
      }

      /// <summary>
      /// The ContextMenu attribute also lets this run from the Inspector. It is the confirm
      /// callback for the reset notification.
      /// </summary>
      [ContextMenu("Reset All Manipulations")]
      [UsedImplicitly]
      private void ResetManipulationConfirmNotifyContainer_ResetAllManipulations()
      {
         // A client cannot reset locally. It asks the host through RPC_ResetAllManipulationsOnHost
         // and stops.
         if (Services.MultiUserService.Role == MultiUserRole.Client)
         {
            Services.MultiUserService.RemoteMethod(this, nameof(RPC_ResetAllManipulationsOnHost));
            return;
         }
         
         // Host or standalone path: the before and after states from the reset become one undoable
         // action.
         Services.ManipulationService.ResetAllManipulations(out var before, out var after);

         var undo = new UndoableManipulationAction(before, after, UndoRedoMediator_HandleUndoRedo, this);
         UndoRedoMediator.LogUserAction(undo);

         UpdateGui();

         // Only the host syncs, after its own GUI refresh. Standalone instances have no peers to
         // update.
         if (Services.MultiUserService.Role == MultiUserRole.Host)
         {
            var targetTransforms = after.Select(info => info.Transform).ToArray();
            Services.MultiUserService.SyncTransformsHard(targetTransforms);
            Services.MultiUserService.RemoteMethod(this, nameof(UpdateGui));
         }
      }

      private void ResetAllManipulationsWithConfirmation()
      {
         // Calls ResetButtonDings on the controller before the confirmation notification is
         // created.
         _manipulationGuiController.ResetButtonDings();

         Services.NotificationService.CreateNotification(_resetManipulationConfirmationNotificationContainer);
      }

      /// <summary>
      /// Only acts in a session. It tells all peers through RPC_RemoteStartedManipulation which
      /// connection started, then begins smooth syncing of the currently manipulated transforms.
      /// </summary>
      public void StartMovingInNetwork()
      {
         var multiUserService = Services.MultiUserService;
         if (multiUserService.Role != MultiUserRole.NotInSession)
         {
            multiUserService.RemoteMethod(this, nameof(RPC_RemoteStartedManipulation), multiUserService.LocalConnectionId);
            var smoothSyncedTransforms = _manipulationGuiModel.ObjectsToManipulate.Select(info => info.Transform).ToList();
            multiUserService.StartMovingSmooth(smoothSyncedTransforms);
         }
      }

      /// <summary>
      /// Returns the service's start result and stores the new tool ID in _currentToolID. The
      /// callback passed in lets the service end the manipulation itself, which leads to
      /// HandleManipulationEndedByService.
      /// </summary>
      public bool HasMultiuserManipulationStarted(ManipulationEventArgs args)
      {
         return Services.ManipulationService.StartManipulation(out _currentToolID,
                                                               _manipulationGuiModel,
                                                               args,
                                                               this,
                                                               ManipulationService_ManipulationEndedByService);
      }

      private void ManipulationService_ManipulationEndedByService()
      {
         HandleManipulationEndedByService();
      }

      /// <summary>
      /// Finishes a manipulation that the service ended. It stops network smoothing, logs an undo
      /// entry when allowed, clears the tool ID and widget state, and refreshes the GUI.
      /// </summary>
      private void HandleManipulationEndedByService()
      {
         // !this uses Unity's destroyed-object check, so a callback arriving after destruction is
         // ignored. A negative tool ID means there is nothing to finish.
         if (!this || _currentToolID < 0)
         {
            return;
         }

         EndMovingInNetwork(true);

         // Clients skip undo logging. Otherwise, if a before-state was recorded, the after-state
         // is read from the same transforms now. The list is then cleared so the next manipulation
         // starts empty.
         if (Services.MultiUserService.Role != MultiUserRole.Client && _manipulator.CurrentBeforeTransformInfos.Count > 0)
         {
            var afterTransformInfos = _manipulator.CurrentBeforeTransformInfos.Select(obj => new TransformInfo(obj.Transform)).ToList();

            var undo = new UndoableManipulationAction(_manipulator.CurrentBeforeTransformInfos, afterTransformInfos, 
                                                         UndoRedoMediator_HandleUndoRedo, this);
            UndoRedoMediator.LogUserAction(undo);

            _manipulator.CurrentBeforeTransformInfos.Clear();
         }

         _currentToolID = -1;

         SetWidgetsManipulating(false);
         // Re-enables widgets that RPC_RemoteStartedManipulation or StartForeignManipulation
         // disabled.
         _manipulationGuiModel.HasWidgetsEnabled = true;
         UpdateGui();
      }

      /// <summary>
      /// In a session, stops smooth syncing for the manipulated transforms and tells peers through
      /// RPC_RemoteEndedManipulation, passing on whether they should log the action.
      /// </summary>
      public void EndMovingInNetwork(bool logManipulationAction)
      {
         var multiUserService = Services.MultiUserService;
         if (multiUserService.Role != MultiUserRole.NotInSession)
         {
            var smoothSyncedTransforms = _manipulationGuiModel.ObjectsToManipulate
                                                              .Select(i => i.Transform)
                                                              .ToArray();
            multiUserService.EndMovingSmooth(smoothSyncedTransforms);
            multiUserService.RemoteMethod(this, nameof(RPC_RemoteEndedManipulation), logManipulationAction);
         }
      }

      public void SetWidgetsManipulating(bool manipulating)
      {
         SetWidgetsManipulating(manipulating, _manipulationGuiModel);
      }

      /// <summary>
      /// Iterates the widgets from the ManipulationModel property and flags only the one equal to
      /// state.Widget as the active widget, with the current reference space and position.
      /// </summary>
      private void SetWidgetsManipulating(bool isManipulating, ManipulationModel state)
      {
         foreach (BaseManipulationWidget widget in ManipulationModel.Widgets)
         {
            widget.SetManipulating(isManipulating, widget == state.Widget, state.ReferenceSpace,
                                   state.ReferencePosition);
         }
      }

      /// <summary>
      /// Ignored until the service has assigned a tool ID, so updates arriving before a successful
      /// start or after the end do nothing.
      /// </summary>
      public void UpdateManipulation(ManipulationEventArgs args)
      {
         if (_currentToolID < 0)
         {
            return;
         }

         Services.ManipulationService.UpdateManipulation(_currentToolID, args);
      }

      /// <summary>
      /// Used for a manipulation not started from this panel. Widgets are disabled in the model and
      /// GUI first, then the same widget and Manipulator start path runs, without lock filtering,
      /// shader change or ManipulationTriggered.
      /// </summary>
      public void StartForeignManipulation(object sender, ManipulationEventArgs args)
      {
         _manipulationGuiModel.HasWidgetsEnabled = false;
         UpdateGui();
         AddWidget(sender);
         _manipulator.StartManipulation(args);
      }

      public void UpdateForeignManipulation(object sender, ManipulationEventArgs args)
      {
         UpdateManipulation(args);
      }

      public void EndForeignManipulation(object sender)
      {
         EndManipulation();
      }

      private void MultiuserService_DisconnectedFromSession()
      {
         // On losing the session, any remote manipulation is ended with logging requested.
         _manipulator.EndRemoteManipulation(true);
      }

      /// <summary>
      /// Host only. If the leaving user is the one recorded as manipulating, the manipulation is
      /// finished locally (which logs undo from the stored before-state), the record is cleared,
      /// and the remaining peers are told it ended.
      /// </summary>
      private void MultiUserService_OtherClientLeftSession(User user)
      {
         if (Services.MultiUserService.Role != MultiUserRole.Host)
         {
            return;
         }

         if (_currentManipulatingClient == user.UserId)
         {
            HandleManipulationEndedByService();

            _currentManipulatingClient = -1;
            _manipulator.EndRemoteManipulation(true);

            Services.MultiUserService.RemoteMethod(this, nameof(RPC_RemoteEndedManipulation), true);
         }
      }

      /// <summary>
      /// Every receiver disables its widgets. The host also records who is manipulating and
      /// snapshots the current transforms of the manipulated objects as the before-state, replacing
      /// any earlier snapshot.
      /// </summary>
      private void RPC_RemoteStartedManipulation(int senderID)
      {
         _manipulationGuiModel.HasWidgetsEnabled = false;
         UpdateGui();

         if (Services.MultiUserService.Role == MultiUserRole.Host)
         {
            _currentManipulatingClient = senderID;

            var beforeTransformInfos = _manipulationGuiModel.ObjectsToManipulate
                                                            .Select(obj => new TransformInfo(obj.Transform))
                                                            .ToList();

            _manipulator.CurrentBeforeTransformInfos.Clear();
            _manipulator.CurrentBeforeTransformInfos.AddRange(beforeTransformInfos);
         }
      }

      private void RPC_RemoteEndedManipulation(bool logUserAction)
      {
         _manipulator.EndRemoteManipulation(logUserAction);
      }

      private void UndoRedoMediator_HandleUndoRedo(List<TransformInfo> from, List<TransformInfo> to)
      {
         // Only the target state is needed. The from list is ignored because HandleUndoRedo
         // applies absolute transforms.
         HandleUndoRedo(to);
      }

      public void EndManipulation()
      {
         if (_currentToolID < 0)
         {
            return;
         }

         Services.ManipulationService.EndManipulation(_currentToolID);
      }

      /// <summary>
      /// Takes the highest selected and active hierarchy elements, reads their
      /// ElementMeshRenderersProperty values and drops any object tagged "MeasureObject" before
      /// replacing the manipulated set.
      /// </summary>
      private void UpdateSelectedObjects()
      {
         var objectsToManipulate = selectionMediator.HierarchyState.CurrentlyHighestSelectedAndActive
                                                    .Select(element => element.GetProperty<ElementMeshRenderersProperty>())
                                                    .Select(selectable => selectable.Value)
                                                    .ToList()
                                                    .Where(i => !i.Transform.CompareTag("MeasureObject"))
                                                    .ToList();

         SetObjectsToManipulate(objectsToManipulate);
      }

      private void CadImportProgressHandler_ImportCompleted(object sender, CADImportProgressContainer container)
      {
         // Lets the manipulation service register the roots and tree of a finished CAD import.
         Services.ManipulationService.OnHierarchyTreeAdded(container.Roots, container.Tree);
      }

      private void HierarchyService_BeforeTreeDestroyed(BaseTreeEventArgs baseTreeEventArgs)
      {
         // Called before a hierarchy tree is removed, so the manipulation service can drop its
         // data while the tree still exists.
         Services.ManipulationService.OnBeforeHierarchyTreeRemoved(baseTreeEventArgs.HierarchyTree);
      }

      public void UpdateMultipleObjectsManipulationType(int behaviourTypeIndex)
      {
         // The index selects an entry of the service's MultipleObjectBehaviorTypes.
         var type = Services.MultipleObjectBehaviorTypes[behaviourTypeIndex];
         _manipulationGuiModel.MultipleObjectBehaviorType = type;
         _manipulationGuiController.UpdateMultipleObjectsBehavior(_manipulationGuiModel);
      }

      /// <summary>
      /// Applies a reference space chosen by config index, with one rule. WorldAxisAligned is
      /// refused when more than one object is manipulated, unless the tool is BoundingBoxTool or
      /// GrabTool. Example: 2 objects with TapToPlaceTool and a world-aligned request means the
      /// method returns and neither model nor controller changes.
      /// </summary>
      public void UpdateReferenceSpace(int index)
      {
         var refSpace = Services.GetReferenceSpaceFromConfig(index);
         var toManipulate = _manipulationGuiModel.ObjectsToManipulate;
         var type = _manipulationGuiModel.ToolConfiguration.ToolType;
         if (refSpace == ReferenceSpace.WorldAxisAligned && toManipulate.Count > 1)
         {
            if (type != typeof(BoundingBoxTool) && type != typeof(GrabTool))
            {
               return;
            }
         }

         _manipulationGuiModel.ReferenceSpace = refSpace;
         _manipulationGuiController.UpdateReferenceSpace(_manipulationGuiModel);
      }

      public void UpdateBoundsType(int index)
      {
         var type = Services.GetBoundsTypeFromConfig(index);
         _manipulationGuiModel.BoundsType = type;

         // Collider bounds force the object center and the world-aligned space. This is set
         // directly, so it bypasses the multi-object check in UpdateReferenceSpace.
         if (type == BoundsType.ColliderBounds)
         {
            _manipulationGuiModel.ReferencePosition = ReferencePosition.SelectedObjectCenter;
            _manipulationGuiModel.ReferenceSpace = ReferenceSpace.WorldAxisAligned;
         }

         _manipulationGuiController.UpdateBoundsType(_manipulationGuiModel);
      }

      public void UpdateReferencePosition(int index)
      {
         var type = Services.GetReferencePositionFromConfig(index);
         _manipulationGuiModel.ReferencePosition = type;
         _manipulationGuiController.UpdateReferenceTransform(_manipulationGuiModel);
      }

      /// <summary>
      /// Selects a tool by index and adjusts the dependent settings in order before one controller
      /// update. requiresGuiPanel is passed through to the controller.
      /// </summary>
      public void SetManipulationMode(int toolIndex, bool requiresGuiPanel = true)
      {
         var config = Services.LocalizedToolConfigs[toolIndex];
         _manipulationGuiModel.ToolConfiguration = config;
         _manipulationGuiModel.ManipulationToolTabIndex = toolIndex;

         // Other tools with more than one object fall back to Local space. Example: 2 objects with
         // a tool other than tap-to-place, bounding box or grab means ReferenceSpace becomes
         // Local.
         if ((config.ToolType != typeof(TapToPlaceTool))   &&
             (config.ToolType != typeof(BoundingBoxTool))  &&
             (config.ToolType != typeof(GrabTool))         &&
             _manipulationGuiModel.ObjectsToManipulate.Count > 1)
         {
            _manipulationGuiModel.ReferenceSpace = ReferenceSpace.Local;
         }

         // Tap to place forces the Collective multi-object behavior and Local space. It looks up
         // their indices in the localized service config and goes through the normal update
         // methods.
         if (config.ToolType == typeof(TapToPlaceTool))
         {
            var serviceConfig = Services.LocalizedServiceConfig;
            var refBehaviorIndex =
               serviceConfig.MultipleObjectBehaviorTypeIndices[MultipleObjectBehaviorType.Collective];
            UpdateMultipleObjectsManipulationType(refBehaviorIndex);

            var refSpaceIndex = serviceConfig.ReferenceSpaceIndices[ReferenceSpace.Local];
            UpdateReferenceSpace(refSpaceIndex);
         }

         // Grab always works around the selected object center in world-aligned space, regardless
         // of object count.
         if (config.ToolType == typeof(GrabTool))
         {
            _manipulationGuiModel.ReferencePosition = ReferencePosition.SelectedObjectCenter;
            _manipulationGuiModel.ReferenceSpace = ReferenceSpace.WorldAxisAligned;
         }

         if (config.ToolType == typeof(BoundingBoxTool))
         {
            if (_manipulationGuiModel.BoundsType == BoundsType.ColliderBounds)
            {
               _manipulationGuiModel.ReferencePosition = ReferencePosition.SelectedObjectCenter;
               _manipulationGuiModel.ReferenceSpace = ReferenceSpace.WorldAxisAligned;
            }
         }

         // Same bounding-box rule as UpdateGui, applied here because UpdateTool below receives the
         // model without a separate UpdateGui call.
         if (_manipulationGuiModel.ToolConfiguration.ToolType == typeof(GrabTool))
         {
            _manipulationGuiModel.IsBoundingActive = _isShowBoundingBox;
         }
         else
         {
            _manipulationGuiModel.IsBoundingActive = true;
         }

         _manipulationGuiController.UpdateTool(_manipulationGuiModel, requiresGuiPanel);
      }

      /// <summary>
      /// Replaces the contents of the model's existing list rather than assigning a new one.
      /// Duplicates by Transform are dropped, keeping the first, so [A, B, A] becomes [A, B].
      /// </summary>
      public void SetObjectsToManipulate(List<ManipulationObjectInformation> newObjectsToManipulate)
      {
         List<ManipulationObjectInformation> objectsToManipulate = _manipulationGuiModel.ObjectsToManipulate;
         objectsToManipulate.Clear();

         var handledTransforms = new HashSet<Transform>();

         foreach (ManipulationObjectInformation obj in newObjectsToManipulate)
         {
            if (!handledTransforms.Contains(obj.Transform))
            {
               handledTransforms.Add(obj.Transform);
               objectsToManipulate.Add(obj);
            }
         }

         handledTransforms.Clear();

         SystemType type = _manipulationGuiModel.ToolConfiguration.ToolType;
         // If the new set has several objects while world-aligned space is active, tools other
         // than BoundingBoxTool and GrabTool are switched to Local through UpdateReferenceSpace.
         if (objectsToManipulate.Count > 1 && _manipulationGuiModel.ReferenceSpace == ReferenceSpace.WorldAxisAligned)
         {
            if (type != typeof(BoundingBoxTool) && type != typeof(GrabTool))
            {
               // world axis aligned not valid in multi object scene, except BoundingBoxTool or GrabTool
               UpdateReferenceSpace(Services.LocalizedServiceConfig.ReferenceSpaceIndices[ReferenceSpace.Local]);
            }
         }

         _manipulationGuiController.UpdateObjectsToManipulate(_manipulationGuiModel);
      }

      /// <summary>
      /// Locking every axis would leave nothing to manipulate, so a mask equal to LockAxes.All is
      /// logged and ignored, and the previous mask stays.
      /// </summary>
      public void UpdateLockedAxes(LockAxes axes)
      {
         if (axes == LockAxes.All)
         {
            Debug.LogWarning("Trying to lock all manipulation axes! Ignored");
            return;
         }

         _manipulationGuiModel.LockAxes = axes;
         _manipulationGuiController.UpdateLockAxes(_manipulationGuiModel);
      }


      /// <summary>
      /// The controller reads the visibility from the model's IsBoundingActive.
      /// </summary>
      private void UpdateBoundingVisual(bool isVisible)
      {
         _manipulationGuiController.SetBoundingVisual(_manipulationGuiModel);
      }
      
      public void UpdateConstraint(int index)
      {
         // The index selects an entry of LocalizedConstraintConfigurations in the localized
         // service config. The step, snapping and tap-to-place methods below follow the same
         // lookup, store and push pattern.
         var config = Services.LocalizedServiceConfig.LocalizedConstraintConfigurations[index];
         _manipulationGuiModel.ManipulationConstraintConfig = config;
         _manipulationGuiController.UpdateConstraints(_manipulationGuiModel);
      }

      public void UpdateMoveStep(int index)
      {
         var config = Services.LocalizedServiceConfig.MoveSteps[index];
         _manipulationGuiModel.MoveStep = config;
         _manipulationGuiController.UpdateMoveStep(_manipulationGuiModel);
      }

      public void UpdateStepwiseRotationStep(int index)
      {
         var config = Services.LocalizedServiceConfig.RotationSteps[index];
         _manipulationGuiModel.RotationStep = config;
         _manipulationGuiController.UpdateRotationStep(_manipulationGuiModel);
      }

      /// <summary>
      /// The step table depends on the model's unit system, so the same index can mean a different
      /// step in Metric and Imperial. Any other unit value leaves FixedMoveStep unchanged. Changing
      /// the unit system later does not re-resolve the stored step.
      /// </summary>
      public void UpdateFixedMoveStep(int index)
      {
         switch (_manipulationGuiModel.UnitsSystem)
         {
            case UnitsSystem.Metric:
               {
                  var config = Services.LocalizedServiceConfig.FixedMoveStepsNonRetarded[index];
                  _manipulationGuiModel.FixedMoveStep = config;
                  _manipulationGuiController.UpdateFixedMoveStep(_manipulationGuiModel);
               }
               break;
            case UnitsSystem.Imperial:
               {
                  var config = Services.LocalizedServiceConfig.FixedMoveStepsImperiallyFuckedUp[index];
                  _manipulationGuiModel.FixedMoveStep = config;
                  _manipulationGuiController.UpdateFixedMoveStep(_manipulationGuiModel);
               }
               break;
         }
      }

      public void UpdateFixedRotateStep(int index)
      {
         var config = Services.LocalizedServiceConfig.FixedRotationSteps[index];
         _manipulationGuiModel.FixedRotateStep = config;
         _manipulationGuiController.UpdateFixedRotateStep(_manipulationGuiModel);
      }

      public void UpdateFixedScaleStep(int index)
      {
         var config = Services.LocalizedServiceConfig.FixedScaleSteps[index];
         _manipulationGuiModel.FixedScaleStep = config;
         _manipulationGuiController.UpdateFixedScaleStep(_manipulationGuiModel);
      }

      public void UpdateFixedMoveAxis(Axis axis)
      {
         _manipulationGuiModel.FixedMoveAxis = axis;
         _manipulationGuiController.UpdateFixedMoveAxis(_manipulationGuiModel);
      }

      public void UpdateFixedRotationAxis(Axis axis)
      {
         _manipulationGuiModel.FixedRotateAxis = axis;
         _manipulationGuiController.UpdateFixedRotateAxis(_manipulationGuiModel);
      }

      public void UpdateApplyScaleStep(int index)
      {
         // The chosen value is what Gui_ScaleApplied applies uniformly on all three axes.
         var config = Services.LocalizedServiceConfig.ApplyScales[index];
         _manipulationGuiModel.ApplyScale = config;
         _manipulationGuiController.UpdateApplyScaleStep(_manipulationGuiModel);
      }

      public void UpdateTapToPlaceRotationMode(int index)
      {
         var config = Services.LocalizedServiceConfig.TapToPlaceRotations[index];
         _manipulationGuiModel.TapToPlaceRotation = config;
         _manipulationGuiController.UpdateTapToPlaceRotation(_manipulationGuiModel);
      }

      public void UpdateStepwiseScaleStep(int index)
      {
         var config = Services.LocalizedServiceConfig.ScaleSteps[index];

         _manipulationGuiModel.ScaleStep = config;
         _manipulationGuiController.UpdateScaleStep(_manipulationGuiModel);
      }

      public void UpdateSnappingMode(int index)
      {
         var config = Services.LocalizedServiceConfig.SnappingModes[index];

         _manipulationGuiModel.SnappingMode = config;
         _manipulationGuiController.UpdateSnappingType(_manipulationGuiModel);
      }

      public void UpdateSnappingReference(int index)
      {
         var config = Services.LocalizedServiceConfig.SnappingReferences[index];

         _manipulationGuiModel.SnappingReference = config;

         _manipulationGuiController.UpdateSnappingReference(_manipulationGuiModel);
      }

      /// <summary>
      /// When CalnoDex.IsInitialized is false, both the base teardown and DeregisterServiceEvents
      /// are skipped.
      /// </summary>
      protected override void OnDestroy()
      {
         if (!CalnoDex.IsInitialized)
         {
            // don't try to use any instances when they may be destroyed at the end of the application
            return;
         }

         base.OnDestroy();

         DeregisterServiceEvents();
      }

      /// <summary>
      /// Public entry point that adds a manipulation action to the same undo history used by the
      /// resets and by service-ended manipulations.
      /// </summary>
      public void LogUndoRedoAction(UndoableManipulationAction action)
      {
         UndoRedoMediator.LogUserAction(action);
      }
   }
}
