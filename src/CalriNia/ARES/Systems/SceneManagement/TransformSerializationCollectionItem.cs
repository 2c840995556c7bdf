/*
 * Stores a model's transform records as a collection item. Each record is a TransformDataItem made
 * of name, index, selection state and transform data items, in the same order HandSnapshotData
 * uses. AddTransformData replaces a record whose index matches and moves the new one to the end;
 * otherwise it appends. GetSceneItems hands the records out as base items.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.SceneManagement.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelTransformItemCollection : BaseSerializableItem
    {
        [NonSerialized]
        public const ModelItemId ItemType = ModelItemId.TransformItemCollection;

        public override bool IsItemCollection => true;

        protected override ValueType Type => ModelItemId.TransformItemCollection;

        /// <summary>
        /// Exposes the live list, not a copy, so changes made through it alter this collection.
        /// </summary>
        [CanBeNull] public List<TransformDataItem> SceneItems => _serializedTransforms;
        readonly List<TransformDataItem> _serializedTransforms = new List<TransformDataItem>();

        public ModelTransformItemCollection()
        {
        }

        public ModelTransformItemCollection(Transform changedTransform, int index, bool isSelected)
        {
            _serializedTransforms = new List<TransformDataItem>();
            AddTransformData(changedTransform, index, isSelected);
        }

        public void AddTransformData(Transform newTransform, int index, bool isSelected)
        {
            foreach (TransformDataItem serializedTransform in _serializedTransforms)
            {
                // Returning right after Remove is required, since changing the list while foreach
                // continues would throw InvalidOperationException. With records for indexes 0, 1
                // and 2, adding index 1 again leaves the order 0, 2, 1.
                if (serializedTransform.TryGetItemById(TransformItemId.Index, out BaseSerializableItem item)
                    && ((TransformIndexItem)item).Index == index)
                {
                    TransformDataItem newTransformDataItem = new TransformDataItem(newTransform, index, isSelected);
                    _serializedTransforms.Remove(serializedTransform);
                    _serializedTransforms.Add(newTransformDataItem);
                    return;
                }
            }

            TransformDataItem transformDataItem = new TransformDataItem(newTransform, index, isSelected);
            _serializedTransforms.Add(transformDataItem);
        }

        public override List<BaseSerializableItem> GetSceneItems()
        {
            // ConvertAll builds a new list, so editing the result leaves the stored records
            // unchanged.
            return SceneItems.ConvertAll(elem => (BaseSerializableItem)elem);
        }
    }

    public class TransformDataItem : BaseSerializableItem
    {
        public TransformDataItem()
        {
        }

        public TransformDataItem(Transform transform, int index, bool isSelected)
        {
            TransformNameItem name = new TransformNameItem(transform.name);
            AddItem(name);

            TransformIndexItem transformItemId = new TransformIndexItem(index);
            AddItem(transformItemId);

            TransformSelectionStateItem selectionState = new TransformSelectionStateItem(isSelected);
            AddItem(selectionState);

            TransformElementTransformItem transformElementData = new TransformElementTransformItem(transform);
            AddItem(transformElementData);
        }

        /// <summary>
        /// Both getters cast the item found under their id, so each id must map to the matching
        /// item type.
        /// </summary>
        public VeldeLin.Definitions.Transforms.TransformInfo GetTransformInfo() => ((TransformElementTransformItem)GetItemById(TransformItemId.TransformInfo)).Transform;
        public int GetTransformIndex() => ((TransformIndexItem)GetItemById(TransformItemId.Index)).Index;
    }
}
