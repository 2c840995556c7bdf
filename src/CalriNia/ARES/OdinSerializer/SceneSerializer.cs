/*
 * Turns a scene item into one flat byte array made of frames. Each frame is a 4-byte type id, a
 * 4-byte content length and then the content. For an AresSceneItem, optional sections come first
 * in a fixed order: annotations, space roots, hand capture, cross-section, multimedia and
 * metadata. The item map entries follow. Map entries are framed recursively: atomic items are
 * serialized directly and collections frame each child. Any other item recurses into
 * SerializeBaseItemAsync.
 */
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;
using Zenject;
using System.Diagnostics;

namespace CalriNia.ARES.OdinSerializer
{
    /// <summary>
    /// Scene serializer for a scene with its contents.
    /// </summary>
    public class SceneSerializer
    {
        /// <summary>
        /// Every atomic payload uses this one format, so a reader has to deserialize with the same
        /// format.
        /// </summary>
        public const DataFormat SceneSerializationFormat = DataFormat.Binary;

        // Injected attributes
        [Inject]
        private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;

        /// <summary>
        /// The hand capture and cross-section sections are read from these mediators, not from the
        /// scene item being serialized.
        /// </summary>
        [Inject]
        private CrossSectionWidgetMediator _crossSectionWidgetMediator;

        /// <summary>
        /// Decides whether metadata is written and supplies its serialized form.
        /// </summary>
        [Inject]
        private MetadataManager _metadataManager;

        /// <summary>
        /// Serializes an <see cref="BaseSerializableItem"/> into a byte array.
        /// <para>The serialized byte array contains all readable items of its item map.
        /// If the item itself is atomic, a byte array with only this item is returned.
        /// If the item is a collection, all frames in this collection are iterated and
        /// are serialized accordingly.
        /// </para>
        /// </summary>
        public async Task<byte[]> SerializeBaseItemAsync(BaseSerializableItem sceneItem)
        {
            // Each item might consist of other scene items, which will all be serialized, beginning with its children
            var serializableItems = sceneItem.ItemMap;
            // This is only a starting capacity; the list grows when several optional sections are
            // added.
            var serializedItems = new List<byte[]>(serializableItems.Values.Count + 1); // +1 For annotation data

            // Add annotation data
            if (sceneItem is AresSceneItem aresSceneItem)
            {
                // Each optional section is added only when its data is not null, so a reader
                // cannot rely on a section being present.
                var annotationsData = aresSceneItem.AnnotationData;
                if (annotationsData != null)
                {
                    var serializedAnnotationsData = await SerializeAnnotationsDataAsync(annotationsData);
                    serializedItems.Add(serializedAnnotationsData);
                }

                // Add Space Roots Data
                var transformData = aresSceneItem.SpaceRootsTransformData;
                // Space root transforms get their own frame, placed after annotations and before
                // hand capture.
                if (transformData != null)
                {
                    var serializedSpaceRootTransformData = await SerializeSpaceRootTransformDataAsync(transformData);
                    serializedItems.Add(serializedSpaceRootTransformData);
                }

                // Add HandCapture Data
                var handCaptureData = _handCapturePanelGUIMediator.HandCaptureDataContainer;
                // The hand capture data comes from the injected mediator, so it is included for
                // every AresSceneItem whenever that container exists.
                if (handCaptureData != null)
                {
                    var serializedHandCaptureData = await SerializeHandCaptureDataAsync(handCaptureData);
                    serializedItems.Add(serializedHandCaptureData);
                }

                // Add CrossSection Data
                var crossSectionDataContainer = _crossSectionWidgetMediator.CrossSectionDataContainer;
                // The cross-section container also comes from a mediator rather than from the
                // scene item.
                if (crossSectionDataContainer != null)
                {
                    var serializedCrossSectionData = await SerializeCrossSectionDataAsync(crossSectionDataContainer);
                    serializedItems.Add(serializedCrossSectionData);
                }

                // Add Multimedia Data
                var multimediaData = aresSceneItem.MultimediaSaveData;
                // Multimedia is the last section taken from the scene item itself.
                if (multimediaData != null)
                {
                    var serializedMultimediaData = await SerializeMultimediaDataAsync(multimediaData);
                    serializedItems.Add(serializedMultimediaData);
                }

                // Add Metadata
                if (_metadataManager.AreMetadataEnabled)
                {
                    // Metadata is written only when enabled and when the manager returns a
                    // non-null result.
                    var activeMetadata = await _metadataManager.SerializeActiveMetadataAsync();
                    if (activeMetadata != null)
                    {
                        var serializedMetadata = await SerializeMetadataAsync(activeMetadata);
                        serializedItems.Add(serializedMetadata);
                    }
                }
                else if (_metadataManager.HasAnyMetadata)
                {
                    // With metadata disabled but present, nothing is written and only a warning is
                    // logged.
                    UnityEngine.Debug.LogWarning("No Metadata is saved to the space file as it is deactivated.");
                }
            }

            // Map entries follow all optional sections, in the dictionary's enumeration order.
            foreach (var serializableItem in serializableItems)
            {
                var itemType = serializableItem.Key;
                var item = serializableItem.Value;
                // Picks atomic, collection or recursive serialization for this entry.
                var content = await GetContentBytesAsync(item);
                // BitConverter writes in the machine's byte order, so the id and the length depend
                // on platform endianness.
                var itemTypeBytes = BitConverter.GetBytes((int)itemType);
                var contentLengthBytes = BitConverter.GetBytes(content.Length);
                // For example, a 10-byte payload becomes an 18-byte frame: 4 bytes of id, 4 bytes
                // of length, then the 10 bytes.
                var serializedFrame = CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
                serializedItems.Add(serializedFrame);
            }

            // With no optional sections and an empty map, the result is an empty array.
            return CombineByteArrays(serializedItems.ToArray());
        }
        
