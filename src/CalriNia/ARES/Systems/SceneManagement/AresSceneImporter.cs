/*
 * Loads a saved scene file into the running app and places CAD models as their imports finish.
 * ImportSceneAsync reads and deserializes the file on the thread pool, then validates or repairs
 * it. It then resets the registry, model merger and serialization data on the main thread and
 * hands the scene item to AresSpaceImporter. Models restored from a scene come back through
 * LoadLocalModelAsync, which starts a CAD import and stamps its import id into the saved item. The
 * import-completed handler, subscribed only between RegisterCadImportEvents and
 * DeregisterCadImportEvents, attaches an AresModel to the new root. It uses that id to reapply the
 * saved transform, adds the model to the active space and notifies the mediator.
 */
using System.Linq;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.Services.FileIOService;
using UnityEngine;
using Zenject;
using Cysharp.Threading.Tasks;
using System.IO;
using System;


namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresSceneImporter
    {
        [Inject] private SceneManagementMediator _sceneManager;

        [Inject] private AresSpaceImporter _spaceImporter;

        /// <summary>
        /// Set and cleared only by the register and deregister methods, so the handler is attached
        /// at most once; it also gates the finished notification to the mediator.
        /// </summary>
        private bool _isImportEventsRegistered;

        /// <summary>
        /// These properties read through the mediator on every access, so they follow whatever
        /// deserializer, registry or handler the mediator currently holds.
        /// </summary>
        private SceneDeserializer _deserializer => _sceneManager.Deserializer;

        public SceneObjectRegistry SceneRegistry => _sceneManager.SceneObjectRegistry;
        private SerializationDataManager _serializationData => SceneRegistry.SerializationData;

        public CADImportProgressHandler CadImportProgressHandler => _sceneManager.CadImportProgressHandler;

        private SceneChangedObjectManager SceneChangedObjectManager =>
            this._sceneManager.Services.SceneChangedObjectManager;

        protected Transform Root => CalnoDex.AppWorldService.ModelRoot.transform;
        
        public async UniTask ImportSceneAsync(ICalriNiaFile pickedFile)
        {
            // Yielding first hands control back to the caller before the work moves to the thread
            // pool, so the file read and deserialization run off the main thread.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            var fileBytes = File.ReadAllBytes(pickedFile.FullSystemPath);
            var sceneItem = await _deserializer.DeserializeSceneAsync(fileBytes);

            // Repair is tried only when validation fails; if repair also fails the method returns
            // before Reset, so the currently loaded scene is left as it was.
            if (!sceneItem.IsValid() && !sceneItem.Repair())
            {
                Debug.LogError($"Imported scene was invalid and could not be repaired.");
                return;
            }

            sceneItem.SceneRegistry = SceneRegistry;
            // Reached only for a valid or repaired scene, and it runs before the existing content
            // is reset and rebuilt.
            SceneChangedObjectManager.StopWatching();

            await UniTask.SwitchToMainThread();
            // Reset touches Unity objects and so runs after the switch to the main thread; it must
            // precede SetSceneItem so the new item goes into cleared serialization data.
            Reset();
            await ImportSpace(sceneItem);

        }

        private async UniTask ImportSpace(AresSceneItem sceneItem)
        {
            await UniTask.SwitchToMainThread();
            // Stored before the space import because the space importer reads ActiveSceneItem from
            // this data when creating annotations and media files.
            _serializationData.SetSceneItem(sceneItem);
            await _spaceImporter.ImportSpace(sceneItem);
            // The space import finishes on the thread pool while hand snapshots are deserialized,
            // so control returns to the main thread before the registry is notified.
            await UniTask.SwitchToMainThread();
            SceneRegistry.OnSceneLoaded();
            _sceneManager.StartToWaitForSceneImport();
        }

        private void Reset()
        {
            SceneRegistry.ResetScene();
            _sceneManager.ModelMerger.Reset();
            _serializationData.Reset();
        }

        /// <summary>
        /// Handles CAD import finish the state change event.
        /// </summary>
        /// <param name="sender">Who the sender is.</param>
        /// <param name="progressContainer">The event data.</param>
        private void CadImportProgressHandler_FinishedImportAndPlacedFile(object sender, CADImportProgressContainer progressContainer)
        {
            // add new model & restore serialization data
            AresModel model = this.ImportModel(progressContainer);
            // Null when no scene file is registered for the import id; the model is then neither
            // added, marked completed nor reported as finished.
            if (model == null)
            {
                return;
            }
            this.AddImportedModel(model);

            model.UpdateImportState(CalriNia.VeldeLin.Definitions.GeneralImportService.ContainerState.Completed);

            SceneRegistry.UpdateModelChanges();

            OnModelImportFinished(model.ModelFile);
        }

        private AresModel ImportModel(CADImportProgressContainer importProgressData)
        {
            int importID = importProgressData.Arguments.ImportId;

            if (!SceneRegistry.GetSceneFileByLocalImportId(importID, out var modelFile))
            {
                Debug.LogError("Couldn't find SceneFileInfo");
                return null;
            }

            // The component goes on the first root only, so Roots must hold at least one entry or
            // the indexing throws.
            AresModel model = importProgressData.Roots[0].gameObject.AddComponent<AresModel>();

            model.ModelFile = modelFile;
            ICalriNiaFile file = importProgressData.Arguments.File;
            model.FullDisplayPath = file.FullDisplayPath;
            model.FullSystemPath = file.FullSystemPath;
            model.ImportId = importID;
            model.Tree = importProgressData.Tree;
            model.IsLocalModel = modelFile.IsLocalImport;
            model.ModelUpVector = importProgressData.ModelUpVector;

            return model;
        }

        private void AddImportedModel(AresModel aresModel)
        {
            AresSpace space = SceneRegistry.ActiveSpace;
            AresSpaceItem item = SceneRegistry.SerializationData.SpaceItem;
            // A matching saved item takes the early-return path, which skips the local-model
            // registration and the parenting under Root below; the saved transform is applied
            // instead.
            if (item.HasModelItems())
            {
                AresModel updatedModel = UpdatedModelItems(aresModel, item);
                if (updatedModel != null)
                {
                    space.AddModel(updatedModel);
                    SceneRegistry.OnModelAdded(updatedModel);
                    return;
                }
            }

            // Reached when no saved item carries this import id, which is the case for models
            // imported fresh rather than restored from a scene.
            if (aresModel.IsLocalModel)
            {
                _serializationData.AddLocalModel(aresModel);
            }

            space.AddModel(aresModel);
            SceneRegistry.OnModelAdded(aresModel);

            try
            {
                // Only a model with no parent is moved under the app model root; an existing
                // parent is kept.
                if (aresModel.gameObject.transform.parent == null)
                {
                    aresModel.gameObject.transform.SetParent(Root);
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }

        }

        private AresModel UpdatedModelItems(AresModel aresModel, AresSpaceItem spaceItem)
        {
            // Matching works because ImportLocalModelAsync wrote the CAD import id into the saved
            // item; when several items share the id, only the first is used.
            var modelDataItems = spaceItem.GetModelItems().Where(item => item.ImportId == aresModel.ImportId)
                .ToList();

            if (modelDataItems.Count == 0)
            {
                return null;
            }

            var modelDataItem = modelDataItems[0];
            modelDataItem.SceneRegistry = SceneRegistry;
            modelDataItem.Root = aresModel.transform;
            modelDataItem.ApplyTransformInfoToModel(aresModel.transform, aresModel.Tree);
            _serializationData.AddModelItem(aresModel, modelDataItem);

            return aresModel;
        }



        public async UniTask LoadLocalModelAsync(ModelImportArgs args)
        {
            // The existence check runs on the thread pool; a missing file is skipped without any
            // log or import.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            if (await args.ModelFile.ExistsAsync())
            {
                await ImportLocalModelAsync(args);
            }
        }

        private async UniTask ImportLocalModelAsync(ModelImportArgs modelArgs)
        {
            // The CAD import is started back on the main thread.
            await UniTask.SwitchToMainThread();

            CalnoDex.DebugLog("Importing local model...", this);

            ICalriNiaFile modelFile = modelArgs.ModelFile;
            var succeeds = this._sceneManager.CadFileImporter.ImportModel(modelFile, out CalriNia.VeldeLin.Definitions.GeneralImportService.FileImportEventArgs fileImportEventArgs, false);

            if (succeeds)
            {
                // Writing the new id into the saved ModelDataItem lets UpdatedModelItems find it
                // when the completed event arrives for this import.
                modelArgs.AssignItemImportId(fileImportEventArgs.ImportId);
                this.SceneRegistry.AddLocalModel(fileImportEventArgs);
                // Models restored by AresSpaceImporter set this flag to false, so the cube appears
                // only for other callers that keep the default.
                if (modelArgs.ShowLoadingCube)
                {
                    this.CadImportProgressHandler.ShowLoadingCube(fileImportEventArgs.ImportId, true);
                }
            }
            else
            {
                Debug.LogWarning("Failed to import file \"" + modelFile.FullSystemPath + "\"", this._sceneManager);
            }


        }

        private void OnModelImportFinished(SceneFileInfo file)
        {
            if (!this._isImportEventsRegistered)
            {
                return;
            }

            this._sceneManager.OnModelImportFinished(file);
        }
        
        /// <summary>
        /// Registers CAD import events handling.
        /// </summary>
        public void RegisterCadImportEvents()
        {
            // Without this check a second call would subscribe again and every completed import
            // would be handled twice.
            if (_isImportEventsRegistered)
            {
                return;
            }

            _isImportEventsRegistered = true;
            _sceneManager.CadImportProgressHandler.ImportCompleted += CadImportProgressHandler_FinishedImportAndPlacedFile;
        }
        
        public void DeregisterCadImportEvents()
        {
            if (!this._isImportEventsRegistered)
            {
                return;
            }

            this._isImportEventsRegistered = false;
            _sceneManager.CadImportProgressHandler.ImportCompleted -= CadImportProgressHandler_FinishedImportAndPlacedFile;
        }
    }
}
