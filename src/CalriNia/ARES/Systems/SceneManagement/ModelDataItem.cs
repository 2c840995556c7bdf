/*
 * Records a model's saved state: its name, source path, storage mode, and per-transform changes
 * held in a ModelTransformItemCollection. Each transform is identified by its index in the array
 * that GetComponentsInChildren<Transform>(true) returns for the root, including inactive children.
 * The constructor records the root itself at index 0. UpdateTransforms adds entries for changed
 * transforms found in that array. ApplyTransformInfoToModel replays the entries onto a loaded
 * model by the same indices, so it needs a hierarchy with the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelDataItem : BaseSerializableItem
    {
        [NonSerialized]
        public SceneObjectRegistry SceneRegistry;

        public int ImportId;

        /// <summary>
        /// Cached result of GetComponentsInChildren on the root; the array index of a transform is
        /// the key stored in the saved transform data.
        /// </summary>
        private Transform[] _indexRef;

        private Transform _root;

        public Transform Root
        {
            get => _root;
            // Assigning Root rebuilds the index cache as well, keeping the indices tied to the new
            // hierarchy.
            set => UpdateRoot(value);
        }

        public ModelDataItem()
        {
        }

        public ModelDataItem(AresModel model)
        {
            UpdateRoot(model.transform);
            // The name is the last segment of the display path under either slash. For example,
            // "Models\Sub/Part.fbx" gives "Part.fbx".
            Name = model.FullDisplayPath.Split('/', '\\').Last();

            AddItem(new ModelNameItem(Name));
            AddItem(new ModelPathItem(model.FullDisplayPath));
            AddItem(new ModelSerializationModeItem(model.IsStoredByReference));
            var itemCollection = new ModelTransformItemCollection(_root, 0, false);
            AddItem(itemCollection);
        }

        private void UpdateRoot(Transform root)
        {
            _root = root;

            _indexRef = _root.GetComponentsInChildren<Transform>(true);
        }

        public string GetItemDisplayPath()
        {
            return ((ModelPathItem) GetItemById(ModelItemId.SourceDisplayPath)).Path;
        }

        public List<TransformDataItem> GetTransformChanges()
        {
            return ((ModelTransformItemCollection) GetItemById(ModelItemId.TransformItemCollection)).SceneItems;
        }

        public void SaveSourceFilePath(string displayPath)
        {
            ((ModelPathItem) GetItemById(ModelItemId.SourceDisplayPath)).Path = displayPath;
        }

        /// <summary>
        /// Looks up each recorded index in the given model's transform array and restores local
        /// position, rotation and scale. An index past the array end throws
        /// IndexOutOfRangeException. Entries marked inactive deactivate the matching hierarchy node
        /// and set the registry flag. Active entries do not reactivate anything.
        /// </summary>
        public void ApplyTransformInfoToModel(Transform modelTransform, HierarchyTree tree)
        {
            List<TransformDataItem> transformDataItems = GetTransformChanges();

            var foundTransforms = modelTransform.GetComponentsInChildren<Transform>(true);

            for (int indexInCollection = 0; indexInCollection < transformDataItems.Count; indexInCollection++)
            {
                TransformDataItem transformData = transformDataItems[indexInCollection];

                TransformInfo transformInfo = transformData.GetTransformInfo();
                int           transformIndex    = transformData.GetTransformIndex();

                Transform foundTransform = foundTransforms[transformIndex];
                foundTransform.localPosition = transformInfo.LocalPosition;
                foundTransform.localRotation = transformInfo.LocalRotation;
                foundTransform.localScale    = transformInfo.LocalScale;

                if (!transformInfo.IsActive)
                {
                    HierarchyTreeElement node = tree.GetHierarchyNode(foundTransform);

                    if (node != null)
                    {
                        SceneRegistry.HasObjectDisabledFromLoadingFile = true;
                        node.GetProperty<ElementActiveProperty>().Value = false;
                    }
                }
            }

            // Runs once, after every recorded change has been applied, rather than per transform.
            ElementIsDirtyProperty.CleanAllDirtyElements(false, false);
        }

        /// <summary>
        /// All or nothing: it records changes only if every changed transform lies in this model.
        /// For example, with three changed transforms of which two belong here, the counts are 2
        /// and 3, an error is logged and nothing is recorded.
        /// </summary>
        public void UpdateTransforms(HashSet<Transform> changedTransforms)
        {
            // Rebuilds the cache if it has not been built yet, for example on an instance whose
            // root was set without UpdateRoot.
            if (_indexRef == null)
            {
                _indexRef = _root.GetComponentsInChildren<Transform>(true);
            }

            // Intersect yields the matching transforms in _indexRef order, that is the model's
            // hierarchy order, not the order of the set.
            Transform[] foundTransforms = _indexRef.Intersect(changedTransforms).ToArray();

            if (foundTransforms.Length != changedTransforms.Count)
            {
                Debug.LogError("Some changed transforms are not found in model " + Root.name
                             + "! Abort recording changed Transform info into Model Item!");

                return;
            }

            UpdateFoundTransforms(foundTransforms);
        }

        /// <summary>
        /// Each transform is stored under its index in _indexRef. The collection lookup repeats in
        /// every pass, so once the first pass creates the collection, the later passes add to it.
        /// </summary>
        private void UpdateFoundTransforms(Transform[] foundTransforms)
        {
            for (int i = 0; i < foundTransforms.Length; i++)
            {
                Transform foundTransform = foundTransforms[i];
                int       indexInRefs    = Array.IndexOf(_indexRef, foundTransform);

                if (TryGetItemById(ModelItemId.TransformItemCollection, out BaseSerializableItem item))
                {
                    ((ModelTransformItemCollection) item).AddTransformData(foundTransform, indexInRefs, false);
                }
                else
                {
                    var newCollection = new ModelTransformItemCollection(foundTransform, indexInRefs, false);
                    AddItem(newCollection);
                }
            }
        }
    }
}
