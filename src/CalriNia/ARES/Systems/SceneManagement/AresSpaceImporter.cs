/*
 * Rebuilds a space and its content from a deserialized scene item. ImportSpace records the space
 * item, adds a description when missing and instantiates an empty space in the active scene. It
 * then applies saved root transforms to the registry's active space. CreateSpaceContent follows a
 * fixed order: models, measurements, menus, annotations, media files, and finally hand snapshots
 * on the thread pool. Each step that touches Unity objects switches to the main thread first.
 * Models are not built here; each one is passed to AresSceneImporter.LoadLocalModelAsync, which
 * completes it through the CAD import event.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.VeldeLin.Core.Application;
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.Services.FileIOService;
using Cysharp.Threading.Tasks;


namespace CalriNia.ARES.Systems.SceneManagement
{   
    public class AresSpaceImporter
	{
		
		[Inject] private SceneManagementMediator _mediator;

		private HandCaptureSerializer _handCaptureSerializer => _mediator.HandCaptureSerializer;
		private SceneObjectRegistry _registry => _mediator.SceneObjectRegistry;
		
		private MultimediaToolGUIMediator _multimediaToolGUIMediator => _mediator.MultimediaToolGUIMediator;
        
		public async UniTask ImportSpace(AresSceneItem sceneItem)
		{
			AresSpaceItem spaceItem = sceneItem.GetSpaceItemCollection();
			// Stored first so later readers of SerializationData.SpaceItem, such as
			// AresSceneImporter.AddImportedModel, see this scene's item; it is set again once the
			// space exists.
			_registry.SerializationData.SetSpaceItem(spaceItem);

			#region Create SpaceItemDescription
			// Only a saved item without a description gets a fresh one built from the registry.
			if (spaceItem.ItemDescription == null)
			{
				SpaceItemDescription itemDescription = new SpaceItemDescription(_registry);
				spaceItem.ItemDescription = itemDescription;
				
            }
            #endregion

            AresSpace space = _registry.SceneBuilder.InstantiateEmptySpace();
            TransformInfo transformInfo = spaceItem.GetTransformCollection();            
            // The saved active flag decides whether the new space starts visible.
            space.gameObject.SetActive(transformInfo.IsActive);
            _registry.SerializationData.SetSpaceItem(spaceItem);

            _registry.ActiveScene.AddSpace(space);

            // UpdateSpaceRootsTransform works on the registry's ActiveSpace rather than on the
            // local space variable.
            UpdateSpaceRootsTransform(sceneItem);
            await this.CreateSpaceContent(spaceItem);
        }

        private void UpdateSpaceRootsTransform(AresSceneItem sceneItem)
        {
            SpaceRootsTransformData spaceRootsTransformData = sceneItem.SpaceRootsTransformData;
            // Scenes saved without root transform data keep the default transforms of the new
            // space's roots.
            if(spaceRootsTransformData == null)
            {
                return;
            }


			AresSpace activeSpace = this._registry.ActiveSpace;
			// Each saved transform is applied to its matching root on the space: the space itself,
			// imported objects, tools, annotations, measurements and hand snapshots.
			spaceRootsTransformData.SpaceRoot.SetTransformOnly(activeSpace.transform);
            spaceRootsTransformData.SpaceObjectsRoot.SetTransformOnly(activeSpace.ImportedObjectsRoot);
            spaceRootsTransformData.SpaceToolsRoot.SetTransformOnly(activeSpace.SpaceToolsRoot);
            spaceRootsTransformData.AnnotationRoot.SetTransformOnly(activeSpace.AnnotationRoot);
            spaceRootsTransformData.MeasurementRoot.SetTransformOnly(activeSpace.MeasurementsRoot);
            spaceRootsTransformData.HandCaptureRoot.SetTransformOnly(activeSpace.HandSnapshotRoot);
        }

        
        private async UniTask CreateSpaceContent(AresSpaceItem spaceItem)
        {
            if (spaceItem.HasModelItems())
            {
                await UniTask.SwitchToMainThread();
                List<ModelDataItem> modelDataItems = spaceItem.GetModelItems();
                // Models are handled one after another. Each await covers the file check and the
                // start of the import; the saved transform is applied later in the
                // import-completed handler.
                await this.CreateModelsAsync(modelDataItems);
            }

            if (spaceItem.HasMeasurementItems())
            {
                await UniTask.SwitchToMainThread();
                List<DistanceItem> measurementItems = spaceItem.GetMeasurementItems();
                this.CreateMeasurements(measurementItems);
            }

            if (spaceItem.HasMenuItems())
            {
                await UniTask.SwitchToMainThread();
                List<SaveMenuDataItem> saveMenuDataItems = spaceItem.GetMenuItems();
                this.CreateMenus(saveMenuDataItems);
            }

            await this.CreateAnnotations();
            await this.CreateMediaFilesAsync();
            // Hand snapshot work starts on the thread pool; the caller switches back to the main
            // thread once this method returns.
            await UniTask.SwitchToThreadPool();

            if (_handCaptureSerializer != null && _mediator != null)
            {
                await _handCaptureSerializer.Initialize(_mediator);

                await _handCaptureSerializer.DeserializeHandSnapshots();
            }

        }

        private async UniTask CreateAnnotations()
        {
            await UniTask.SwitchToMainThread();
            // Reads the scene item that AresSceneImporter.ImportSpace stored before this import
            // began.
            AnnotationsData annotationsData = _registry.SerializationData.ActiveSceneItem.AnnotationData;
            if (annotationsData == null)
            {
                return;
            }

            _registry.AnnotationManager.CreateAnnotations(annotationsData, false);
        }
        
        private async UniTask CreateMediaFilesAsync()
        {
            await UniTask.SwitchToMainThread();
            // A null media list leaves the multimedia tool without loaded data.
            List<MultimediaSaveDataItem> mediaFilesDatas = _registry.SerializationData.ActiveSceneItem.MultimediaSaveData.MediaFiles;
            if (mediaFilesDatas == null)
            {
                return;
            }

            _multimediaToolGUIMediator.LoadSavedData(mediaFilesDatas);
        }

        private void CreateMenus(List<SaveMenuDataItem> saveMenuDataItems)
        {
            List<MenuData> menuDatas = new List<MenuData>();
            foreach (SaveMenuDataItem item in saveMenuDataItems)
            {
                try
                {
                    // Enum.Parse is case-sensitive here and throws for a name outside
                    // MainMenuItemId; the catch logs it and skips only that entry, so the other
                    // menus still load.
                    MainMenuItemId menuId = (MainMenuItemId)Enum.Parse(typeof(MainMenuItemId), item.MenuIdString);
                    TransformInfo transformInfo = item.TransformInfo;
                    MenuData menuData = new MenuData(menuId, transformInfo);
                    menuDatas.Add(menuData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }

            // Called even when every entry failed, in which case the list is empty.
            _registry.OnMenusLoaded(menuDatas);
        }

        private void CreateMeasurements(List<DistanceItem> measurementItems)
        {
            List<DistanceItem> measurementItemsList = measurementItems.ToList();

            MeasurementManager measurementManager = _registry.MeasurementManager;

            foreach (DistanceItem item in measurementItemsList)
            {
                // Loaded measurements are interactable only if the measurement panel is open at
                // load time.
                item.IsInteractable = measurementManager.IsPanelOpened;
                DistanceMeasurement measurement = MeasurementFactory.CreateMeasurement(item);
                measurementManager.AddMeasurement(measurement);
            }
        }

        private async UniTask CreateModelsAsync(List<ModelDataItem> modelDataItems)
        {
            foreach (ModelDataItem modelDataItem in modelDataItems)
            {
                var activeSceneRegistry = _registry.SceneManager;
                // ShowLoadingCube is false, so restored models load without the loading cube.
                var modelArgs = new ModelImportArgs(new CalriNiaFile(modelDataItem.GetItemDisplayPath()))
                {
                    ModelItem = modelDataItem,
                    ShowLoadingCube = false
                };

                await activeSceneRegistry.SceneImporter.LoadLocalModelAsync(modelArgs);
            }
        }
    }
}
