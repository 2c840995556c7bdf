/*
 * Ordered list of a space's measurement items, stored under the MeasurementCollection id and
 * handed to serialization through GetSceneItems as a new list of base items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MeasurementItemCollection : BaseSerializableItem
    {
        [NonSerialized] public const AresSpaceItemId ItemType = AresSpaceItemId.MeasurementCollection;
        public readonly List<DistanceItem> MeasurementItems = new List<DistanceItem>();

        public override bool IsItemCollection => true;

        protected override ValueType Type => AresSpaceItemId.MeasurementCollection;

        public List<DistanceItem> SceneItems => MeasurementItems;

        public MeasurementItemCollection()
        {
        }

        public override List<BaseSerializableItem> GetSceneItems()
        {
            return SceneItems.ConvertAll<BaseSerializableItem>(elem => elem);
        }

        /// <summary>
        /// Upsert by Id: RemoveItem drops the entry with the new item's Id, then the item goes to
        /// the end, so re-adding measurement A to [A, B] gives [B, A].
        /// </summary>
        public void AddItem(DistanceItem newItem)
        {
            RemoveItem(newItem.Id);

            MeasurementItems.Add(newItem);
        }

        public void RemoveItem(Guid id)
        {
            var itemToRemove = MeasurementItems.FirstOrDefault(i => i.Id == id);
            if (itemToRemove != null)
            {
                MeasurementItems.Remove(itemToRemove);
            }
        }
    }

    
}
