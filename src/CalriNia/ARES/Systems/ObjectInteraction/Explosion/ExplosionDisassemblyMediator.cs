/*
 * Drives an exploded view of the selected model parts: GUI callbacks for factor, size, axis
 * toggles and axis directions all go through HandleChangedValue, which gathers the explosion info
 * of the selected, non-locked elements and repositions them in UpdateModel. Each piece is moved
 * along its offset from a chosen center, scaled by a multiplier built from the stepped size slider
 * and the factor. Parameters are kept per import ID in a list: they are swapped in when the GUI
 * opens and stored whenever an undo step is logged. Undo steps hold before and after snapshots,
 * and in a multi-user session clients ask the host to prepare and log them. Initialize must run
 * before OpenGUI, because it wires the GUI controller, the services and the direction lookup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class ExplosionDisassemblyMediator : BasePanelMediator
    {
        [SerializeField] 
        [Header("Settings")]
        private float[] explosionMultiplierSteps = {1f, 2f, 5f, 10f};
        [SerializeField] private int factorSteps = 10;
        
        [FormerlySerializedAs("_selectionHandler")]
        [FormerlySerializedAs("selectionPanelHandler")]
        [Header("References")]
        [SerializeField] private SelectionPanelMediator selectionMediator;
        [SerializeField] private SceneViewManager sceneViewManager;
        [SerializeField] private ObjectVisualizer _objectVisualizer;
        [FormerlySerializedAs("_manipulationPanelHandler")]
        [FormerlySerializedAs("_manipulationHandler")]
        [SerializeField] private ManipulationPanelMediator manipulationMediator;
        
        [Header("Debugging")]
        [SerializeField] private ExplosionParamters _currentParamters = new();
        /// <summary>
        /// Import ID whose parameters were active before the last switch in GetCurrentParamters;
        /// the "Null" text is the sentinel for no selection, checked with Contains elsewhere.
        /// </summary>
        private string _lastSavedExplosionId = "Null";
        private string _currentSavedExplosionId = "Null";
        [SerializeField]private List<SavedExplosionParamters> _savedExplosionParamters = new();

        /// <summary>
        /// Selections remembered per factor, keyed by FactorToDictionaryKey, so that moving the
        /// factor back down to a stored value restores the selection that was active at that level.
        /// </summary>
        private readonly Dictionary<int, HashSet<HierarchyTreeElement>> _selectionSnapshots = new();
        /// <summary>
        /// Maps the GUI's integer direction index to the enum value; it is filled in Initialize
        /// from the enum's underlying byte values.
        /// </summary>
        private readonly Dictionary<int, ExplosionDirection> _explosionDirections = new();
        
        
        [SerializeField] private List<ExplosionGUIContainer> _GUIContainers;
        private ExplosionGUIContainer _activeGUIContainer;
        private ExplosionGUIActions _explosionGUIActions;
        private ICalriNiaExplosionGUIController _explosionGUIController;

        [SerializeField] private List<CalriNia.ARES.GlobalGUI.DropDowns.DropDownItemContainer> _explosionDirectionOptions;

        /// <summary>
        /// Selection that was active for the most recent parameter change; SetFactor compares the
        /// current selection against it to decide whether to store a snapshot.
        /// </summary>
        private HashSet<HierarchyTreeElement> _lastExplodedSelection = new HashSet<HierarchyTreeElement>();

        private IHierarchyService _hierarchyService;
        private MultiUserService _multiUserService;
        private IVeldeLinWorldService _appWorldService;
        /// <summary>
        /// Before-state of the pending undo step; null means no step is open, so the next relevant
        /// change captures a fresh snapshot.
        /// </summary>
        private UndoableExplosionActionContainer _currentBeforeState;
        /// <summary>
        /// True between OnBeginInteraction and OnEndInteraction; every ToggleSelectionShader call
        /// passes dragging OR factor &lt;= 0.
        /// </summary>
        private bool dragging;

        public override void Initialize()
        {
            base.Initialize();
            InitializeGuiParameters(_GUIContainers, out _activeGUIContainer, out _explosionGUIActions,
                out _explosionGUIController);

            // The services fetched here are used by later subscriptions and calls, so they must be
            // resolved before any GUI or selection event fires.
            InitializeDependencies();
            
            _currentParamters.Reset(false);
            _currentParamters.OnParamtersChanged += OnParamtersChanged;
            selectionMediator.SelectionChanged += OnSelectionChanged;
            sceneViewManager.DeletingModelStarted += SceneViewManager_ModelDeletingStarted;
            // Each enum value is stored under its byte value. If a value's underlying number is 2,
            // a GUI index of 2 resolves to it, and an index with no matching value is logged and
            // ignored in the Set*Direction methods.
            foreach (var direction in (ExplosionDirection[])Enum.GetValues(typeof(ExplosionDirection)))
            {
                _explosionDirections[(byte)direction] = direction;
            }
        }

        /// <summary>
        /// When a model is about to be deleted, the live parameters are reset only if the selected
        /// import ID equals the deleted model's ID or nothing is selected. The saved entry for that
        /// model is dropped in either case.
        /// </summary>
        private void SceneViewManager_ModelDeletingStarted(SceneFileInfo sceneFileInfo)
        {
            _currentSavedExplosionId = GetSelectedImportId();
            if (_currentSavedExplosionId == sceneFileInfo.LocalModelData.ImportID.ToString() || _currentSavedExplosionId.Contains("Null"))
            {
                _currentParamters.Reset(false);
                _explosionGUIController.UpdateUI(_currentParamters, CanExplode);

            }
            RemoveSavedParamters(sceneFileInfo.LocalModelData.ImportID.ToString());
        }

        private void OnParamtersChanged(ExplosionParamters paramters, bool synchronize)
        {
            // Broadcasts only when the change event asks for synchronization and this instance is
            // in a session, either as host or as client.
            if (synchronize && _multiUserService.Role != MultiUserRole.NotInSession)
            {
                _multiUserService.RemoteMethod(this, nameof(RPC_ParamterscChanged), paramters);
            }
        }

        private void RPC_ParamterscChanged(ExplosionParamters paramters)
        {
            // Applies parameters received from another user to the live instance and redraws the
            // GUI; no pieces are moved here.
            _currentParamters.CopyValuesFrom(paramters, false);
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
        }

        private void OnSelectionChanged()
        {
            // Only at an unexploded factor is the new selection recorded, as both the last
            // exploded selection and the snapshot for key 0, so a later reset to 0 brings this
            // selection back.
            if (Mathf.Approximately(_currentParamters.Factor, 0))
            {
                var currentlySelected = ElementSelectedProperty.AllSelectedElements;
                _lastExplodedSelection = new HashSet<HierarchyTreeElement>(currentlySelected);
                _selectionSnapshots[FactorToDictionaryKey(_currentParamters.Factor)] = new HashSet<HierarchyTreeElement>(_lastExplodedSelection);
            }
            
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
        }

        /// <summary>
        /// Turns a factor into an integer key at four decimal places so float noise does not split
        /// entries: 0.25 gives 2500, and 0.33333 gives 3333.
        /// </summary>
        private int FactorToDictionaryKey(float factor)
        {
            return Mathf.RoundToInt(factor * 10000f);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            // Binds every GUI callback to this mediator's handlers; Initialize receives the result
            // through InitializeGuiParameters.
            var actions = new ExplosionGUIActions()
            {
                ResetExplosion = ResetExplosion,
                CloseGUI = CloseGUI,
                SetExplosionSize = SetExplosionSize,
                SetFactor = SetFactor,
                ToggleX = ToggleX,
                ToggleY = ToggleY,
                ToggleZ = ToggleZ,
                SetXDirection = SetXDirection,
                SetYDirection = SetYDirection,
                SetZDirection = SetZDirection,
                OnBeginInteraction = OnBeginInteraction,
                OnEndInteraction = OnEndInteraction
            };
            return actions;
        }

        private void ResetExplosion()
        {
            // A reset with nothing selected is ignored.
            if (ElementSelectedProperty.AllSelectedElements.Count <= 0)
            {
                return;
            }

            // A client hands the whole reset to the host and stops; the host runs ResetExplosion
            // itself through RPC_ResetExplosionOnHost.
            if (this._multiUserService.Role == MultiUserRole.Client)
            {
                this._multiUserService.RemoteMethod(this, nameof(RPC_ResetExplosionOnHost));
                return;
            }

            // If we're the host (or standalone) we prepare the undo action directly for ourselves without forwarding to the host
            // Clients prepare the action on the host
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                // Captures the before-state so that the reset becomes one undo step, logged right
                // after the factor drops to 0.
                _currentBeforeState = GetCurrentSnapshot();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_PrepareUndoActionOnHost));
            }
            
            // Going down to 0 also restores any selection snapshot stored under key 0 (see
            // SetFactor).
            SetFactor(0f);
            
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                // We're the host (or standalone) and can log it directly without forwarding
                LogUndoAction();
            }
            else
            {
                // We're a client, the host logs it
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
            _objectVisualizer.ToggleSelectionShader(dragging || (_currentParamters.Factor <= 0));
        }

        /// <summary>
        /// The role check makes the forwarded reset run only on the host, which then takes the
        /// non-client path through ResetExplosion.
        /// </summary>
        private void RPC_ResetExplosionOnHost()
        {
            if (this._multiUserService.Role != MultiUserRole.Host)
            {
                return;
            }

            ResetExplosion();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _explosionGUIController.CloseGui();
            // With the panel closed, the selection shader is switched on regardless of the factor
            // or drag state.
            _objectVisualizer.ToggleSelectionShader(true);
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            _explosionGUIController.OpenGUI();

            // The controller is initialized again on every open with the step values, the factor
            // step count and the direction options. Only after that are the parameters for the
            // currently selected import ID loaded into the live instance.
            _explosionGUIController.Initialize(_appWorldService.AppUi, _explosionGUIActions, explosionMultiplierSteps, factorSteps, _explosionDirectionOptions);
            _currentSavedExplosionId = GetSelectedImportId();
            _currentParamters.CopyValuesFrom(GetCurrentParamters(_currentSavedExplosionId), false);
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            _objectVisualizer.ToggleSelectionShader(dragging || (_currentParamters.Factor <= 0));
        }

        public override void PassContentToController(Transform contentParent)
        {
            _explosionGUIController.PassContentBody(contentParent);
        }

        private bool InitializeDependencies()
        {
            // The fetches short-circuit: if the hierarchy service is missing, the multi-user and
            // app world services are not fetched and stay null.
            return InitializeHierarchyTreeService() && InitializeMultiUserService() && InitializeAppWorldService();
        }
        
        private bool InitializeAppWorldService()
        {
            _appWorldService = CalnoDex.GetService<IVeldeLinWorldService>();
            if (_appWorldService == null)
            {
                Debug.LogError("Could not get AppWorldService", this);
                return false;
            }

            return true;
        }
        
        private bool InitializeHierarchyTreeService()
        {
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            if (_hierarchyService == null)
            {
                Debug.LogError("Could not get HierarchyTreeService", this);
                return false;
            }
            // Explosion info for each non-explosion tree is created in OnTreeReady once the tree
            // reports the Prepared status.
            _hierarchyService.Register(HierarchyStatus.Prepared, OnTreeReady);
            return true;
        }

        private bool InitializeMultiUserService()
        {
            // The interface result is cast to the concrete MultiUserService type, because
            // RemoteMethod, Role and SyncTransformsHard are called on that type.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            if (_multiUserService == null)
            {
                Debug.LogError("Could not get MultiUserService", this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Changes the explosion factor and keeps the selection per factor level. Increasing the
        /// factor stores the previous selection under the new level if the selection has changed
        /// since then. Decreasing the factor restores and consumes the snapshot stored at exactly
        /// the target level. Example: select A at 0, explode to 0.5, select B, then explode to 0.8;
        /// the snapshot under key 8000 becomes {A}. Going back to 0 later restores the {A} stored
        /// by OnSelectionChanged.
        /// </summary>
        private void SetFactor(float factor)
        {
            // Values equal within Mathf.Approximately are treated as unchanged, so no snapshot,
            // model update or UI refresh happens.
            if (Mathf.Approximately(factor, _currentParamters.Factor))
            {
                return;
            }

            // restore selection snapshot ...
            if (factor > _currentParamters.Factor)
            {
                // exploded
                if (_lastExplodedSelection.Count > 0 && !ElementSelectedProperty.AllSelectedElements.SequenceEqual(_lastExplodedSelection))
                {
                    _selectionSnapshots[FactorToDictionaryKey(factor)] =
                        new HashSet<HierarchyTreeElement>(_lastExplodedSelection);
                }
            }
            else
            {
                // imploded
                if (_selectionSnapshots.TryGetValue(FactorToDictionaryKey(factor), out var selectionSnapshot))
                {
                    selectionMediator.SetSelection(new HashSet<HierarchyTreeElement>(selectionSnapshot), false);
                    // The snapshot is removed once used, so each stored level restores its
                    // selection at most once.
                    _selectionSnapshots.Remove(FactorToDictionaryKey(factor));
                }
            }

            // The factor is assigned inside HandleChangedValue, after the before-state is captured
            // and before the pieces are moved, so UpdateModel sees the new value.
            HandleChangedValue(() =>
            {
                _currentParamters.SetFactor(factor, true);
            });
            _objectVisualizer.ToggleSelectionShader(dragging || _currentParamters.Factor <= 0);
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
        }

        private void SetExplosionSize(float explosionMultiplier)
        {
            if (Mathf.Approximately(explosionMultiplier, _currentParamters.MultiplierSlider))
            {
                return;
            }

            // Slider moves do not log an undo step here; during a drag the step is logged when
            // OnEndInteraction runs.
            HandleChangedValue(() => _currentParamters.SetMultiplierSlider(explosionMultiplier, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
        }

        private void ToggleX()
        {
            // A toggle is a single click, so its undo step is logged right away;
            // HandleChangedValue has already opened the before-state when anything relevant was
            // selected.
            HandleChangedValue(() => _currentParamters.SetX(!_currentParamters.X, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        private void ToggleY()
        {
            HandleChangedValue(() => _currentParamters.SetY(!_currentParamters.Y, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        private void ToggleZ()
        {
            HandleChangedValue(() => _currentParamters.SetZ(!_currentParamters.Z, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }


        private void SetXDirection(int directionIndex)
        {
            // Indexes not present in the direction map are logged and ignored before any state
            // changes, so no undo step is opened for them.
            if (!_explosionDirections.TryGetValue(directionIndex, out var direction))
            {
                Debug.LogWarning($"Unknown direction index {directionIndex} -> ignored", this);
                return;
            }

            HandleChangedValue(() => _currentParamters.SetXDirection(direction, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        private void SetYDirection(int directionIndex)
        {
            if (!_explosionDirections.TryGetValue(directionIndex, out var direction))
            {
                Debug.LogWarning($"Unknown direction index {directionIndex} -> ignored", this);
                return;
            }

            HandleChangedValue(() => _currentParamters.SetYDirection(direction, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        private void SetZDirection(int directionIndex)
        {
            if (!_explosionDirections.TryGetValue(directionIndex, out var direction))
            {
                Debug.LogWarning($"Unknown direction index {directionIndex} -> ignored", this);
                return;
            }

            HandleChangedValue(() => _currentParamters.SetZDirection(direction, true));
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                LogUndoAction();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        /// <summary>
        /// Starts a drag: opens the undo before-state, tells the manipulation mediator that objects
        /// are moving in the network, and marks the widgets as manipulating. The selection shader
        /// stays on for the whole drag.
        /// </summary>
        private void OnBeginInteraction()
        {
            // If we're the host (or standalone) we prepare the undo action directly for ourselves without forwarding to the host
            // Clients prepare the action on the host
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                // Because HandleChangedValue only captures a before-state when none is open, every
                // slider change until OnEndInteraction falls into this single undo step.
                _currentBeforeState = GetCurrentSnapshot();
            }
            else
            {
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_PrepareUndoActionOnHost));
            }

            dragging = true;
            manipulationMediator.StartMovingInNetwork();
            manipulationMediator.SetWidgetsManipulating(true);
            _objectVisualizer.ToggleSelectionShader(dragging || (_currentParamters.Factor <= 0));
        }

        private void OnEndInteraction()
        {
            dragging = false;
            // Ends the network move, then logs the undo step spanning the whole drag; on the host
            // this also stores the parameters under the current import ID.
            manipulationMediator.EndMovingInNetwork(false);
            manipulationMediator.SetWidgetsManipulating(false);
            _objectVisualizer.ToggleSelectionShader(dragging || (_currentParamters.Factor <= 0));
            if (this._multiUserService.Role != MultiUserRole.Client)
            {
                // We're the host (or standalone) and can log it directly without forwarding
                LogUndoAction();
            }
            else
            {
                // We're a client, the host logs it
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_LogUndoActionOnHost));
            }
        }

        /// <summary>
        /// Shared path for every parameter change. It records the current selection and gathers the
        /// selected elements, including inactive ones. Every node in the hierarchy tree of a
        /// selected locked element is removed from that set, so locked trees are not moved. The
        /// remaining elements are mapped to their explosion info properties, where the HashSet
        /// drops duplicates. Then the value is assigned and the pieces are repositioned.
        /// </summary>
        private void HandleChangedValue(Action assignValue)
        {
            _lastExplodedSelection = new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);
            var selectionState = selectionMediator.HierarchyState;
            var selectedAll = selectionState.CurrentlySelectedIncludeInactive;
            var affectedLockedElements = ElementLockProperty.AllLockElements.Where(element => selectedAll.Contains(element));
            foreach (var hierarchyTreeElement in affectedLockedElements)
            {
                foreach (var element in hierarchyTreeElement.HierarchyTree.HierarchyNodes)
                {
                    selectedAll.Remove(element);
                }
            }
            
            var currentRelevantSelected = new HashSet<ElementExplosionInfoProperty>(selectedAll.Select(element => element.GetProperty<ElementExplosionInfoProperty>()));
            // A client asks the host to prepare the undo before-state on each relevant change. The
            // host or a standalone instance captures the before-state only when none is open yet.
            if (currentRelevantSelected.Count > 0 && this._multiUserService.Role == MultiUserRole.Client)
            {
                // We're a client, prepare the undo action on host on the first change and send it directly to it
                this._multiUserService.RemoteMethod(this, nameof(this.RPC_PrepareUndoActionOnHost));
            }
            else if (currentRelevantSelected.Count > 0 && _currentBeforeState == null)
            {
                // We're the host (or standalone), prepare the before-state ourselves on the first change
                _currentBeforeState = GetCurrentSnapshot();
            }

            // The assignment runs even when no relevant element is selected, so the parameters
            // still change while no piece moves.
            assignValue();
            if (currentRelevantSelected.Count > 0)
            {
                UpdateModel(currentRelevantSelected, _currentParamters);
            }
        }
        
        private void OnTreeReady(BaseTreeEventArgs args)
        {
            // Explosion-type trees are skipped; every root of any other tree gets explosion info
            // initialized from the live parameters.
            if (args.HierarchyTree.HierarchyTreeType == HierarchyTreeType.Explosion)
            {
                return;
            }
            foreach (var root in args.Roots)
            {
                ElementExplosionInfoProperty.InitializeAllForTree(args.HierarchyTree, root.ModelNode, _currentParamters);
            }
        }

        /// <summary>
        /// Picks the point that pieces are pushed away from, per axis. OnlyPositive moves the
        /// center to the root's minimum, so every piece lies at or above it and only moves toward
        /// positive. OnlyNegative uses the maximum instead, and any other direction keeps the
        /// original center. Example: with min.x -1, center.x 1 and max.x 3, OnlyPositive puts
        /// center.x at -1. A piece at x 2 then has a direction of 3.
        /// </summary>
        private Vector3 GetExplosionCenterInRootLocalSpace(ExplosionInformation explosionInformation, ExplosionParamters paramters)
        {
            var center = explosionInformation.OriginalRootCenterInRootLocalSpace;
            switch (paramters.XDirection)
            {
                case ExplosionDirection.OnlyPositive:
                    center.x = explosionInformation.OriginalRootMinInRootLocalSpace.x;
                    break;
                case ExplosionDirection.OnlyNegative:
                    center.x = explosionInformation.OriginalRootMaxInRootLocalSpace.x;
                    break;
            }
            switch (paramters.YDirection)
            {
                case ExplosionDirection.OnlyPositive:
                    center.y = explosionInformation.OriginalRootMinInRootLocalSpace.y;
                    break;
                case ExplosionDirection.OnlyNegative:
                    center.y = explosionInformation.OriginalRootMaxInRootLocalSpace.y;
                    break;
            }
            switch (paramters.ZDirection)
            {
                case ExplosionDirection.OnlyPositive:
                    center.z = explosionInformation.OriginalRootMinInRootLocalSpace.z;
                    break;
                case ExplosionDirection.OnlyNegative:
                    center.z = explosionInformation.OriginalRootMaxInRootLocalSpace.z;
                    break;
            }

            return center;
        }

        /// <summary>
        /// Repositions the given pieces from the live parameters. Pieces that are not renderers are
        /// skipped, and so are root objects.
        /// </summary>
        private void UpdateModel(HashSet<ElementExplosionInfoProperty> selected, ExplosionParamters paramters)
        {
            if (selected.Count <= 0)
            {
                return;
            }

            foreach (var explosionInformation in selected)
            {
                var explosionInformationValue = explosionInformation.Value;
                if (!explosionInformationValue.isRenderer)
                {
                    continue;
                }

                var root = explosionInformationValue.rootReference;
                if (explosionInformationValue.ownReference == root)
                {
                    // we do not apply explosion on parent.
                    continue;
                }

                var originalCenterInRootSpace = GetExplosionCenterInRootLocalSpace(explosionInformationValue, paramters);
               
                // we do not want to position to be changed yet, this will happen later when calculating all explosion positions.
                // for example, if we are two levels deep below the parent this object will explode to a position from the original center instead of first level center point.
                var directionVec = explosionInformationValue.OwnCenterInRootLocalSpace - originalCenterInRootSpace;
                // Example: if the stepped slider value is 5 and the factor is 0.5, the multiplier
                // is 1 + 5 * 0.5 = 3.5. With X enabled, an offset of (2,0,0) becomes (7,0,0). At
                // factor 0 the multiplier is 1, so every piece lands back on its original spot.
                var multiplier  = 1 + FloatUtilities.NormalizedToStepValue(paramters.MultiplierSlider, explosionMultiplierSteps) * paramters.Factor;
                if (paramters.X)
                {
                    directionVec.x *= multiplier;
                }
                if (paramters.Y)
                {
                    directionVec.y *= multiplier;
                }
                if (paramters.Z)
                {
                    directionVec.z *= multiplier;
                }

                var pieceOffset = directionVec;

                // The sum is the offset from the center, plus the center, plus the gap from the
                // piece's center to its pivot, all in root-local space. TransformPoint then turns
                // it into the world position assigned to the transform.
                var newPosition = root.TransformPoint(originalCenterInRootSpace + pieceOffset + explosionInformationValue.OwnCenterToOwnPivotInRootLocalSpace);
                explosionInformationValue.ownReference.position = newPosition;
                // The parameters applied to each piece are stored on it, so an undo can rebuild
                // the piece's position through the other UpdateModel overload.
                explosionInformationValue.CurrentAppliedParamters.CopyValuesFrom(paramters, true);
                explosionInformation.UpdateExplodedState();
            }

            if (this._multiUserService.Role != MultiUserRole.NotInSession)
            {
                // In a session, the moved transforms are pushed to the other users after all
                // pieces are placed.
                _multiUserService.SyncTransformsHard(selected.Select(element => element.Value.ownReference).ToList());
            }
        }

        /// <summary>
        /// Undo and redo path. Each piece in the snapshot is placed with the parameters stored in
        /// it, and the snapshot info is written back into the element's property. Any currently
        /// selected element that is not in the snapshot is returned to its original position with a
        /// factor of 0.
        /// </summary>
        private void UpdateModel(HashSet<ExplosionInformation> explosion)
        {
            var selected = selectionMediator.HierarchyState.CurrentlySelectedIncludeInactive;
            foreach (var explosionInformation in explosion)
            {
                // Each snapshot piece is taken out of the selected set before any skip, so only
                // selected elements missing from the snapshot reach the reset loop below.
                selected.Remove(explosionInformation.AssociatedProperty.Reference);
                if (!explosionInformation.isRenderer)
                {
                    // we are finished, everything else will be overwritten either by explosion information or by original model position.
                    continue;
                }

                var root = explosionInformation.rootReference;
                if (explosionInformation.ownReference == root)
                {
                    // we do not apply explosion on parent.
                    continue;
                }

                var explodedParamters = explosionInformation.CurrentAppliedParamters;
                var originalCenterInRootSpace = GetExplosionCenterInRootLocalSpace(explosionInformation, explodedParamters);

                // we do not want to position to be changed yet, this will happen later when calculating all explosion positions.
                // for example, if we are two levels deep below the parent this object will explode to a position from the original center instead of first level center point.
                var directionVec = explosionInformation.OwnCenterInRootLocalSpace - originalCenterInRootSpace;
                var multiplier  = 1 + FloatUtilities.NormalizedToStepValue(explodedParamters.MultiplierSlider, explosionMultiplierSteps) * explodedParamters.Factor;
                if (explodedParamters.X)
                {
                    directionVec.x *= multiplier;
                }
                if (explodedParamters.Y)
                {
                    directionVec.y *= multiplier;
                }
                if (explodedParamters.Z)
                {
                    directionVec.z *= multiplier;
                }

                var pieceOffset = directionVec;

                var newPosition = root.TransformPoint(originalCenterInRootSpace + pieceOffset + explosionInformation.OwnCenterToOwnPivotInRootLocalSpace);
                explosionInformation.ownReference.position = newPosition;
                explosionInformation.AssociatedProperty.Value = explosionInformation;
                explosionInformation.AssociatedProperty.UpdateExplodedState();
            }


            // this time also move objects based on their original position for the selected ones.
            foreach (var selectedObject in selected)
            {
                var selectedExplosionInformation = selectedObject.GetProperty<ElementExplosionInfoProperty>().Value;
                if (!selectedExplosionInformation.isRenderer || selectedExplosionInformation.ownReference == selectedExplosionInformation.rootReference)
                {
                    continue;
                }
                var root = selectedExplosionInformation.rootReference;
                // The unexploded offset is the root center to own center distance, so the piece
                // returns to its original root-local place.
                var pieceOffset = selectedExplosionInformation.RootCenterToOwnCenterInRootLocalSpace;
                var newPosition = root.TransformPoint(selectedExplosionInformation.OriginalRootCenterInRootLocalSpace + pieceOffset + selectedExplosionInformation.OwnCenterToOwnPivotInRootLocalSpace);
                selectedExplosionInformation.ownReference.position = newPosition;
                selectedExplosionInformation.CurrentAppliedParamters.SetFactor(0, true);
                selectedExplosionInformation.AssociatedProperty.UpdateExplodedState();
            }

            if (this._multiUserService.Role != MultiUserRole.NotInSession)
            {
                _multiUserService.SyncTransformsHard(explosion.Select(element => element.ownReference).ToList());
                // In a session, both groups are synced: the snapshot pieces and the selected
                // elements that were reset.
                _multiUserService.SyncTransformsHard(selected.Select(element => element.ModelNode).ToList());
            }
        }

        private void RPC_PrepareUndoActionOnHost()
        {
            // The role check means only the host acts on forwarded undo requests; a stray call
            // anywhere else does nothing.
            if (this._multiUserService.Role != MultiUserRole.Host)
            {
                return;
            }
            PrepareUndoAction();
        }
        
        private void RPC_LogUndoActionOnHost()
        {
            if (this._multiUserService.Role != MultiUserRole.Host)
            {
                return;
            }
            LogUndoAction();
        }

        /// <summary>
        /// The snapshot holds copies of the info of every currently exploded element plus every
        /// selected element. A selected element is added unless the set already holds an equal
        /// entry. The snapshot also holds the live parameters and the selected elements.
        /// </summary>
        private UndoableExplosionActionContainer GetCurrentSnapshot()
        {
            var explosion = new HashSet<ExplosionInformation>(
                    ElementExplosionInfoProperty.CurrentlyExploded.Select(p => new ExplosionInformation(p.Value)));
            foreach (var element in selectionMediator.HierarchyState.CurrentlySelectedIncludeInactive)
            {
                var idleElement = new ExplosionInformation(element.GetProperty<ElementExplosionInfoProperty>().Value);
                if (!explosion.Contains(idleElement))
                {
                    explosion.Add(idleElement);
                }
            }

            return new UndoableExplosionActionContainer(explosion, _currentParamters, ElementSelectedProperty.AllSelectedElements);
        }

        private void PrepareUndoAction()
        {
            _currentBeforeState = GetCurrentSnapshot();
        }

        /// <summary>
        /// The parameters are saved under the current import ID before the null check, so they are
        /// stored even when no undo step is open.
        /// </summary>
        private void LogUndoAction()
        {
            SaveCurrentParamters(_currentSavedExplosionId);
            if (_currentBeforeState == null)
            {
                return;
            }

            var currentAfterState = GetCurrentSnapshot();
            
            var action = new UndoableExplosionAction(_currentBeforeState, currentAfterState, HandleUndoRedo, this);
            UndoRedoMediator.Actions.LogAction(action);

            // Clearing the before-state closes the step; the next relevant change opens a new one.
            _currentBeforeState = null;
        }
        
        public bool CanExplode => ElementSelectedProperty.AllSelectedElements.Count > 0;

        /// <summary>
        /// Applies the source state first, then the target state. This way the elements that exist
        /// only in the source are also reset when they are absent from the target. Afterwards the
        /// target's parameters become the live ones and are saved, and the GUI and shader are
        /// refreshed.
        /// </summary>
        private void HandleUndoRedo(UndoableExplosionActionContainer from, UndoableExplosionActionContainer to)
        {
            selectionMediator.SetSelection(from.Selected, false);
            UpdateModel(from.AffectedObjects);
            selectionMediator.SetSelection(to.Selected, false);
            UpdateModel(to.AffectedObjects);
            _currentParamters.CopyValuesFrom(to.Paramters, true);
            SaveCurrentParamters(_currentSavedExplosionId);
            _explosionGUIController.UpdateUI(_currentParamters, CanExplode);
            _objectVisualizer.ToggleSelectionShader(dragging || (_currentParamters.Factor <= 0));
        }



        /// <summary>
        /// Switches the live parameters to those of an import ID. On a change of ID, the outgoing
        /// values are first written into the first entry whose ID contains the previous ID. Then
        /// the stored parameters for the new ID are returned. If there is no stored entry, the live
        /// parameters are reset and a new entry is added with them.
        /// </summary>
        private ExplosionParamters GetCurrentParamters(string sentImportID)
        {
            SavedExplosionParamters importIdParamters;
            if (_lastSavedExplosionId != sentImportID)
            {
                foreach (var param in _savedExplosionParamters)
                {
                    if (param.ImportId.Contains(_lastSavedExplosionId))
                    {
                        param.CopyParamters(_currentParamters);
                        break;
                    }
                }
                _lastSavedExplosionId = sentImportID;

            }
            
            foreach (var param in _savedExplosionParamters)
            {
                if (param.ImportId == sentImportID)
                {
                    return param.CurrentParamters;
                }
            }

            _currentParamters.Reset(false);    
            importIdParamters = new SavedExplosionParamters(sentImportID, _currentParamters);
            _savedExplosionParamters.Add(importIdParamters);
            return importIdParamters.CurrentParamters;

        }

        private void RemoveSavedParamters(string sentImportID)
        {
            if (_savedExplosionParamters != null)
            {
                // Removes at most the first entry whose ID contains the given ID, then stops.
                for (int i = 0; i < _savedExplosionParamters.Count; i++)
                {
                    if (_savedExplosionParamters[i].ImportId.Contains(sentImportID))
                    {
                        _savedExplosionParamters.RemoveAt(i);
                        break;
                    }
                }
            }
            
        }


        private void SaveCurrentParamters(string sentImportID)
        {
            // Nothing is stored while the ID is the "Null" sentinel, which happens when nothing is
            // selected.
            if (sentImportID.Contains("Null"))
            {
                return;
            }

            if (_savedExplosionParamters != null)
            {
                foreach (var param in _savedExplosionParamters)
                {
                    // Copies the live values into the first entry whose ID contains the given ID;
                    // entries are created only in GetCurrentParamters.
                    if (param.ImportId.Contains(sentImportID))
                    {
                        param.CopyParamters(_currentParamters);
                        break;
                    }
                }
            }
            else
            {
                _currentParamters.Reset(false);
                _savedExplosionParamters.Add(new SavedExplosionParamters( sentImportID, _currentParamters));
            }
            return;
        }

        /// <summary>
        /// Takes the import ID of the first element in the selected set, including inactive ones.
        /// When nothing is selected it returns the "Null" sentinel, which callers test with
        /// Contains.
        /// </summary>
        private string GetSelectedImportId()
        {
            var importID = "Null";
            HashSet<HierarchyTreeElement> selectedElements = selectionMediator.HierarchyState.CurrentlySelectedIncludeInactive;
            if (selectedElements != null && selectedElements.Count > 0)
            {
                return selectedElements.First().GetImportIdFromTop();
            }
            return importID;
        }
    }
}
