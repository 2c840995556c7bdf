/*
 * Rebuilds an AresSceneItem tree from a nested binary format in which every level is a run of
 * chunks, each a 4-byte type id, a 4-byte payload length and the payload. DeCombineByteArrays
 * splits one level. Each Deserialize method splits its input, switches on the chunk id to pick the
 * next decoder, and decodes leaf payloads with Sirenix SerializationUtility in binary format. The
 * path runs from scene to space collection and space, then to the model, measurement and menu
 * collections and their items. Models descend further into import settings and transform
 * collections, while hand capture, cross-section and metadata chunks go to injected services
 * rather than into the returned scene.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.SceneManagement.Transforms;
using CalriNia.VeldeLin.Definitions.Transforms;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;
namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneDeserializer
    {
        /// <summary>
        /// Loading a scene with hand capture data replaces this mediator's container as a side
        /// effect.
        /// </summary>
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;
        
        /// <summary>
        /// Loading a scene with cross-section data replaces this mediator's container as a side
        /// effect.
        /// </summary>
        [Inject] private CrossSectionWidgetMediator _crossSectionWidgetMediator;
        
        /// <summary>
        /// Checked to decide whether metadata is loaded at all, and receives the decoded metadata.
        /// </summary>
        [Inject] private MetadataManager _metadataManager;
        
        #region ConvertBytesToSceneItem

        private Task<T> DeserializeBytesToAtomicItem<T>(byte[] content)
        {
            // This runs synchronously and returns an already completed task. Only
            // SerializationAbortException is caught: it is logged and default is returned, which
            // is null for the item classes, so a caller reading a member of the result then throws
            // NullReferenceException. Any other exception propagates to the awaiting caller and
            // ends the load.
            try
            {
                return Task.FromResult(SerializationUtility.DeserializeValue<T>(content, DataFormat.Binary));
            }
            catch (SerializationAbortException e)
            {
                Debug.LogException(e);
                return Task.FromResult<T>(default);
            }
        }

        /// <summary>
        /// Walks the input from offset 0. It reads a type id and a length with BitConverter in
        /// platform byte order, copies the next length bytes as the payload, then advances by 8
        /// plus length. Example: 24 bytes holding id 1 with length 3, then id 2 with length 5,
        /// yield payloads at offsets 8..10 and 19..23 and stop at 24. Empty input gives an empty
        /// list. A header or payload that runs past the end makes Array.Copy throw
        /// ArgumentException, and a negative length throws OverflowException on allocation.
        /// </summary>
        private List<ByteDataItem> DeCombineByteArrays(byte[] input)
        {
            var byteOffset = 0;
            var byteDataItems = new List<ByteDataItem>();
            var accessor = 0;
            while (byteOffset < input.Length)
            {
                var typeBytes = new byte[4];
                Array.Copy(input, byteOffset, typeBytes, 0, 4);
                var typeId = BitConverter.ToInt32(typeBytes, 0);

                var lengthBytes = new byte[4];
                Array.Copy(input, byteOffset + sizeof(int), lengthBytes, 0, 4);
                var byteLength = BitConverter.ToInt32(lengthBytes, 0);

                
                var bytesChunks = new byte[byteLength];
                Array.Copy(input, byteOffset + (2 * sizeof(int)), bytesChunks, 0, byteLength);
                
                var byteWithHeader = new byte[byteLength+(2 * sizeof(int))];
                Array.Copy(input, byteOffset, byteWithHeader, 0, byteLength+(2 * sizeof(int)));
               
                // Steps past both 4-byte header fields and the payload so the loop lands on the
                // next chunk header; the loop ends when this reaches the input length exactly.
                byteOffset = byteOffset + (2 * sizeof(int)) + byteLength;
                var byteItemStruct = new ByteDataItem(typeId, bytesChunks);
                byteDataItems.Add(byteItemStruct);
                accessor++;
            }

            return byteDataItems;
        }

        /// <summary>
        /// Decodes the top-level chunks in order into a new scene item that starts with the default
        /// name. Ids that match no case are skipped. A repeated id overwrites the earlier result,
        /// because AddItem and the field assignments both replace.
        /// </summary>
        public async UniTask<AresSceneItem> DeserializeSceneAsync(byte[] bytes)
        {
            var newSceneItem = new AresSceneItem();

            var byteItems = this.DeCombineByteArrays(bytes);

            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;
                switch (typeId)
                {
                    // Name, version and time each set the scene property and are also stored as a
                    // child item under the item's own key, so both stay in step after loading.
                    case (int) AresSceneItemId.Name:
                        var nameItem = await this.DeserializeBytesToAtomicItem<SceneNameItem>(item);
                        newSceneItem.Name = nameItem.Value;
                        newSceneItem.AddItem(nameItem);
                        break;

                    case (int) AresSceneItemId.VersionNumber:
                        var versionItem = await this.DeserializeBytesToAtomicItem<SceneVersionItem>(item);
                        newSceneItem.Version = versionItem.Value;
                        newSceneItem.AddItem(versionItem);
                        break;

                    case (int) AresSceneItemId.SavedTime:
                        var timeItem = await this.DeserializeBytesToAtomicItem<SceneTimeItem>(item);
                        newSceneItem.SavedTime = timeItem.Value;
                        newSceneItem.AddItem(timeItem);
                        break;

                    // The container payload is itself a chunk run with one chunk per space,
                    // decoded recursively.
                    case (int) AresSceneItemId.SpaceContainer:
                        var container = await this.DeserializeSpaceCollectionAsync(item);
                        newSceneItem.AddItem(container);
                        break;

                    // Annotation, audio and space transform data replace the scene's
                    // default-initialised fields; a failed decode stores null.
                    case (int) AresSceneItemId.AnnotationData:
                        var annotationData = await this.DeserializeBytesToAtomicItem<AnnotationsData>(item);
                        newSceneItem.AnnotationData = annotationData;
                        break;

                    // This goes to the mediator, not the scene item, so the scene object alone
                    // does not carry this data after loading.
                    case (int) AresSceneItemId.HandCaptureData:
                        var handCaptureData = await this.DeserializeBytesToAtomicItem<HandCaptureDataContainer>(item);
                        this._handCapturePanelGUIMediator.HandCaptureDataContainer = handCaptureData;
                        break;
                    
                    case (int)AresSceneItemId.CrossSectionData:
                        var crossSectionData = await this.DeserializeBytesToAtomicItem<CrossSectionDataContainer>(item);
                        this._crossSectionWidgetMediator.CrossSectionDataContainer = crossSectionData;
                        break;

                    case (int) AresSceneItemId.AudioData:
                        var audioData = await this.DeserializeBytesToAtomicItem<MultimediaSaveData>(item);
                        newSceneItem.MultimediaSaveData = audioData;
                        break;

                    case (int) AresSceneItemId.SpaceTransformInfo:
                        var spaceTransformInfo = await this.DeserializeBytesToAtomicItem<SpaceRootsTransformData>(item);
                        newSceneItem.SpaceRootsTransformData = spaceTransformInfo;
                        break;
                    // Metadata is handed to the metadata manager, and nothing is stored on the
                    // scene item.
                    case (int)AresSceneItemId.MetadataData:
                        DeserializeMetadataAsync(item);
                        break;
                }
            }

            return newSceneItem;
        }

        private async UniTask<AresSpaceItemCollection> DeserializeSpaceCollectionAsync(byte[] input)
        {
            var spaceContainer = new AresSpaceItemCollection();

            // Each chunk's type id is ignored, and every payload is decoded as one space in input
            // order.
            var byteItems = this.DeCombineByteArrays(input);

            foreach (var byteWithType in byteItems)
            {
                var spaceItem = await this.DeserializeSpaceItemAsync(byteWithType.Bytes);
                spaceContainer.Spaces.Add(spaceItem);
            }

            return spaceContainer;
        }

        /// <summary>
        /// Deserialize space item from byte array
        /// </summary>
        /// <param name="input">Space byte array</param>
        /// <returns>Deserialized space</returns>
        private async UniTask<AresSpaceItem> DeserializeSpaceItemAsync(byte[] input)
        {
            var byteItems = DeCombineByteArrays(input);
            var spaceItem = new AresSpaceItem();
            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                // Space ids are dispatched like the scene level, and unmatched ids are skipped.
                // The name also sets Name; transform info is kept only as a child item, while
                // models, measurements and menus are nested chunk runs.
                switch (typeId)
                {
                    case (int) AresSpaceItemId.Name:
                        var nameItem = await this.DeserializeBytesToAtomicItem<SpaceNameItem>(item);
                        spaceItem.Name = nameItem.Value;
                        spaceItem.AddItem(nameItem);
                        break;

                    case (int) AresSpaceItemId.TransformInfo:
                        var spaceTransformItem = await this.DeserializeBytesToAtomicItem<SpaceTransformItem>(item);
                        spaceItem.AddItem(spaceTransformItem);
                        break;

                    case (int) AresSpaceItemId.ModelCollection:
                        var modelCollection = await this.DeserializeModelCollectionAsync(item);
                        spaceItem.AddItem(modelCollection);
                        break;

                    case (int) AresSpaceItemId.MeasurementCollection:
                        var measurementCollection = await this.DeserializeMeasurementCollectionAsync(item);
                        spaceItem.AddItem(measurementCollection);
                        break;
                    case (int) AresSpaceItemId.MenuCollection:
                        var menuCollection = await this.DeserializeMenuCollectionAsync(item);
                        spaceItem.AddItem(menuCollection);
                        break;
                }
            }

            return spaceItem;
        }

        #endregion ConvertBytesToSceneItem

        #region Model

        /// <summary>
        /// Deserialize model collection from byte array
        /// </summary>
        /// <param name="input">Model byte array</param>
        /// <returns>Deserialized model collection</returns>
        private async UniTask<ModelDataCollection> DeserializeModelCollectionAsync(byte[] input)
        {
            var modelDataCollection = new ModelDataCollection();

            // Chunk ids are ignored, and each payload becomes one model item in input order.
            var byteItems = this.DeCombineByteArrays(input);

            foreach (var byteWithType in byteItems)
            {
                var modelItem = await this.DeserializeModelItemAsync(byteWithType.Bytes);
                modelDataCollection.ModelItems.Add(modelItem);
            }

            return modelDataCollection;
        }

        private async UniTask<MeasurementItemCollection> DeserializeMeasurementCollectionAsync(byte[] input)
        {
            var measurementCollection = new MeasurementItemCollection();

            // Chunk ids are ignored, and each payload becomes one DistanceItem in input order.
            var byteItems = this.DeCombineByteArrays(input);

            foreach (var byteWithType in byteItems)
            {
                var measurementItem = await this.DeserializeMeasurementItemAsync(byteWithType.Bytes);
                measurementCollection.MeasurementItems.Add(measurementItem);
            }

            return measurementCollection;
        }
        
        private async UniTask<SaveMenuDataCollection> DeserializeMenuCollectionAsync(byte[] input)
        {
            var saveMenuDataCollection = new SaveMenuDataCollection();

            // Chunk ids are ignored, and each payload becomes one saved menu in input order.
            var byteItems = this.DeCombineByteArrays(input);

            foreach (var byteWithType in byteItems)
            {
                var menuItem = await this.DeserializeMenuItemAsync(byteWithType.Bytes);
                saveMenuDataCollection.SavedMenus.Add(menuItem);
            }
            
            return saveMenuDataCollection;
        }

        /// <summary>
        /// Deserialize model item from byte array
        /// </summary>
        /// <param name="input">Model byte array</param>
        /// <returns>Deserialized model</returns>
        private async UniTask<ModelDataItem> DeserializeModelItemAsync(byte[] input)
        {
            var byteItems = this.DeCombineByteArrays(input);

            var modelItem = new ModelDataItem();

            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                // Only the name is copied to a property; every other field is kept as a child
                // item. Import settings and transforms are nested chunk runs decoded by their own
                // methods rather than single leaf values.
                switch (typeId)
                {
                    case (int) AresModelItemId.Name:
                        var nameItem = await this.DeserializeBytesToAtomicItem<ModelNameItem>(item);
                        modelItem.Name = nameItem.Value;
                        modelItem.AddItem(nameItem);
                        break;

                    case (int) AresModelItemId.SerializationMode:
                        var serializationModeItem = await this.DeserializeBytesToAtomicItem<ModelSerializationModeItem>(item);
                        modelItem.AddItem(serializationModeItem);
                        break;

                    case (int) AresModelItemId.Path:
                        var pathItem = await this.DeserializeBytesToAtomicItem<ModelPathItem>(item);
                        modelItem.AddItem(pathItem);
                        break;

                    case (int) AresModelItemId.ModelImportSettings:
                        var importSettingsItem = await this.DeserializeImportSettingsItemAsync(item);
                        modelItem.AddItem(importSettingsItem);
                        break;

                    case (int) AresModelItemId.TransformInfo:
                        var transformItem = await this.DeserializeTransformCollectionAsync(item);
                        modelItem.AddItem(transformItem);
                        break;

                    case (int) AresModelItemId.SelectionState:
                        var selectionItem = await this.DeserializeBytesToAtomicItem<ModelSelectionStateItem>(item);
                        modelItem.AddItem(selectionItem);
                        break;

                    case (int) AresModelItemId.ModelActivationState:
                        var activationItem = await this.DeserializeBytesToAtomicItem<ModelActivationItem>(item);
                        modelItem.AddItem(activationItem);
                        break;
                }
            }
            return modelItem;
        }
        
        /// <summary>
        /// Deserialize menu item from byte array
        /// </summary>
        /// <param name="input">Menu byte array</param>
        /// <returns>Deserialized menu</returns>
        private async UniTask<SaveMenuDataItem> DeserializeMenuItemAsync(byte[] input)
        {
            var byteItems = this.DeCombineByteArrays(input);

            var menuItem = new SaveMenuDataItem();

            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                switch (typeId)
                {
                    // The menu id string comes from the decoded item's Name and the transform from
                    // its Transform field. Both are mirrored onto the menu item besides being kept
                    // as children.
                    case (int) AresSaveMenuItemId.MenuID:
                        var nameItem = await this.DeserializeBytesToAtomicItem<MenuNameItem>(item);
                        menuItem.MenuIdString = nameItem.Name;
                        menuItem.AddItem(nameItem);
                        break;
                
                    case (int) AresSaveMenuItemId.TransformInfo:
                        var transformItem = await this.DeserializeBytesToAtomicItem<MenuTransformItem>(item);
                        menuItem.TransformInfo = transformItem.Transform;
                        menuItem.AddItem(transformItem);
                        break;
                }
            }
            
            return menuItem;
        }
        
        /// <summary>
        /// Deserialize transform item from byte array
        /// </summary>
        /// <param name="input">Transform byte array</param>
        /// <returns>Deserialized transform item</returns>
        private async UniTask<TransformDataItem> DeserializeTransformItemAsync(byte[] input)
        {
            var byteItems = this.DeCombineByteArrays(input);

            var transformItem = new TransformDataItem();

            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                // Every field is kept only as a child item, so the TransformDataItem gets no
                // properties set here; unmatched ids are skipped.
                switch (typeId)
                {
                    case (int) AresTransformItemId.TransformName:
                        var transformNameItem =
                            await this.DeserializeBytesToAtomicItem<TransformNameItem>(item);
                        transformItem.AddItem(transformNameItem);
                        break;
                    case (int) AresTransformItemId.TransformIndex:
                        var transformIndexItem =
                            await this.DeserializeBytesToAtomicItem<TransformIndexItem>(item);
                        transformItem.AddItem(transformIndexItem);
                        break;
                    case (int) AresTransformItemId.TransformSelectionState:
                        var selectionStateItem =
                            await this.DeserializeBytesToAtomicItem<TransformSelectionStateItem>(item);
                        transformItem.AddItem(selectionStateItem);
                        break;
                    case (int) AresTransformItemId.ElementTransform:
                        var elementTransformItem =
                            await this.DeserializeBytesToAtomicItem<TransformElementTransformItem>(item);
                        transformItem.AddItem(elementTransformItem);
                        break;
                }
            }

            return transformItem;
        }
        #endregion Model

        #region ImportSettings

        /// <summary>
        /// Deserialize import settings item from byte array
        /// </summary>
        /// <param name="input">ImportSettings byte array</param>
        /// <returns>Deserialized import settings item</returns>
        private async UniTask<ModelImportSettingsItem> DeserializeImportSettingsItemAsync(byte[] input)
        {
            var byteItems = this.DeCombineByteArrays(input);
            var importSettingsItem = new ModelImportSettingsItem();

            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                // Each of the four settings is a single leaf value kept as a child item; unmatched
                // ids are skipped.
                switch (typeId)
                {
                    case (int) AresImportSettingsItemId.Orientation:
                        var orientation = await this.DeserializeBytesToAtomicItem<ModelOrientationItem>(item);
                        importSettingsItem.AddItem(orientation);
                        break;
                    case (int) AresImportSettingsItemId.Scale:
                        var scale = await this.DeserializeBytesToAtomicItem<ModelScaleItem>(item);
                        importSettingsItem.AddItem(scale);
                        break;
                    case (int) AresImportSettingsItemId.Handedness:
                        var handedness = await this.DeserializeBytesToAtomicItem<ModelHandednessItem>(item);
                        importSettingsItem.AddItem(handedness);
                        break;
                    case (int) AresImportSettingsItemId.MirrorAxis:
                        var mirrorAxis = await this.DeserializeBytesToAtomicItem<ModelMirrorAxisItem>(item);
                        importSettingsItem.AddItem(mirrorAxis);
                        break;
                }
            }

            return importSettingsItem;
        }
        #endregion ImportSettings

        #region Measurement

        /// <summary>
        /// Deserialize measurement item from byte array
        /// </summary>
        /// <param name="input">Measurement byte array</param>
        /// <returns>Deserialized measurement item</returns>
        private async UniTask<DistanceItem> DeserializeMeasurementItemAsync(byte[] input)
        {
            var byteItems = this.DeCombineByteArrays(input);
            var sceneItem = new DistanceItem();
            // Ids in this switch are measurement ids, independent of the scene, space and model
            // ids used elsewhere.
            foreach (var byteWithType in byteItems)
            {
                var item = byteWithType.Bytes;
                var typeId = byteWithType.TypeId;

                switch (typeId)
                {
                    // Guid.Parse throws FormatException for a malformed string and
                    // ArgumentNullException for null. Nothing here catches it, so the whole scene
                    // load fails.
                    case (int) AresMeasurementItemId.Id:
                        var idItem = await this.DeserializeBytesToAtomicItem<MeasurementIdItem>(item);
                        sceneItem.Id = Guid.Parse(idItem.IdValue);
                        sceneItem.AddItem(idItem);
                        break;

                    // The stored number is cast straight to MeasurementMode, and a number outside
                    // the enum still casts without error.
                    case (int) AresMeasurementItemId.Mode:
                        var modeItem = await this.DeserializeBytesToAtomicItem<MeasurementModeItem>(item);
                        sceneItem.Mode = (MeasurementMode)modeItem.Mode;
                        sceneItem.AddItem(modeItem);
                        break;

                    case (int) AresMeasurementItemId.Name:
                        var nameItem = await this.DeserializeBytesToAtomicItem<MeasurementNameItem>(item);
                        sceneItem.Name = nameItem.Name;
                        sceneItem.AddItem(nameItem);
                        break;

                    case (int) AresMeasurementItemId.Length:
                        var lengthItem = await this.DeserializeBytesToAtomicItem<LengthItem>(item);
                        sceneItem.Length = lengthItem.Length;
                        sceneItem.AddItem(lengthItem);
                        break;
                    // The second length and the middle point are kept only as child items; no
                    // DistanceItem property is set from them here.
                    case (int) AresMeasurementItemId.Length2:
                        var lengthItem2 = await this.DeserializeBytesToAtomicItem<Length2Item>(item);
                        sceneItem.AddItem(lengthItem2);
                        break;

                    case (int) AresMeasurementItemId.StartPoint:
                        var startPointItem = await this.DeserializeBytesToAtomicItem<StartPointItem>(item);
                        sceneItem.StartPoint = startPointItem.StartPoint;
                        sceneItem.AddItem(startPointItem);
                        break;
                    case (int) AresMeasurementItemId.MiddlePoint:
                        var middlePointItem = await this.DeserializeBytesToAtomicItem<MiddlePointItem>(item);
                        sceneItem.AddItem(middlePointItem);
                        break;
                    case (int) AresMeasurementItemId.EndPoint:
                        var endPointItem = await this.DeserializeBytesToAtomicItem<EndPointItem>(item);
                        sceneItem.EndPoint = endPointItem.EndPoint;
                        sceneItem.AddItem(endPointItem);
                        break;
                }
            }

            return sceneItem;
        }
        #endregion Measurement

        #region TransformInfo

        /// <summary>
        /// Deserialize transform collection from byte array
        /// </summary>
        /// <param name="input">Transform byte array</param>
        /// <returns>Deserialized transform collection</returns>
        private async UniTask<ModelTransformItemCollection> DeserializeTransformCollectionAsync(byte[] input)
        {
            var transformCollection = new ModelTransformItemCollection();

            var byteItems = this.DeCombineByteArrays(input);

            // Chunk ids are ignored, and each payload becomes one TransformDataItem in input
            // order.
            foreach (var byteWithType in byteItems)
            {
                var transformItem = await this.DeserializeTransformItemAsync(byteWithType.Bytes);
                transformCollection.SceneItems.Add(transformItem);
            }

            return transformCollection;
        }
        #endregion TransformInfo

        #region Metadata
        /// <summary>
        /// Decompresses and deserializes the saved metadata.
        /// Skips the metadata if it is disabled by options.
        /// </summary>
        /// <param name="byteData">The compressed <see cref="MetadataSaveData"/>.</param>
        /// <param name="enableLogging">Whether to enable logging for the decompression and deserialization.</param>
        private async UniTask DeserializeMetadataAsync(
            byte[] byteData,
            bool enableLogging = true)
        {

            // When metadata is disabled, the data is skipped with a warning before any
            // decompression or decoding.
            if (_metadataManager.AreMetadataEnabled == false &&
                byteData != null)
            {
                Debug.LogWarning("The Metadata in the loaded Space will be skipped as it is deactivated..");
                return;
            }
            
            // The payload is gzip-compressed, so it is decompressed before the binary decode and
            // the result goes to the manager.
            byte[] decompressedDataBytes = await GzipCompressionHelper.TryDecompressBytesAsync(
                byteData,
                enableLogging);
           
            var metadataSaveData = await this.DeserializeBytesToAtomicItem<MetadataSaveData>(decompressedDataBytes);
            await _metadataManager.DeserializeSavedMetadataAsync(metadataSaveData);
        }
        #endregion
    }
}
