/*
 * Tracks the scene-file and model-export save states and forwards every state change to the
 * mediator. It finalizes the save once neither state is Pending. Scene saving and model export
 * each store their last state here, which HasPendingTasks checks in that order. Finalization can
 * be attempted from several completion paths and only acts when both are settled.
 */
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneExportStateHandler
    {
        private SceneExporter _exporter;
        private SceneSavingState _modelExportState;
        private SceneSavingState _sceneSavingState;
        private SceneManagementMediator _sceneMediator => _exporter.SceneMediator;

        public SceneExportStateHandler(SceneExporter exporter)
        {
            _exporter = exporter;
        }

        /// <summary>
        /// Only forwards the copy state; it is not stored, so it never holds back finalization.
        /// </summary>
        public void UpdateModelCopyState(SceneSavingState newState)
        {
            _sceneMediator.OnModelCopyStateChanged(newState);
        }

        public void UpdateSceneExportState(SceneSavingState newState)
        {
            _sceneSavingState = newState;
            _sceneMediator.OnSceneExportStateChanged(newState);
        }

        public void UpdateModelExportState(SceneSavingState newState)
        {
            _modelExportState = newState;
            _sceneMediator.OnModelExportStateChanged(newState);
        }


        /// <summary>
        /// Does nothing while model export or scene saving is still Pending. Otherwise it resets
        /// the changed-object tracker before sending the save-finished and export-finished
        /// notifications.
        /// </summary>
        public void UpdateSceneFinalizationState()
        {
            if (HasPendingTasks())
            {
                return;
            }
            _sceneMediator.Services.SceneChangedObjectManager.Reset();

            _sceneMediator.OnSceneSaveFinished();
            _sceneMediator.NotifyExportFinished();
        }

        private bool HasPendingTasks()
        {
            if (IsStatePending(_modelExportState, "Model exporting"))
            {
                return true;
            }

            if (IsStatePending(_sceneSavingState, "Scene saving"))
            {
                return true;
            }

            return false;
        }

        private bool IsStatePending(SceneSavingState state, string debugMessage)
        {
            switch (state)
            {
                // A failed step is logged but counts as settled, so finalization still proceeds
                // after a failure.
                case SceneSavingState.Failed:
                {
                    Debug.LogError($"{debugMessage} completed with error", _sceneMediator);
                    return false;
                }
                    
                case SceneSavingState.Pending:
                {
                    return true;
                }
                    
                case SceneSavingState.None:
                default:
                {
                    return false;
                }
            }
        }
    }
}
