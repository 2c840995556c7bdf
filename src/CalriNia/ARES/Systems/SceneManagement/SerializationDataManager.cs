/*
 * Keeps the in-memory save state of the active scene and its current space, and turns scene
 * changes into updates on those items. UpdateScene must run first: it builds a new scene item and
 * space item. After that, model, measurement and menu calls act on SpaceItem, and media calls act
 * on ActiveSceneItem. A dictionary links live models to their saved ModelDataItem so transform
 * changes can be written back. Most changes are reported to the injected SceneObjectRegistry.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SerializationDataManager
    {
        [Inject]
        private SceneObjectRegistry _registry;

        /// <summary>
        /// Links each live model to its saved item; only AddModelItem and AddLocalModel fill it,
        /// and only tracked models receive transform updates.
        /// </summary>
        private readonly Dictionary<AresModel, ModelDataItem> _modelItemMap = new Dictionary<AresModel, ModelDataItem>();

        public AresSceneItem ActiveSceneItem;
        public AresSpaceItem SpaceItem;

        private bool _hasSpaceItem => SpaceItem != null;

        public void SetSceneItem(AresSceneItem sceneItem)
        {
            ActiveSceneItem = sceneItem;
        }

        public void SetSpaceItem(AresSpaceItem spaceItem)
        {
            SpaceItem = spaceItem;
        }

        public void AddModelItem(AresModel model, ModelDataItem modelItem)
        {
            if (!_modelItemMap.ContainsKey(model))
            {
                _modelItemMap.Add(model, modelItem);
            }
            else
            {
                _modelItemMap[model] = modelItem;
            }
        }

        /// <summary>
        /// Resets the held items before dropping the references, so any other holder of those
        /// objects also sees them emptied.
        /// </summary>
        public void Reset()
        {
            if (ActiveSceneItem != null)
                ActiveSceneItem.Reset();

            if (SpaceItem != null)
                SpaceItem.Reset();
            
            ActiveSceneItem = null;
            SpaceItem = null;
            _modelItemMap.Clear();
        }
    

        public bool HasModelItem(AresModel model)
        {
            return _modelItemMap.ContainsKey(model);
        }

        /// <summary>
        /// Removes the model from the space's collection even when it is not in the map; the map
        /// entry is removed only if present.
        /// </summary>
        public void RemoveModel(AresModel model)
        {
            if (!(SpaceItem != null) || model == null)
                return;
            SpaceItem.RemoveModel(model.transform);
            if (!HasModelItem(model))
                return;
            _modelItemMap.Remove(model);
        }

        public ModelDataItem GetModelItem(AresModel aresModel)
        {
            _modelItemMap.TryGetValue(aresModel, out var value);
            return value;
        }

        /// <summary>
        /// Needs SpaceItem to be set. The new item carries the model's ImportId and is stored in
        /// the space and tracked for transform updates before the registry is told.
        /// </summary>
        public void AddLocalModel(AresModel model)
        {
            var modelItem = new ModelDataItem(model)
            {
                ImportId = model.ImportId
            };
            SpaceItem.AddModel(modelItem);
            
            AddModelItem(model, modelItem);
            
            _registry.OnSerializationItemChanged();
        }


        public void UpdateMenus(List<MenuData> allOpenMenus)
        {
            SpaceItem.UpdateMenus(allOpenMenus);
        }

        public void UpdateScene(AresScene newScene)
        {
            var aresSceneItem = new AresSceneItem
            {
                SceneRegistry = _registry
            };

            ActiveSceneItem = aresSceneItem;

            // Models copied here from the active space are not put into _modelItemMap, so
            // UpdateModelTransform ignores them until AddModelItem tracks them.
            var newAresSpaceItem = CreateAresSpaceItem(newScene.ActiveSpace);
            SetSpaceItem(newAresSpaceItem);

            ActiveSceneItem.AddSpaceItem(newAresSpaceItem);
        }

        private AresSpaceItem CreateAresSpaceItem(AresSpace space)
        {
            var itemDescr = new SpaceItemDescription(space)
            {
                SceneRegistry = _registry,
            };
            if (space.HasModels)
            {
                foreach (var model in space.Models)
                {
                    var modelDataItem = new ModelDataItem(model);
                    itemDescr.AddModelItem(modelDataItem);
                }
            }
            return new AresSpaceItem(itemDescr);
        }

        /// <summary>
        /// The factory picks the item type for the measurement; adding it replaces any stored
        /// measurement with the same Id.
        /// </summary>
        public void AddMeasurement(DistanceMeasurement measurement)
        {
            var measurementItem = MeasurementFactory.CreateMeasurementItem(measurement);
            AddMeasurementItem(measurementItem);

            _registry.OnSerializationItemChanged();
        }

        /// <summary>
        /// Without a space item this only logs and returns; no registry notification follows a
        /// removal.
        /// </summary>
        public void RemoveMeasurementItem(DistanceMeasurement measurement)
        {
            if (!_hasSpaceItem)
            {
                Debug.LogError("Removing Model from unknown construction space: ! Maybe the space item was not added?");
                return;
            }
            
            SpaceItem.RemoveMeasurement(measurement.Id);
        }


        private void AddMeasurementItem(DistanceItem measurementItem)
        {
            SpaceItem.AddMeasurement(measurementItem);
        }


        /// <summary>
        /// Untracked models are skipped; tracked ones get their changed transforms written, and the
        /// scene manager, not the registry, is notified.
        /// </summary>
        public void UpdateModelTransform(ModelTransformUpdateInfo updateInfo)
        {
            var aresModel = updateInfo.AresModel;
            if (!HasModelItem(aresModel))
                return;
            GetModelItem(aresModel).UpdateTransforms(updateInfo.ChangedTransforms);
            _registry.SceneManager.OnSceneItemChanged();
        }

        /// <summary>
        /// Media calls all go through ActiveSceneItem, so they need UpdateScene or SetSceneItem
        /// first; removal uses List.Remove, which drops only the first equal entry.
        /// </summary>
        public void AddMediaFile(MultimediaSaveDataItem mediaFile)
        {
            ActiveSceneItem.AddMediaFile(mediaFile);
        }

        public List<MultimediaSaveDataItem> GetMediaFiles()
        {
            return ActiveSceneItem.MultimediaSaveData.MediaFiles;
        }

        public void RemoveMediaFile(MultimediaSaveDataItem mediaItem)
        {
            ActiveSceneItem.MultimediaSaveData.MediaFiles.Remove(mediaItem);
        }
    }
}
