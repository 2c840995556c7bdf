/*
 * Owns the object interaction state machine: one state object per InteractionState value, the
 * current state, and the StateChanged event that listeners use to apply it. The state objects are
 * created once and reused each time a state is re-entered. Startup waits for three mediators to
 * report in, and scene model confirmation then moves the machine from Uninitialized to
 * Initialized. Mode requests update the models, switch the panel and set the state, and listeners
 * are notified only after the mediators have applied the new mode.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Mediators;
using JetBrains.Annotations;
using UnityEngine;
using ObjectInteractionMode = CalriNia.VeldeLin.Definitions.ObjectInteractionService.ObjectInteractionMode;
using SelectionModes = CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionModes;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class ObjectInteractionStateHandler : BaseCalnoDexMediator
    {
        /// <summary>
        /// Holds the mediators that must report completion before the first state change. It is a
        /// HashSet, so repeated adds or reports count once.
        /// </summary>
        private readonly HashSet<IStateManageableMediator> _uninitializedMediators =
            new HashSet<IStateManageableMediator>();

        private readonly Dictionary<InteractionState, ObjectInteractionState> _states =
            new Dictionary<InteractionState, ObjectInteractionState>();

        private ObjectInteractionState _currentState;

        [SerializeField]
        private ObjectInteractionMediator _objectInteractionMediator;

        [SerializeField]
        private SelectionPanelMediator _selectionPanelMediator;

        [SerializeField]
        private ManipulationPanelMediator _manipulationPanelMediator;

        [SerializeField]
        private SceneManagementMediator _sceneManagementMediator;

        /// <summary>
        /// Starts with an empty handler so raising the event needs no subscriber. OnDestroy
        /// replaces it with null, which the ?. in OnStateChanged tolerates.
        /// </summary>
        public event Action<ObjectInteractionState> StateChanged = _ => { };
        private void OnStateChanged() => StateChanged?.Invoke(_currentState);
        public ObjectInteractionState CurrentState => _currentState;

        public ObjectInteractionMode PanelMode => _objectInteractionMediator.PanelMode;
        public SelectionModel SelectionModel => _selectionPanelMediator.SelectionGuiModel;
        public ManipulationModel ManipulationModel => _manipulationPanelMediator.ManipulationModel;
        

        [UsedImplicitly]
        protected override void Awake()
        {
            base.Awake();
            InitializeStateHandling();
        }

        [UsedImplicitly]
        public override void Initialize()
        {
            InitializeStateHandling();
            _sceneManagementMediator.ModelsConfirmed += SceneManager_ModelsConfirmed;
            base.Initialize();
        }

        private bool _isStateInitialized;

        /// <summary>
        /// Runs once: Awake and Initialize both call it, and the flag makes the later call return
        /// at once. Whichever runs first builds the states and the pending-mediator set.
        /// </summary>
        private void InitializeStateHandling()
        {
            if (_isStateInitialized)
            {
                return;
            }

            _isStateInitialized = true;
            CreateStates();
            FillInitializationQueue();
        }

        private void CreateStates()
        {
            if (_states.Count > 0)
            {
                return;
            }

            // States are keyed by the value each one reports from State, and Dictionary.Add throws
            // if two report the same value. The machine starts in the Uninitialized instance.
            var stateUninitialized = new StateUninitialized(this);
            var stateInitialized = new StateInitialized(this);
            var stateSelected = new StateSelected(this);
            var stateManipulationTabSelected = new StateManipulationTabSelected(this);
            var stateSelectionTabSelected = new StateSelectionTabSelected(this);

            _states.Add(stateUninitialized.State, stateUninitialized);
            _states.Add(stateInitialized.State, stateInitialized);
            _states.Add(stateSelected.State, stateSelected);
            _states.Add(stateSelectionTabSelected.State, stateSelectionTabSelected);
            _states.Add(stateManipulationTabSelected.State, stateManipulationTabSelected);
            _currentState = stateUninitialized;
        }

        private void FillInitializationQueue()
        {
            if (_uninitializedMediators.Count > 0)
            {
                return;
            }

            _uninitializedMediators.Add(_objectInteractionMediator);
            _uninitializedMediators.Add(_manipulationPanelMediator);
            _uninitializedMediators.Add(_selectionPanelMediator);
        }

        
        public void ChangeState(IStateManageableMediator mediator, InteractionState newState)
        {
            ChangeState(newState);
        }

        private void ChangeState(InteractionState newState)
        {
            UpdateState(newState);
            OnStateChanged();
        }

        /// <summary>
        /// Changes CurrentState without raising StateChanged; callers that notify do so afterwards.
        /// An unknown state logs an error and leaves the current state unchanged.
        /// </summary>
        public void UpdateState(InteractionState newState)
        {
            ObjectInteractionState lastState = _currentState;
            _states.TryGetValue(newState, out ObjectInteractionState nextState);

            if (nextState == null)
            {
                Debug.LogError("state not found");
                return;
            }

            // The entered state remembers the one being left. For example, going from Initialized
            // to Selected sets Selected's LastState to Initialized.
            nextState.UpdateHistory(lastState.State);
            _currentState = nextState;
        }

        #region Initialization

        public void UpdateInitializationFinished(IStateManageableMediator mediator)
        {
            if (_uninitializedMediators.Contains(mediator))
            {
                _uninitializedMediators.Remove(mediator);
            }

            // Once the last pending mediator has reported, the state is set to Uninitialized and
            // StateChanged fires, giving listeners the starting state. Any later call made while
            // the set is empty raises it again.
            if (_uninitializedMediators.Count == 0)
            {
                ChangeState(InteractionState.Uninitialized);
            }
        }

        private void SceneManager_ModelsConfirmed(object sender,
            IReadOnlyList<SceneFileInfo> sceneFileInfos)
        {
            // An empty model list returns the machine to Uninitialized from any state. A non-empty
            // list moves it only from Uninitialized to Initialized and leaves every other state
            // alone.
            if (sceneFileInfos.Count == 0)
            {
                ChangeState(InteractionState.Uninitialized);
                return;
            }

            if (_currentState.State == InteractionState.Uninitialized)
            {
                ChangeState(InteractionState.Initialized);
            }
        }

        public void RequestInitialization(IStateManageableMediator mediator)
        {
            // Hands control back to the mediator. ObjectInteractionMediator's StartInitialization
            // ends by calling UpdateInitializationFinished.
            mediator.StartInitialization();
        }

        #endregion

        #region ChangeState

        public void ChangeToSelectionMode(SelectionModes newSelectionMode, bool requiresGui = true)
        {
            // Choosing a selection mode always clears the manipulation tab. A new mode, or
            // NoSelection when NoSelection is already set, enters SelectionTabSelected. Pressing
            // the already active mode toggles it off to NoSelection and falls back to Selected or
            // Initialized. Example: with mode A active and something selected, pressing A gives
            // NoSelection and Selected.
            ManipulationModel.ManipulationToolTabIndex = -1;
            if (SelectionModel.SelectionModeTabIndex != newSelectionMode ||
                SelectionModel.SelectionModeTabIndex == SelectionModes.NoSelection)
            {
                InteractionState state = InteractionState.SelectionTabSelected;
                SwitchToSelectionPanel();
                UpdateSelectionMode(newSelectionMode, state, requiresGui);
            }
            else
            {
                InteractionState state = SelectionModel.HasSelection ? InteractionState.Selected :
                    InteractionState.Initialized;
                UpdateSelectionMode(SelectionModes.NoSelection, state, requiresGui);
            }
        }

        /// <summary>
        /// The state is set silently before the selection mediator applies the mode, so code
        /// reading CurrentState during that call already sees the new state. OnStateChanged then
        /// notifies listeners.
        /// </summary>
        public void UpdateSelectionMode(SelectionModes newSelectionMode, InteractionState newState,
            bool requiresGui = true)
        {
            UpdateState(newState);
            SelectionModel.SetSelectionModeTabIndex(newSelectionMode);
            _selectionPanelMediator.SetSelectionMode(newSelectionMode, requiresGui);
            OnStateChanged();
        }

        public void ChangeToManipulationMode(int manipulationTabIndex, bool requiresGui = true)
        {
            // A manipulation request always clears the selection mode. A tab index that differs
            // from the current one and is not -1 is stored and entered; pressing the active tab
            // again, or passing -1, clears the tab. Example: with tab 5 current, a request for 3
            // enters tab 3; a second request for 3 clears it.
            SelectionModel.SetSelectionModeTabIndex(SelectionModes.NoSelection);
            if (ManipulationModel.ManipulationToolTabIndex != manipulationTabIndex &&
                manipulationTabIndex != -1)
            {
                ManipulationModel.ManipulationToolTabIndex = manipulationTabIndex;
                var state = InteractionState.ManipulationTabSelected;
                // Set silently before the mediator applies the tab, so CurrentState already reads
                // ManipulationTabSelected during that call. Listeners are notified last.
                UpdateState(state);

                SwitchToManipulationPanel();
                _manipulationPanelMediator.SetManipulationMode(manipulationTabIndex, requiresGui);
                OnStateChanged();
            }
            else
            {
                SetManipulationToolWhenSameTabWasPressed();
            }
        }

        private void SetManipulationToolWhenSameTabWasPressed()
        {
            // Clears the tab and returns to Selected if something is selected, otherwise to
            // Initialized. It then leaves the panel in Selection mode with no selection tool
            // before notifying listeners.
            ManipulationModel.ManipulationToolTabIndex = -1;
            InteractionState state;
            if (SelectionModel.HasSelection)
            {
                state = InteractionState.Selected;
            }
            else
            {
                state = InteractionState.Initialized;
            }

            UpdateState(state);
            SwitchToManipulationPanel();
            _objectInteractionMediator.ChangePanelMode(ObjectInteractionMode.Selection);
            _selectionPanelMediator.SetSelectionMode(SelectionModes.NoSelection);
            OnStateChanged();
        }

        private void SwitchToSelectionPanel()
        {
            if (PanelMode != ObjectInteractionMode.Manipulation)
            {
                return;
            }

            _objectInteractionMediator.ChangePanelMode(ObjectInteractionMode.Selection);
        }

        private void SwitchToManipulationPanel()
        {
            if (PanelMode != ObjectInteractionMode.Selection)
            {
                return;
            }

            _objectInteractionMediator.ChangePanelMode(ObjectInteractionMode.Manipulation);
        }

        private void OnDestroy()
        {
            // Clears all subscribers so nothing is notified after destruction, and detaches from
            // scene model confirmations.
            StateChanged = null;
            _sceneManagementMediator.ModelsConfirmed -= SceneManager_ModelsConfirmed;
        }

        #endregion
    }
}
