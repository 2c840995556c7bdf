/*
 * Root of a saved scene. The scene's name, version and save time are kept twice: as properties and
 * as child items. Spaces live in a space container, and annotations, multimedia and space root
 * transforms are plain fields. AddSpaceItem creates the container on first use. Validation, repair
 * and model export all work on the case where that container holds exactly one space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;

using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresSceneItem : BaseSerializableItem
    {
        /// <summary>
        /// The constructor uses this as the name until UpdateSpaceName or a loaded name replaces
        /// it.
        /// </summary>
        private const string EMPTY_SPACE_NAME = "New Space";

        public string Version { get; set; }

        public string SavedTime { get; set; }

        /// <summary>
        /// These three are plain fields outside ItemMap, so AddItem never touches them; the
        /// deserializer replaces them whole, and a failed decode leaves null in them.
        /// </summary>
        public AnnotationsData AnnotationData = new AnnotationsData();

        public MultimediaSaveData MultimediaSaveData = new MultimediaSaveData();

        public SpaceRootsTransformData SpaceRootsTransformData = new SpaceRootsTransformData();

        public SceneObjectRegistry SceneRegistry;

        public AresSceneItem()
        {
            this.Name = EMPTY_SPACE_NAME;
        }

        /// <summary>
        /// This throws instead of returning null. It throws KeyNotFoundException with no container,
        /// InvalidCastException if another item sits under that key, and InvalidOperationException
        /// from Single unless the collection holds exactly one space.
        /// </summary>
        public AresSpaceItem GetSpaceItemCollection()
        {
            return ((AresSpaceItemCollection) this.GetItemById(AresSpaceItemId.AresSpaceContainer)).SceneItems.Single();
        }

        /// <summary>
        /// Null when the scene has no space container or its collection does not hold exactly one
        /// space.
        /// </summary>
        private AresSpaceItem GetSingleSpaceItem()
        {
            return this.TryGetItemById(AresSpaceItemId.AresSpaceContainer, out BaseSerializableItem item)
                   && item is AresSpaceItemCollection spaces && spaces.SceneItems.Count == 1
                ? spaces.SceneItems[0]
                : null;
        }

       
        /// <summary>
        /// The child name item replaces any earlier one under the same key, so repeated calls leave
        /// one.
        /// </summary>
        public void UpdateSpaceName(string name)
        {
            this.Name = name;
            this.AddItem(new SceneNameItem(this.Name));
        }

        public void UpdateVersionAndTime(string appVersion, string savedTime)
        {
            this.Version = appVersion;
            this.SavedTime = savedTime;
            this.AddItem(new SceneVersionItem(this.Version));
            this.AddItem(new SceneTimeItem(this.SavedTime));
        }

        /// <summary>
        /// The first call builds the container and adds it; later calls append to the existing
        /// container.
        /// </summary>
        public void AddSpaceItem(AresSpaceItem aresSpace)
        {
            if (this.TryGetItemById(AresSpaceItemId.AresSpaceContainer, out BaseSerializableItem item))
            {
                ((AresSpaceItemCollection) item).AddSpace(aresSpace);
            }
            else
            {
                var spaceCollection = new AresSpaceItemCollection();
                spaceCollection.AddSpace(aresSpace);
                this.AddItem(spaceCollection);
            }
        }

        /// <summary>
        /// Valid only with exactly one space that itself reports valid; zero or two spaces give
        /// false.
        /// </summary>
        public bool IsValid()
        {
            AresSpaceItem spaceItem = this.GetSingleSpaceItem();
            if (spaceItem == null || !spaceItem.IsValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the single space's transform to active, unit scale, identity rotation and origin
        /// position. It returns false when there isn't exactly one space or the entry isn't a
        /// SpaceTransformItem, and GetItemById throws if the space has no such entry.
        /// </summary>
        public bool Repair()
        {
            if (this.GetSingleSpaceItem()?.GetItemById(AresSpaceItemId.TransformInfo) is SpaceTransformItem item)
            {
                item.Transform = new VeldeLin.Definitions.Transforms.TransformInfo
                {
                    IsActive = true, Transform = null, LocalScale = Vector3.one, LocalRotation = Quaternion.identity,
                    LocalPosition = Vector3.zero
                };
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only child items are cleared; Name, Version, SavedTime and the data fields keep their
        /// values.
        /// </summary>
        public void Reset()
        {
            this.ItemMap.Clear();
        }

        /// <summary>
        /// A model is kept only when both its import id and its root Transform match; this throws
        /// under the same conditions as GetSpaceItemCollection.
        /// </summary>
        public List<ModelDataItem> GetItemsToExport(int importId, Transform sceneRoot)
        {
            return this.GetSpaceItemCollection().GetModelItems()
                .Where(modelItem => importId == modelItem.ImportId && sceneRoot == modelItem.Root).ToList();
        }

        public void AddMediaFile(MultimediaSaveDataItem mediaFile)
        {
             // Appends without checking for duplicates.
             this.MultimediaSaveData.MediaFiles.Add(mediaFile);
        }
    }
}
