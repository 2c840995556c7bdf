/*
 * Describes one transform as a serializable record. The full constructor adds name, index,
 * selection state and transform data items in that order, and the two getters fetch items by id
 * and cast them to their item types. The empty constructor adds nothing, so its instances answer
 * the getters only once matching items have been added some other way.
 */
using CalriNia.ARES.Systems.SceneManagement.Transforms;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class HandSnapshotData : BaseSerializableItem
    {
        public HandSnapshotData()
        {
        }

        public HandSnapshotData(Transform transform, int index, bool isSelected)
        {
            TransformNameItem name = new TransformNameItem(transform.name);
            AddItem(name);

            TransformIndexItem indexItem = new TransformIndexItem(index);
            AddItem(indexItem);

            TransformSelectionStateItem selectionState = new TransformSelectionStateItem(isSelected);
            AddItem(selectionState);

            TransformElementTransformItem transformElementData = new TransformElementTransformItem(transform);
            AddItem(transformElementData);
        }

        public TransformInfo GetTransformInfo() => ((TransformElementTransformItem)GetItemById(TransformItemId.TransformInfo)).Transform;
        public int GetTransformIndex() => ((TransformIndexItem)GetItemById(TransformItemId.Index)).Index;
    }
}