        /// <summary>
        /// Wraps the annotations in a frame with the Annotations id, in the same layout as the item
        /// map frames.
        /// </summary>
        private async Task<byte[]> SerializeAnnotationsDataAsync(AnnotationsData annotationsData)
        {
            var itemType = AresSpaceItemId.Annotations;
            var content = await SerializeAtomicItem(annotationsData);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            return CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
        }

        private async Task<byte[]> SerializeSpaceRootTransformDataAsync(SpaceRootsTransformData transformData)
        {
            var itemType = AresSpaceItemId.SpaceRootsCollection;
            var content = await SerializeAtomicItem(transformData);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            return CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
        }

        private async Task<byte[]> SerializeMultimediaDataAsync(MultimediaSaveData annotationsData)
        {
            var itemType = AresSpaceItemId.MultimediaCollection;
            var content = await SerializeAtomicItem(annotationsData);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            return CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
        }

        private async Task<byte[]> SerializeHandCaptureDataAsync(HandCaptureDataContainer handCaptureData)
        {
            var itemType = AresSpaceItemId.HandCaptureCollection;
            var content = await SerializeAtomicItem(handCaptureData);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            return CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
        }

        private async Task<byte[]> SerializeCrossSectionDataAsync(CrossSectionDataContainer crossSectionDataContainer)
        {
            var itemType = AresSpaceItemId.CrossSectionCollection;
            var content = await SerializeAtomicItem(crossSectionDataContainer);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            return CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
        }

        /// <summary>
        /// The only section that is gzip-compressed; the stopwatch covers both serialization and
        /// compression.
        /// </summary>
        private async Task<byte[]> SerializeMetadataAsync(MetadataSaveData metadataSaveData)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            var itemType = AresSpaceItemId.MetadataCollection;
            var content = await SerializeAtomicItem(metadataSaveData);
            // The length written afterwards is the compressed size, so a reader must decompress
            // after reading that many bytes.
            content = await GzipCompressionHelper.CompressBytesAsync(content);
            var contentLengthBytes = BitConverter.GetBytes(content.Length);
            var itemTypeBytes = BitConverter.GetBytes((int)itemType);
            var item = CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
            stopWatch.Stop();
            Debug.Log($"Metadata serialization took '{stopWatch.ElapsedMilliseconds}' ms..");
            return item;
        }

        /// <summary>
        /// Atomic takes precedence over collection; an item that is neither is serialized again as
        /// a full base item with its own item map.
        /// </summary>
        private async Task<byte[]> GetContentBytesAsync(BaseSerializableItem item)
        {
            byte[] content;
            if (item.IsAtomicItem)
            {
                content = await SerializeAtomicItem(item);
            }
            else if (item.IsItemCollection)
            {
                content = await SerializeItemCollectionAsync(item);
            }
            else
            {
                content = await SerializeBaseItemAsync(item);
            }

            return content;
        }

        /// <summary>
        /// Serializes synchronously and wraps the result in a completed task.
        /// </summary>
        private Task<byte[]> SerializeAtomicItem<T>(T item)
        {
            try
            {
                return Task.FromResult(SerializationUtility.SerializeValue(item, SceneSerializationFormat));
            }
            catch (SerializationAbortException e)
            {
                UnityEngine.Debug.LogException(e);
                // Only SerializationAbortException is caught; it is logged and the content becomes
                // null. Other exceptions propagate.
                return Task.FromResult<byte[]>(null);
            }
        }

        /// <summary>
        /// Each child becomes a complete base-item serialization inside its own frame.
        /// </summary>
        private async Task<byte[]> SerializeItemCollectionAsync(BaseSerializableItem itemCollection)
        {
            var items = itemCollection.GetSceneItems();
            var serializedFrames = new List<byte[]>(items.Count);
            foreach (var item in items)
            {
                var content = await SerializeBaseItemAsync(item);

                var contentLengthBytes = BitConverter.GetBytes(content.Length);
                // Child frames always carry type id 0; only the length locates the next frame.
                var itemTypeBytes = BitConverter.GetBytes(0);
                var serializedFrame = CombineByteArrays(new[] { itemTypeBytes, contentLengthBytes, content });
                serializedFrames.Add(serializedFrame);
            }

            return CombineByteArrays(serializedFrames.ToArray());
        }

        /// <summary>
        /// Allocates the total size once and then copies the arrays in order; an empty input gives
        /// an empty array.
        /// </summary>
        private byte[] CombineByteArrays(byte[][] frames)
        {
            var offset = 0;
            var combinedBytes = new byte[frames.Sum(a => a.Length)];
            foreach (var array in frames)
            {
                Buffer.BlockCopy(array, 0, combinedBytes, offset, array.Length);
                offset += array.Length;
            }

            return combinedBytes;
        }
    }
}
