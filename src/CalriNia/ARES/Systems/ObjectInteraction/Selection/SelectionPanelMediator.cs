namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DynamicRaycastJobs;
    using GlobalGUI.MultiPanelWindow;
    using VeldeLin.Core.Application;
    using VeldeLin.Core.GUI;
    using VeldeLin.Definitions.InputService;
    using VeldeLin.Definitions.UserActionsHistoryService;
    using Hierarchy;
    using Services.HierarchyService;
    using Services.MultiUser;
    using JetBrains.Annotations;
    using SceneManagement;
    using Microsoft.MixedReality.Toolkit.Utilities;
    using MultiUser.HierarchySync;
    using UnityEngine;
    using Zenject;
    using UserActionsHistory;
    using VeldeLin.Core.Mediators;
    using VeldeLin.Definitions.ObjectInteractionService;
    using VeldeLin.Definitions.ObjectInteractionService.SelectionService;
    using VeldeLin.Definitions.HierarchyService;
    using VeldeLin.Core.Services;
    using SelectionService = CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

    /// <inheritdoc cref="GlobalGUI.MultiPanelWindow.BasePanelMediator" />
    /// <summary>
    /// Mediates between GUI and system for object selection
    /// </summary>
    public sealed class SelectionPanelMediator : BasePanelMediator, IStateManageableMediator
    {
        /// <summary>
        /// Gets or sets the hierarchy synchronization mediator.
        /// </summary>
        /// <value>
        /// The hierarchy synchronization mediator.
        /// </value>
        [SerializeField]
        [UsedImplicitly]
        private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        /// <summary>
        /// Gets or sets the object interaction state setter.
        /// </summary>
        /// <value>
        /// The object interaction state setter.
        /// </value>
        [SerializeField]
        [UsedImplicitly]
        private ObjectInteractionStateHandler _interactionStateHandler;

        /// <summary>
        /// Gets or sets the scene management mediator.
        /// </summary>
        /// <value>
        /// The scene management mediator.
        /// </value>
        [SerializeField]
        [UsedImplicitly]
        private SceneManagementMediator _sceneManagementMediator;

        /// <summary>
        /// Gets or sets the GUI containers.
        /// </summary>
        /// <value>
        /// The GUI containers.
        /// </value>
        [SerializeField]
        [Header("Settings")]
        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        private List<SelectionGUIContainer> _GUIContainers;

        /// <summary>
        /// Stores the <see cref="SelectionGuiController" /> instance.
        /// </summary>
        private SelectionGuiController _selectionGuiController;

        private SelectionGUIActions _selectionGuiActions;

        /// <summary>
        /// A working copy of the selection for change detection.
        /// </summary>
        private HashSet<HierarchyTreeElement> _beforeSelection;

        private DiContainer _diContainer;

        /// <summary>
        /// Gets or sets the space manager mediator.
        /// </summary>
        /// <value>
        /// The space manager mediator.
        /// </value>
        [InjectAttribute]
        private SpaceManagerMediator _spaceManagerMediator;

        /// <summary>
        /// Occurs when [selection changed].
        /// </summary>
        public event Action SelectionChanged;

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        private void OnSelectionChanged()
        {
            this.SelectionChanged?.Invoke();
        }

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <value>
        /// The services.
        /// </value>
        public SelectionServices Services => this._selectionGuiModel.Services;

        /// <summary>
        /// Gets the selection GUI model.
        /// </summary>
        /// <value>
        /// The selection GUI model.
        /// </value>
        public SelectionModel SelectionGuiModel => this._selectionGuiModel;

        /// <summary>
        /// Gets the hierarchy state.
        /// </summary>
        /// <value>
        /// The hierarchy state.
        /// </value>
        public HierarchyState HierarchyState => this._hierarchyState;

        /// <summary>
        /// Gets the application world service.
        /// </summary>
        /// <value>
        /// The application world service.
        /// </value>
        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;

        private Transform _appUITransform => this._appWorldService.AppUi;

        /// <summary>
        /// Zenject calls this, and the stored container injects the GUI controller in
        /// StartInitialization.
        /// </summary>
        [Inject]
        private void Inject(DiContainer diContainer)
        {
            this._diContainer = diContainer;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            this._interactionStateHandler.StateChanged += this.InteractionStateHandler_StateChanged;
            this._interactionStateHandler.RequestInitialization(this);
        }

        private void InteractionStateHandler_StateChanged(ObjectInteractionState newState)
        {
            this.UpdateState(newState);
        }

        /// <summary>
        /// Updates the GUI to a new state.
        /// </summary>
        /// <param name="newState">The new state to apply.</param>
        private void UpdateState(ObjectInteractionState newState)
        {
            // call the behavior of every state apply the newest one to update the GUI state to its newest state.
            // the actual state subclasses are decoupled from the mediator.
            newState.ApplyState(this);

            if (this._selectionGuiController is not null)
            {
                this._selectionGuiController.UpdateState(newState);
            }
        }

        /// <summary>
        /// Sets the selection mode and opens the selection panel.
        /// </summary>
        /// <param name="newSelectionMode">The new selection mode</param>
        /// <param name="requiresGuiPanel">If true, the panel will be set to selection mode and <see cref="UpdateGui"/> method will be called
        /// </param>
        public void SetSelectionMode(SelectionService.SelectionModes newSelectionMode, bool requiresGuiPanel = true)
        {
            // An unmapped mode clears the model's mode and returns without touching the GUI. With
            // a null mode, Gui_UpdateSelectionPreview ignores all preview updates.
            if (!this.Services.ModeToLocaIndexMapping.TryGetValue(newSelectionMode, out ISelectionMode selectionMode))
            {
                this._selectionGuiModel.SelectionMode = null;
                return;
            }

            this._selectionGuiModel.SelectionMode = selectionMode;

            // Range mode always resets to tool configuration 0 and enables the
            // selection-manipulation toggle; every other mode disables it.
            if (selectionMode.Mode == SelectionService.SelectionModes.Range)
            {
                this.UpdateSelectionTool(0);
                this._selectionGuiController.EnableSelectionManipulationToggle();
            }
            else
            {
                this._selectionGuiController.DisableSelectionManipulationToggle();
            }

            // For Range mode the GUI is refreshed twice, once inside UpdateSelectionTool and again
            // here.
            this._selectionGuiController.UpdateGui(requiresGuiPanel);
        }

        /// <summary>
        /// Starts the initialization.
        /// </summary>
        public void StartInitialization()
        {
            // Base initialization runs here rather than in Initialize, which only subscribes to
            // state changes and asks the state handler to start initialization.
            base.Initialize();

            this.InitializeGuiParameters(this._GUIContainers, out SelectionGUIContainer selectionGUIContainer, out SelectionGUIActions selectionGUIActions,
                out ICalriNiaSelectionGUIController selectionGUIController);
            this._selectionGuiController = selectionGUIController as SelectionGuiController;
            // The controller is injected before the services are created, so it has its
            // dependencies before any service callback can reach it.
            this._diContainer.Inject(this._selectionGuiController);

            // On failure this returns before callbacks are registered and before
            // UpdateInitializationFinished, so the state handler is not told that this mediator
            // finished.
            if (!this.InitializeServices())
            {
                Debug.LogError("Could not initialize all dependencies!", this);
                return;
            }

            this.RegisterServiceCallbacks();

            if (!this._hierarchySynchronizationMediator)
            {
                Debug.LogError($"{nameof(this._hierarchySynchronizationMediator)} not referenced!", this);
                return;
            }

            this._hierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied += this.HierarchySyncMediator_RemoteSelectionUpdated;
            // Reached only when the services, callbacks and sync mediator are all in place.
            this._interactionStateHandler.UpdateInitializationFinished(this);
        }

        private bool InitializeServices()
        {
            //initialize services
            this._selectionGuiModel.Services = new SelectionServices();
            PersistentNetworkIdentity networkIdentity = this.GetComponent<PersistentNetworkIdentity>();

            // PersistentNetworkIdentity must sit on the same GameObject, since it becomes the
            // services' network id.
            if (!networkIdentity)
            {
                Debug.LogError("This component requires a PersistentNetworkIdentity");
                return false;
            }

            SelectionServices serviceContainer = this._selectionGuiModel.Services;
            serviceContainer.InputHandlerProvider = this._InputHandlerProvider;
            serviceContainer.NetworkId = networkIdentity;

            // InputHandlerProvider and NetworkId are assigned before the container initializes its
            // services.
            return serviceContainer.InitializeServices();
        }

        private void RegisterServiceCallbacks()
        {
            ICalriNiaSelectionService selectionService = this.Services.SelectionService;
            IHierarchyService hierarchyService = this.Services.HierarchyService;

            //selection events
            selectionService.SelectionChangedEvent -= this.SelectionService_SelectionChanged;
            selectionService.SmartSuggestionResultEvent -= this.SelectionService_SmartSuggestionChanged;
            selectionService.SelectionChangedEvent += this.SelectionService_SelectionChanged;
            selectionService.SmartSuggestionResultEvent += this.SelectionService_SmartSuggestionChanged;

            //change selection properties of hierarchy
            hierarchyService.Register(HierarchyStatus.TreeReady, this.HierarchyService_TreeReady);
            hierarchyService.Register(HierarchyStatus.BeforeTreeDestroyed, this.HierarchyService_BeforeTreeDestroyed);
            hierarchyService.Register(HierarchyStatus.AfterTreeDestroyed, this.HierarchyService_AfterTreeDestroyed);

            this.Services.MultiUserService.SessionCreated += this.MultiUserService_SessionCreated;
        }

        /// <inheritdoc />
        public override CalriNiaGUIActions SetGuiActions()
        {
            // Selection mode changes are subscribed here, apart from the other GUI callbacks set
            // in CreateGuiActions.
            this._selectionGuiActions = this.CreateGuiActions();
            this._selectionGuiActions.SelectionModeChanged += this.Gui_SelectionModeChanged;
            return this._selectionGuiActions;
        }

        /// <inheritdoc />
        public override void OpenGUI()
        {
            base.OpenGUI();
            this._selectionGuiController.OpenGUI();
            // The controller is opened first and then filled from the model, so a reopened panel
            // shows the current mode, tool and thresholds.
            this._selectionGuiController.InitializeGuiWithCurrentState(this._selectionGuiModel);
            this._selectionGuiController.SetSelectionManipulationToggle(this._selectionManipulationCanTurnOnSimultaneously);

            ObjectInteractionState currentState = this._interactionStateHandler.CurrentState;
            // The current state is reapplied because state changes made while the panel was closed
            // only reached the state objects.
            this.UpdateState(currentState);

            // Resends suggestions so the panel shows results for the current threshold.
            this.Services.SelectionService.ResendSmartSuggestion(this._selectionGuiModel.CurrentSuggestionThreshold);
        }

        private void Gui_CloseGui()
        {
            this.CloseGUI();
        }

        /// <inheritdoc />
        public override void CloseGUI()
        {
            base.CloseGUI();
            this._selectionGuiController.CloseGui();
        }

        /// <inheritdoc />
        public override void PassContentToController(Transform contentParent)
        {
            this._selectionGuiController.PassContentBody(contentParent);
        }

        private void MultiUserService_SessionCreated(SessionInfo sessionInfo)
        {
            //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
            //after a session has been created. We need this for logging and syncing new selections.
            if (this.Services.MultiUserService.Role == MultiUserRole.NotInSession)
            {
                // Seeds the before snapshot when a session is created, so that the first later
                // change has a before set to log and sync against.
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        private void Gui_SuggestionThresholdChanged(object sender, int index)
        {
            this.UpdateSuggestionThreshold(index);
        }

        /// <summary>
        /// Updates the selected suggestion threshold 
        /// </summary>
        /// <param name="index">The suggestion threshold index</param>
        public void UpdateSuggestionThreshold(int index)
        {
            // The index must be valid for SuggestionThresholds.
            SelectionSmartSuggestionThresholdOption argsCurrentSuggestionThreshold = this.Services.SelectionServiceConfig.SuggestionThresholds[index];
            this._selectionGuiModel.CurrentSuggestionThreshold = argsCurrentSuggestionThreshold;

            this._selectionGuiController.UpdateGui(true);

            // Suggestions are recomputed for the new threshold straight away.
            this.Services.SelectionService.ResendSmartSuggestion(this._selectionGuiModel.CurrentSuggestionThreshold);
        }

        private void Gui_SmartSuggestionToggled(object sender, bool isEnabled)
        {
            this._selectionGuiModel.CurrentSuggestionState = isEnabled;

            this._selectionGuiController.UpdateGui(true);

            // Suggestions are only resent when switching on. Switching off just updates the model
            // and the GUI.
            if (isEnabled)
            {
                this.Services.SelectionService.ResendSmartSuggestion(this._selectionGuiModel.CurrentSuggestionThreshold);
            }
        }

        private void Gui_ToggleSmartBubbleUp(object sender, bool isEnabled)
        {
            this._selectionGuiModel.CurrentSmartBubbleUpState = isEnabled;

            this._selectionGuiController.UpdateGui(true);
        }

        private void Gui_SelectionModeChanged(SelectionService.SelectionModes newMode)
        {
            this.SetSelectionMode(newMode);
        }

        private void Gui_SelectionToolChanged(object sender, int selectionToolConfigIndex)
        {
            this.UpdateSelectionTool(selectionToolConfigIndex);
        }

        /// <summary>
        /// Updates the selected selection tool.
        /// </summary>
        /// <param name="selectionToolConfigurationIndex">The selection tool configuration index.</param>
        /// <param name="requiresGuiPanel">if set to <c>true</c> [requires GUI panel].</param>
        public void UpdateSelectionTool(int selectionToolConfigurationIndex, bool requiresGuiPanel = true)
        {
            BaseSelectionToolConfiguration selectedToolConfiguration = this.Services.ToolConfigs[selectionToolConfigurationIndex];
            this._selectionGuiModel.CurrentToolConfiguration = selectedToolConfiguration;
            this._selectionGuiController.UpdateGui(requiresGuiPanel);
        }

        /// <summary>
        /// Updates the selection tool on closing the window.
        /// </summary>
        public void UpdateSelectionToolWhileClosingWindow()
        {
            // Resets to tool configuration 0 before the widget is re-parented under the app UI.
            this.UpdateSelectionTool(0);
            // CurrentSelectionWidgetController must exist at this point.
            this._selectionGuiController.CurrentSelectionWidgetController.transform.SetParent(this._appUITransform);
        }

        private void Gui_SetWidget(object sender, BaseSelectionWidget widget)
        {
            this._selectionGuiModel.CurrentWidget = widget;
        }

        /// <summary>
        /// Selects the whole scene
        /// </summary>
        public void SelectAll()
        {
            IEnumerable<HierarchyTree> trees = this._sceneManagementMediator.GetConfirmedSceneFiles()
                .Select(i => i.Tree);

            HashSet<HierarchyTreeElement> roots = new HashSet<HierarchyTreeElement>();

            foreach (HierarchyTree tree in trees)
            {
                // Roots that appear in several confirmed trees are added only once.
                foreach (HierarchyTreeElement root in tree.Roots)
                {
                    if (!roots.Contains(root))
                    {
                        /*
                         * Before Gets selected, check if new selection has lock
                         */
                        HashSet<HierarchyTreeElement> newSelection = new HashSet<HierarchyTreeElement>();
                        newSelection.Add(root);
                        if (!this.CheckIfLock(newSelection))
                        {
                            roots.Add(root);
                        }
                    }
                }
            }

            this.Services.SelectionService.SetSelection(roots, true, (bool)this._selectionGuiModel.CurrentSuggestionThreshold,
                this._selectionGuiModel.CurrentSuggestionThreshold, true);

            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                // Refreshed after every local change unless this instance is a client, so the next
                // change event and undo entry start from the current selection.
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        /// <summary>
        /// Deselects all objects in the scene
        /// </summary>
        public void DeselectAll()
        {
            HashSet<HierarchyTreeElement> roots = new HashSet<HierarchyTreeElement>();


            HashSet<HierarchyTreeElement> selectedElements = this.Services.SelectionService.CurrentlySelectedHierarchyElements;

            bool smartSuggestion = (bool)this._selectionGuiModel.CurrentSuggestionThreshold;
            SelectionSmartSuggestionThresholdOption threshold = this._selectionGuiModel.CurrentSuggestionThreshold;

            // Locked elements are left out of the set handed to SetDeselectAll.
            List<HierarchyTreeElement> lockTreeElement = this._spaceManagerMediator.LockElementManager.LockTreeElements;
            foreach (HierarchyTreeElement element in selectedElements)
            {
                if (!lockTreeElement.Contains(element))
                {
                    roots.Add(element);
                }
            }

            this.Services.SelectionService.SetDeselectAll(
                roots,
                true, smartSuggestion,
                threshold,
                true);

            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        /// <summary>
        /// Inverts the current selection
        /// </summary>
        public void InvertSelection()
        {
            SelectionSmartSuggestionThresholdOption threshold = this._selectionGuiModel.CurrentSuggestionThreshold;

            IEnumerable<HierarchyTree> trees = this._sceneManagementMediator.GetConfirmedSceneFiles()
                .Select(i => i.Tree).ToList();
            // Picks only nodes that are not selected, have no selected ancestor and whose model
            // node carries an SRCMesh.
            HashSet<HierarchyTreeElement> invertSelection = trees.SelectMany(i => i.HierarchyNodes)
                .Where(j => !j.GetProperty<ElementSelectedProperty>().Value
                            && !j.GetProperty<AncestorSelectedProperty>().Value)
                .Where(i => i.ModelNode.GetComponent<SRCMesh>() != null)
                .ToHashSet();

            this.Services.SelectionService.SetSelection(invertSelection, true, (bool)this._selectionGuiModel.CurrentSuggestionThreshold, threshold, true);

            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        private void Gui_StartSelection(object sender)
        {
            //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
            //after a session has been created. We need this for logging and syncing new selections.
            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }

            // Get the new selection tool
            var getToolArgs = new SelectionService.GetSelectionToolArgs(
                this._selectionGuiModel.CurrentToolConfiguration, CameraCache.Main);
            // The returned id is what every preview, apply, cancel and lock check uses to reach
            // CurrentlyActiveTools.
            this._currentToolID = this.Services.SelectionService.GetSelectionTool(getToolArgs);
        }

        private void Gui_UpdateSelectionPreviewSimple(object sender, SelectionEventArgs selectionEventArgs)
        {
            // A negative id means no tool is active. It starts at -1, is set by Gui_StartSelection
            // and is reset only by Gui_CancelSelection.
            if (this._currentToolID < 0)
            {
                return;
            }

            this.Services.SelectionService.SelectionPreviewSimple(this._currentToolID, selectionEventArgs);
        }

        private void Gui_UpdateSelectionPreview(object sender, SelectionEventArgs selectionEventArgs)
        {
            // A detailed preview also needs a selection mode, because SelectionPreview receives
            // the whole model.
            if (this._currentToolID < 0 || this._selectionGuiModel.SelectionMode == null)
            {
                return;
            }

            this.Services.SelectionService.SelectionPreview(this._currentToolID, this._selectionGuiModel, selectionEventArgs);
        }

        private void Gui_ClearPreview(object sender)
        {
            if (this._currentToolID < 0)
            {
                return;
            }

            this.Services.SelectionService.ClearPreview(this._currentToolID);
        }

        private void Gui_ClearPreviewSimple(object sender)
        {
            if (this._currentToolID < 0)
            {
                return;
            }

            this.Services.SelectionService.ClearPreviewSimple(this._currentToolID);
        }

        private void Gui_ApplySelection(object sender, SelectionEventArgs selectionEventArgs)
        {
            if (this._currentToolID < 0)
            {
                return;
            }

            /*
             * Before change selection, check if selection has lock items
             */
            if (this.CheckIfLock(selectionEventArgs))
            {
                return;
            }

            var selectionArgs =
                new SelectionService.SelectionArgs(this._selectionGuiModel.SelectionMode, this._selectionGuiModel.CurrentSuggestionState,
                    this._selectionGuiModel.CurrentSuggestionThreshold, this._selectionGuiModel.CurrentSmartBubbleUpState,
                    this._selectionGuiModel.CurrentWidget);

            // _currentToolID is kept after applying, so the same tool stays usable until
            // cancelled.
            this.Services.SelectionService.ApplySelection(this._currentToolID, selectionArgs, selectionEventArgs, true);
            //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
            //after a session has been created. We need this for logging and syncing new selections.
            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }

            // Trigger scroll on hierarchy Element
            this.ScrollHierarchyElementsOnNewSelection(selectionEventArgs);
        }

        /// <summary>
        /// Triggered if new hierarchy element should be scrolled to.
        /// </summary>
        public event Action<HierarchyTreeElement> ScrollToNewSelectedElement;

        /// <summary>
        /// Triggers the scroll on the last selected hierarchy element if apply was successful
        /// </summary>
        /// <param name="selectionEventArgs">The argument for the receiving element of the event.</param>
        private void ScrollHierarchyElementsOnNewSelection(SelectionEventArgs selectionEventArgs)
        {
            // Re-evaluates the tool's selection for these args, and scrolls only if the pick was
            // not empty.
            bool hasNewSelection = this.Services.SelectionService.CurrentlyActiveTools[this._currentToolID]
                .GetSelection(selectionEventArgs).Count > 0;
            if (hasNewSelection)
            {
                // Scrolls to the element that comes last in the set's enumeration order.
                HierarchyTreeElement lastSelectedObject = this.Services.SelectionService.CurrentlySelectedHierarchyElements
                    .LastOrDefault();

                if (lastSelectedObject is not null)
                {
                    this.ScrollToNewSelectedElement?.Invoke(lastSelectedObject);
                }
            }
        }

        /// <summary>
        /// Checks if selected hierarchy elements has lock elements and if the element can still be selected
        /// </summary>
        /// <param name="selectionEventArgs">The selection event arguments.</param>
        /// <returns>True on no selection possible, otherwise false.</returns>
        private bool CheckIfLock(SelectionEventArgs selectionEventArgs)
        {
            List<HierarchyTreeElement> lockTreeElement = this._spaceManagerMediator.LockElementManager.LockTreeElements;
            // With no locks, nothing is ever blocked, including an empty selection.
            if (lockTreeElement.Count == 0)
            {
                return false;
            }

            // Asks the active tool for what it would select with these event arguments, so
            // _currentToolID must refer to a live tool here.
            HashSet<Transform> selections = this.Services.SelectionService.CurrentlyActiveTools[this._currentToolID]
                .GetSelection(selectionEventArgs);
            int noLockElement = this.Services.SelectionService.TransformsToElements(selections)
                .Except(lockTreeElement).ToList().Count;

            // Only a selection made up entirely of locked elements is rejected. A mixed selection
            // passes unchanged, for example {A, B} with A locked leaves {B}, a count of 1, so this
            // returns false and both go on. An empty selection is rejected whenever at least one
            // lock exists.
            return noLockElement == 0;
        }

        private bool CheckIfLock(HashSet<HierarchyTreeElement> selectedElements)
        {
            List<HierarchyTreeElement> lockTreeElement = this._spaceManagerMediator.LockElementManager.LockTreeElements;
            if (lockTreeElement.Count == 0)
            {
                return false;
            }

            // Same rule as the overload above, for callers that already hold hierarchy elements
            // instead of tool transforms: the result is true only when no element outside the lock
            // list is left.
            int noLockElement = selectedElements.Except(lockTreeElement).ToList().Count;

            return noLockElement == 0;
        }

        private void Gui_CancelSelection(object sender)
        {
            if (this._currentToolID < 0)
            {
                return;
            }

            this.Services.SelectionService.CancelSelection(this._currentToolID);
            // Marks that no tool is active, so later GUI callbacks return early until a new
            // selection starts.
            this._currentToolID = -1;
        }

        private void Gui_SetSelection(object sender, HierarchyTreeElement selection)
        {
            // A GUI pick is wrapped as a one-element set and always logged.
            this.SetSelection(new HashSet<HierarchyTreeElement>() { selection }, true);
        }

        /// <summary>
        /// Sets the selection of the provided <see cref="HierarchyTreeElement"/>s.
        /// </summary>
        /// <param name="selection">The <see cref="HierarchyTreeElement"/>s of which the selection should be set.</param>
        /// <param name="logAction">Log action?</param>
        public void SetSelection(HashSet<HierarchyTreeElement> selection, bool logAction)
        {
            /*
             * Before change selection, check if selection has lock items
             */
            if (this.CheckIfLock(selection))
            {
                return;
            }

            this.Services.SelectionService.SetSelection(selection, true,
                (bool)this._selectionGuiModel.CurrentSuggestionThreshold, this._selectionGuiModel.CurrentSuggestionThreshold, logAction);

            //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
            //after a session has been created. We need this for logging and syncing new selections.
            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        private void SelectionService_SmartSuggestionChanged(object sender, SelectionSmartSuggestionResultEventArgs args)
        {
            this._selectionGuiController.UpdateSmartSuggestion(args.Result);
        }

        private void HierarchySyncMediator_RemoteSelectionUpdated(Type changedPropertyType, bool logsUserAction)
        {
            if (changedPropertyType != typeof(ElementSelectedProperty))
            {
                return;
            }

            HashSet<HierarchyTreeElement> after = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            // _beforeSelection is the snapshot taken after the last local or remote change, so the
            // args describe only the step that this remote update made.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(this._beforeSelection, after, logsUserAction);
            // Feeds the remote change into the service's OnSelectionChanged, with _beforeSelection
            // as the before set and the after set read from the service.
            this.Services.SelectionService.OnSelectionChanged(this, args);
            this.Services.SelectionService.ResendSmartSuggestion(this._selectionGuiModel.CurrentSuggestionThreshold);

            // Clients never refresh the snapshot here, matching every other refresh point in this
            // class.
            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        /// <summary>
        /// Gets called when SelectedObjects property is updated.
        /// </summary>
        private void HierarchyTree_SelectedObjectsUpdated(object sender, PropertyMultipleEventArgs args)
        {
            // The hierarchy state is updated first, so the count below reflects this property
            // change.
            this._hierarchyState.UpdateSelectedObjects(args);

            // Only elements that are both selected and active count as a selection here.
            bool hasSelection = this._hierarchyState.CurrentlySelectedAndActive.Count > 0;
            this.UpdateStateOnSelectionChanged(hasSelection);

            this.OnSelectionChanged();
        }

        private void SelectionService_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            //Log action only on selection changed
            if (args.LogsUserAction && this.Services.MultiUserService.Role != MultiUserRole.Client && args.Before is not null)
            {
                // The undo action calls back into UndoRedoMediator_UndoRedoActionFinished with the
                // stored before and after sets.
                var data = new UndoableSelectionAction(args.Before, args.After, this.UndoRedoMediator_UndoRedoActionFinished, this);

                UndoRedoMediator.LogUserAction(data);

                //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
                //after a session has been created. We need this for logging and syncing new selections.
                if (this.Services.MultiUserService.Role != MultiUserRole.Client)
                {
                    this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
                }
            }

            this.Services.SelectionService.ResendSmartSuggestion(this._selectionGuiModel.CurrentSuggestionThreshold);

            // An empty after set counts as losing the selection, even if other panels still show
            // some.
            bool hasSelection = args.After.Count > 0;
            this.UpdateStateOnSelectionChanged(hasSelection);
        }

        private void UpdateStateOnSelectionChanged(bool hasSelection)
        {
            if (hasSelection)
            {
                this.HandleNewSelection();
            }
            else
            {
                this.HandleSelectionLost();
            }
        }

        private void HandleNewSelection()
        {
            // Get current state from single point of truth
            InteractionState currentState = this._interactionStateHandler.CurrentState.State;

            this._selectionGuiModel.HasSelection = true;

            InteractionState newState = currentState;

            // While the selection tab is open the state is kept. Otherwise a selection moves the
            // state to Selected.
            if (currentState != InteractionState.SelectionTabSelected)
            {
                newState = InteractionState.Selected;
            }

            this._interactionStateHandler.ChangeState(this, newState);
        }

        private void HandleSelectionLost()
        {
            // Get current state from single point of truth
            InteractionState currentState = this._interactionStateHandler.CurrentState.State;

            this._selectionGuiModel.HasSelection = false;

            InteractionState newState = currentState;

            // While the selection tab is open the state is kept. Otherwise losing the selection
            // moves the state back to Initialized.
            if (currentState != InteractionState.SelectionTabSelected)
            {
                newState = InteractionState.Initialized;
            }

            // Set manipulation state to none, since there are no more manipulatable objects
            this._interactionStateHandler.ManipulationModel.ManipulationToolTabIndex = -1;

            // Change manipulation mode to none, since there are no objects to operate on
            if (this._interactionStateHandler.PanelMode != ObjectInteractionMode.Selection)
            {
                int usedOldManipulationIndex = this._interactionStateHandler.ManipulationModel.ManipulationToolTabIndex;
                this._interactionStateHandler.ChangeToManipulationMode(usedOldManipulationIndex, true);
            }

            // The state change comes last, after the manipulation model and mode have been reset.
            this._interactionStateHandler.ChangeState(this, newState);
        }

        private void HierarchyService_TreeReady(BaseTreeEventArgs baseTreeEventArgs)
        {
            // Paired with the unregister in HierarchyService_BeforeTreeDestroyed, so a destroyed
            // tree stops calling into this mediator.
            baseTreeEventArgs.HierarchyTree.RegisterProperty<ElementSelectedProperty>(this.HierarchyTree_SelectedObjectsUpdated);
            this.Services.SelectionService.OnHierarchyTreeAdded(baseTreeEventArgs.Roots, baseTreeEventArgs.HierarchyTree);
        }

        private void HierarchyService_BeforeTreeDestroyed(BaseTreeEventArgs baseTreeEventArgs)
        {
            // Runs before the tree is gone, while it can still be unregistered and handed to the
            // service.
            baseTreeEventArgs.HierarchyTree.UnregisterProperty<ElementSelectedProperty>(this.HierarchyTree_SelectedObjectsUpdated);
            this.Services.SelectionService.OnBeforeHierarchyTreeRemoved(baseTreeEventArgs.HierarchyTree);
        }

        private bool _selectionManipulationCanTurnOnSimultaneously = true;

        private void Gui_ToggleSelectionManipulationSimultaneously(object sender, bool value)
        {
            this._selectionManipulationCanTurnOnSimultaneously = value;
        }

        private void HierarchyService_AfterTreeDestroyed(BaseTreeEventArgs args)
        {
            // Null clears the stored selected objects. The interaction state is not changed here.
            this._hierarchyState.UpdateSelectedObjects(null);
            this.OnSelectionChanged();
        }

        private void UndoRedoMediator_UndoRedoActionFinished(HashSet<HierarchyTreeElement> from, HashSet<HierarchyTreeElement> to)
        {
            // The last argument is false, the same slot as logAction in the public SetSelection,
            // so replaying undo or redo does not log a new user action.
            this.Services.SelectionService.SetSelection(to, false, (bool)this._selectionGuiModel.CurrentSuggestionThreshold,
                this._selectionGuiModel.CurrentSuggestionThreshold, false);

            //as we are not using the normal selection startup at this point the work around reinitialize the _beforeSelection 
            //after a session has been created. We need this for logging and syncing new selections.
            if (this.Services.MultiUserService.Role != MultiUserRole.Client)
            {
                this._beforeSelection = this.Services.SelectionService.CurrentlySelectedHierarchyElements;
            }
        }

        private SelectionGUIActions CreateGuiActions()
        {
            return new SelectionGUIActions()
            {
                CloseGUI = this.Gui_CloseGui,
                SelectionToolConfigChanged = this.Gui_SelectionToolChanged,
                SuggestionThresholdChanged = this.Gui_SuggestionThresholdChanged,
                SmartSuggestionToggled = this.Gui_SmartSuggestionToggled,
                SelectionChanged = this.Gui_SetSelection,
                SmartBubbleUpToggled = this.Gui_ToggleSmartBubbleUp,
                TurnOnSelectionAndManipulationSimultaneouslyToggled = this.Gui_ToggleSelectionManipulationSimultaneously,
                WidgetChanged = this.Gui_SetWidget,
                SelectionStarted = this.Gui_StartSelection,
                SelectionPreviewUpdated = this.Gui_UpdateSelectionPreview,
                SelectionPreviewSimpleUpdated = this.Gui_UpdateSelectionPreviewSimple,
                SelectionPreviewCleared = this.Gui_ClearPreview,
                SimpleSelectionPreviewCleared = this.Gui_ClearPreviewSimple,
                SelectionApplied = this.Gui_ApplySelection,
                SelectionCancelled = this.Gui_CancelSelection
            };
        }

        /// <summary>
        /// Called when [destroyed].
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only the state-change subscription is removed here.
            this._interactionStateHandler.StateChanged -= this.InteractionStateHandler_StateChanged;
        }

        /// <summary>
        ///     Stores the ID of the current selection tool.
        /// </summary>
        private int _currentToolID = -1;

        /// <summary>
        ///     Stores the <see cref="SelectionModel" /> instance.
        /// </summary>
        private SelectionModel _selectionGuiModel = new SelectionModel { SelectionModeTabIndex = SelectionService.SelectionModes.Object };

        /// <summary>
        ///     Stores the <see cref="HierarchyState" />.
        /// </summary>
        private readonly HierarchyState _hierarchyState = new HierarchyState();
    }
}
