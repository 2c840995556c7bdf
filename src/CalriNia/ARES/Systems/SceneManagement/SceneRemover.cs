/*
 * Removes models from the scene and clears scene tools. DestroySceneFileAsync unregisters a file's
 * network ids, locates its model folder under the active scene's space, destroys its GameObjects
 * and meshes, and then asks file sharing to destroy the shared content. Each folder found on the
 * way is added to TemporaryRemovedDirectories and kept there until ResetAsync clears the list.
 * Models still importing only raise registry notifications and are not torn down. ClearModelsAsync
 * handles local files first and remote-only files second, and ResetAsync clears measurements,
 * annotations, hand snapshots, cross sections, media and the registry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneRemover
    {
        private const string MODELDATA_FOLDER = "ModelData";

        public List<ICalriNiaDirectory> TemporaryRemovedDirectories => _tempRemovedDirectories;
        /// <summary>
        /// Folders recorded here are only collected by this class and are not deleted by it.
        /// ResetAsync empties the list.
        /// </summary>
        private readonly List<ICalriNiaDirectory> _tempRemovedDirectories = new List<ICalriNiaDirectory>();
        [Inject] private SceneManagementMediator _mediator;
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;

        private MeasurementManager _measurementManager => _mediator.MeasurementManager;
        private AnnotationManager _annotationManager => _mediator.AnnotationManager;
        private SceneObjectRegistry _registry => _mediator.SceneObjectRegistry;
        private FileSharingMediator _fileSharingMediator => _mediator.FileSharingMediator;
        private ComparingToolMediator _comparingToolMediator => _mediator.ComparingToolMediator;

        private MultimediaToolGUIMediator _multimediaToolGUIMediator => _mediator.MultimediaToolGUIMediator;

        private StackToolMediator _stackToolMediator => _mediator.StackToolMediator;

        /// <summary>
        /// Deletion starts with IsCalledFromNetwork false, and local removal finishes before the
        /// shared content is destroyed.
        /// </summary>
        public async UniTask DestroySceneFileAsync(SceneFileInfo sceneFileInfo)
        {
            await UniTask.SwitchToMainThread();
            FolderDeleteInfo deleteInfo = new FolderDeleteInfo
            {
                SceneFile = sceneFileInfo,
                IsCalledFromNetwork = false
            };

            await DeleteModelAsync(deleteInfo);
            await _fileSharingMediator.DestroySharedContentAsync(sceneFileInfo);
        }
        public async UniTask DeleteModelAsync(FolderDeleteInfo deletionInfo )
        {
            // Network ids are removed from the registry before any local teardown starts.
            _fileSharingMediator.RemoveNetworkIdsFromRegistry(deletionInfo.SceneFile);
            await RemoveModelFromFolderAsync(deletionInfo);
        }

        /// <summary>
        /// After moving to the task pool, each DestroySceneFileAsync call switches back to the main
        /// thread for its own work. Local files are destroyed before remote-only files.
        /// </summary>
        public async UniTask ClearModelsAsync()
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            await DestroyLocalModelsNetworkWideAsync();
            await DestroyAllRemoteModelsLocallyAsync();
        }

        /// <summary>
        /// Measurements are cleared through the mediator here, whereas ResetAsync calls the
        /// measurement manager directly.
        /// </summary>
        public async UniTask ClearMeasurementsAsync()
        {
            await _mediator.RemoveAllMeasurements();
        }

        public async UniTask ClearAnnotationsAsync()
        {
            // This passes false to RemoveAllAnnotationsAsync, while ResetAsync passes true for the
            // same call.
            await _annotationManager.RemoveAllAnnotationsAsync(false);
        }

        public void ClearStackTool()
        {
            _stackToolMediator.RemoveAll();
        }

        public void ClearComparingTool()
        {
            _comparingToolMediator.RemoveAll();
        }

        public void ClearAllActiveCrossSections()
        {
            _mediator.CrossSectionMediator.ClearAllActiveWidgets(true);
        }
        
        public void ClearMultimediaTool()
        {
            _multimediaToolGUIMediator.DeleteAllMediaItems();
        }
        
        public async UniTask DestroyLocalModelsNetworkWideAsync()
        {
            IReadOnlyList<SceneFileInfo> sceneFiles = _registry.GetLocalSceneFiles();

            foreach (SceneFileInfo sceneFile in sceneFiles)
            {
                await DestroySceneFileAsync(sceneFile);
            }
        }

        private async Task DestroyAllRemoteModelsLocallyAsync()
        {
            List<SceneFileInfo> sceneFiles = _registry.GetRemoteOnlyFiles();

            foreach (SceneFileInfo sceneFileInfo in sceneFiles)
            {
                await DestroySceneFileAsync(sceneFileInfo);
            }
        }

        private async UniTask RemoveModelAsync(FolderDeleteInfo deletionInfo)
        {
            // A folder is recorded only when the lookup in RemoveModelsFromSpaceAsync confirmed
            // that it exists.
            await UniTask.SwitchToMainThread();

            if (deletionInfo.HasFoundDirectory)
            {
                _tempRemovedDirectories.Add(deletionInfo.Directory);
            }

            DestroyModel(deletionInfo);
        }

        private void DestroyModel(FolderDeleteInfo deletionInfo)
        {
            SceneFileInfo model = deletionInfo.SceneFile;
            // A null SceneFile, which RemoveModelFromFolderAsync sets for files without local
            // data, makes this method do nothing.
            if (model == null || !model.HasLocalData) return;

            SceneFileContainer container = model.LocalModelData;

            // A container still in the Pending state gets only the import-progress notifications;
            // it is not removed from the space or the registry here.
            if (container.CurrentState == ContainerState.Pending)
            {
                UpdatePendingState(container, model);
                return;
            }

            // OnBeforeModelDeleted fires before anything is torn down, and OnAfterModelDeleted
            // fires after RemoveModel, so listeners observe the model in both states.
            _registry.OnBeforeModelDeleted(model);

            RemoveModelFromSpace(container.ImportID);
            Queue<Transform> queue = new Queue<Transform>(container.Roots);

            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                // Models with the ".manifest" extension keep their meshes, because cleanMaterial
                // is false for them; their GameObjects are still destroyed.
                bool cleanMaterial = model.LocalModelData.Extension != ".manifest";
                // Unity objects that were already destroyed compare equal to null, so roots
                // removed earlier are skipped.
                if (t != null && t.gameObject != null)
                {
                    CleanGameObjectDestroy(t.gameObject, cleanMaterial);
                }

            }

            _registry.RemoveModel(deletionInfo);
            _registry.OnAfterModelDeleted(model);
        }

        private void UpdatePendingState(SceneFileContainer container, SceneFileInfo model)
        {
            // The notification depends on import progress: at 0.5 the registry is told the
            // import-process object was deleted, and from 0.7 upward it is told the model was
            // deleted from the loading cube.
            if (container.Progress < 0.7f)
            {
                _registry.OnImportProcessObjectDeleted(container.ImportID);
            }
            else
            {
                _registry.OnModelDeletedFromLoadingCube(container.ImportID);
            }

            _registry.OnAfterModelDeleted(model);
        }

        private void RemoveModelFromSpace(int importId)
        {
            AresSpace visibleSpace = _registry.ActiveSpace;
            // Only the first model with a matching import id is removed from the space and the
            // serialization data. The serialization item is then marked as changed.
            var models = visibleSpace.Models.Where(model => model.ImportId == importId).ToList();
            if (models.Count > 0)
            {
                var model = models[0];
                visibleSpace.RemoveModel(model);
                _mediator.SceneObjectRegistry.SerializationData.RemoveModel(model);
                _mediator.SceneObjectRegistry.OnSerializationItemChanged();
            }
            else
            {
                Debug.LogWarning($"Removing unknown model behaviour and model item, import ID: {importId}");
            }
        }

        private void CleanGameObjectDestroy(GameObject obj, bool cleanMeshMaterial = true)
        {
            if (obj == null) return;

            MeshFilter[] meshFilters = obj.GetComponentsInChildren<MeshFilter>();

            foreach (MeshFilter meshFilter in meshFilters)
            {
                var mesh = meshFilter.sharedMesh;
                var dict = _registry.UsedMeshCount;

                // Shared meshes are reference counted. A mesh counted 2 drops to 1 and is kept;
                // when a later removal brings it to 0, it is destroyed. Meshes the registry does
                // not track are destroyed straight away.
                if (dict.ContainsKey(mesh))
                {
                    dict[mesh]--;

                    if (dict[mesh] > 0)
                    {
                        continue;
                    }
                }

                if (cleanMeshMaterial)
                {
                    // The mesh is destroyed immediately, while Object.Destroy below defers
                    // destruction of the GameObject to the end of the frame.
                    Object.DestroyImmediate(meshFilter.sharedMesh);
                }
            }

            Object.Destroy(obj);
        }

        private async UniTask RemoveModelFromFolderAsync(FolderDeleteInfo deletionInfo )
        {
            // Files without local data, and non-local imports in the next check, skip the folder
            // lookup and are removed with HasFoundDirectory false.
            if (!deletionInfo.SceneFile.HasLocalData)
            {
                deletionInfo.SceneFile = null;
                deletionInfo.HasFoundDirectory = false;
                await RemoveModelAsync(deletionInfo);
                return;
            }

            if (!deletionInfo.SceneFile.IsLocalImport)
            {
                deletionInfo.HasFoundDirectory = false;
                await RemoveModelAsync(deletionInfo);
                return;
            }

            await RemoveModelsFromSpaceAsync(deletionInfo);
        }

        private async UniTask RemoveModelsFromSpaceAsync(FolderDeleteInfo deletionInfo)
        {
            AresSceneItem sceneItem = _mediator.SerializationData.ActiveSceneItem;
            ICalriNiaDirectory sceneDirectory = await _mediator.SceneStartDirectory
                                                               .GetSubDirectoryAsync(sceneItem.Name);

            // Each level of the scene, space and ModelData path is checked in turn; if any level
            // is missing, the model is still destroyed, just without a recorded folder.
            if (!await sceneDirectory.ExistsAsync())
            {
                await RemoveModelAsync(deletionInfo);
                return;
            }

            AresSpaceItem spaceItemCollection = sceneItem.GetSpaceItemCollection();
            ICalriNiaDirectory spaceDirectory = await sceneDirectory.GetSubDirectoryAsync(spaceItemCollection.Name);

            if (!await spaceDirectory.ExistsAsync())
            {
                await RemoveModelAsync(deletionInfo);
                return;
            }

            ICalriNiaDirectory modelDirectory =
                    await spaceDirectory.GetSubDirectoryAsync(MODELDATA_FOLDER);

            if (!await modelDirectory.ExistsAsync())
            {
                await RemoveModelAsync(deletionInfo);
                return;
            }

            ModelDataItem spaceModelItem =
                    spaceItemCollection.GetModelItems()
                                       .FirstOrDefault(item => item.ImportId == deletionInfo.SceneFile.LocalModelData.ImportID);

            if (spaceModelItem != null)
            {
                // The folder name is the model name up to its first dot, with any path prefix
                // dropped. For example, "parts/pump.step" becomes "parts/pump" and then "pump".
                string folderName = spaceModelItem.Name.Split('.')[0]
                                                  .Split('/', '\\')
                                                  .Last();

                ICalriNiaDirectory folder = await modelDirectory.GetSubDirectoryAsync(folderName);

                bool exists = await folder.ExistsAsync();
                // Directory is set even when the folder does not exist, but HasFoundDirectory
                // stays false, so RemoveModelAsync does not record it.
                deletionInfo.Directory = folder;
                deletionInfo.HasFoundDirectory = exists;
            }
            else
            {
                deletionInfo.HasFoundDirectory = false;
            }

            await RemoveModelAsync(deletionInfo);
        }

        public async UniTask ResetAsync()
        {
            // The tool clearing runs on the main thread, and the recorded folders are discarded
            // only after the registry and the active scene have been reset.
            await UniTask.SwitchToMainThread();
            await _measurementManager.RemoveAllMeasurementsAsync(true);
            await _annotationManager.RemoveAllAnnotationsAsync(true);
            _handCapturePanelGUIMediator.RemoveAllHandSnapshots(true);
            ClearAllActiveCrossSections();
            ClearMultimediaTool();
            _registry.ResetScene();
            _registry.ActiveScene.Reset();
            _tempRemovedDirectories.Clear();
        }
    }
}
