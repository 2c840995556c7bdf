/*
 * Shows the progress of a scene save as three steps (scene item, model copy and model export),
 * each with its own set of icons. SceneSavingPendingPanelHandler passes each step's new state to
 * the matching item handler. That handler records the state and then shows the icon for it on the
 * main thread.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneSavePanelItemStateHandler : CalriNiaGUIElement
    {
        [SerializeField] private GameObject _iconFailed;
        [SerializeField] private GameObject _iconPending;
        [SerializeField] private GameObject _iconSucceeded;

        /// <summary>
        /// Starts as Pending, so Start shows the pending icon before any update arrives.
        /// </summary>
        private SceneSavingState _currentState = SceneSavingState.Pending;

        private void Start() => UpdateState(_currentState);

        public void UpdateState(SceneSavingState state)
        {
            // This is Unity's overloaded null check, which skips calls that arrive after this
            // component has been destroyed.
            if (!this)
            {
                return;
            }

            _currentState = state;

            // The icon switch is queued to the main thread. The state is read when the queued call
            // runs, so if several updates are queued, each run shows the latest state.
            CalnoDex.EnqueueActionToMainThreadQueue(UpdateIcons);
        }

        private void UpdateIcons()
        {
            if (_iconFailed)
            {
                _iconFailed.SetActive(_currentState == SceneSavingState.Failed);
            }

            if (_iconPending)
            {
                _iconPending.SetActive(_currentState == SceneSavingState.Pending);
            }

            if (_iconSucceeded)
            {
                _iconSucceeded.SetActive(_currentState == SceneSavingState.Succeeded);
            }
        }
    }

    public class SceneSavingPendingPanelHandler : CalriNiaGUIElement
    {
        [SerializeField] private SceneSavePanelItemStateHandler _sceneItemStateHandler;
        [SerializeField] private SceneSavePanelItemStateHandler _copyModelsStateHandler;
        [SerializeField] private SceneSavePanelItemStateHandler _exportModelsStateHandler;

        public void UpdateSceneItemSaveState(SceneSavingState state) => _sceneItemStateHandler.UpdateState(state);

        public void UpdateModelCopyState(SceneSavingState state) => _copyModelsStateHandler.UpdateState(state);

        public void UpdateModelExportState(SceneSavingState state) => _exportModelsStateHandler.UpdateState(state);
    }
}
