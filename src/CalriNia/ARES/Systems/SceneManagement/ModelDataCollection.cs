/*
 * Keeps the list of saved model records for a scene, at most one per model root when entries are
 * added through AddDataItem. Items are replaced when re-added and removed by root transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelDataCollection : BaseSerializableItem
    {
        [NonSerialized]
        public new const AresSpaceItemId ItemType = AresSpaceItemId.ModelCollection;

        protected override ValueType Type => AresSpaceItemId.ModelCollection;
        public override bool IsItemCollection => true;

        public List<ModelDataItem> ModelItems => _modelItems;
        public List<ModelDataItem> SceneItems => _modelItems;

        private readonly List<ModelDataItem> _modelItems = new List<ModelDataItem>();

        public ModelDataCollection()
        {
        }

        /// <summary>
        /// Uses the given list itself as storage rather than a copy, so later changes to dataList
        /// show up in this collection.
        /// </summary>
        public ModelDataCollection(List<ModelDataItem> dataList)
        {
            _modelItems = dataList;
        }

        public override List<BaseSerializableItem> GetSceneItems()
        {
            return SceneItems.ConvertAll(elem => elem as BaseSerializableItem);
        }

        /// <summary>
        /// An entry counts as existing if it is the same object or has the same Root. It is removed
        /// and the new one appended, so re-adding moves a model to the end of the list.
        /// </summary>
        public void AddDataItem(ModelDataItem modelData)
        {
            ModelDataItem existingItem = _modelItems.FirstOrDefault(i => i == modelData || i.Root == modelData.Root);

            if (existingItem != null)
            {
                _modelItems.Remove(existingItem);
            }

            _modelItems.Add(modelData);
        }

        /// <summary>
        /// Removes only the first entry with this root; if none matches, nothing changes.
        /// </summary>
        public void RemoveModel(UnityEngine.Transform modelRoot)
        {
            ModelDataItem existingItem = _modelItems.FirstOrDefault(i => i.Root == modelRoot);

            if (existingItem != null)
            {
                _modelItems.Remove(existingItem);
            }
        }
    }
}
