/*
 * Tree node for saved scene data. Each node keeps its children in a map keyed by the child's Type
 * value, so a parent holds at most one child per key. Adding another child with the same key
 * replaces the first. Subclasses pick their key by overriding Type and mark themselves atomic or
 * collections through the virtual flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
///     Basic ARES Scene item, can only contain other SceneItems
/// </summary>
namespace CalriNia.ARES.Systems.SceneManagement
{
    public class BaseSerializableItem
    {
        [NonSerialized]
        public Guid Id;

        /// <summary>
        ///     The item map to contain all the items which need to be serialized.
        /// </summary>
        private readonly Dictionary<ValueType, BaseSerializableItem> _itemMap = new Dictionary<ValueType, BaseSerializableItem>();

        /// <summary>
        /// The default key is a boxed int -1, so two children that both keep it collide and the
        /// second replaces the first. Boxed keys compare by type and value, so an enum member and
        /// an int with the same number are different keys.
        /// </summary>
        protected virtual ValueType Type => -1;

        public Dictionary<ValueType, BaseSerializableItem> ItemMap => this._itemMap;

        public virtual string Name { get; set; }

        public virtual bool IsItemCollection => false;

        /// <summary>
        /// Returns whether this item is an atomic sceneItem (e.g. string, bool, int) or not.
        /// Override in atomic items only.
        /// </summary>
        public virtual bool IsAtomicItem => false;

        public BaseSerializableItem GetItemById(ValueType itemIdType)
        {
            // Throws KeyNotFoundException when no child has this key; TryGetItemById is the
            // non-throwing form.
            return this._itemMap[itemIdType];
        }

        public bool TryGetItemById(ValueType itemIdType, out BaseSerializableItem sceneItem)
        {
            return this._itemMap.TryGetValue(itemIdType, out sceneItem);
        }

        /// <summary>
        /// Checks only the key, so a different item of the same Type also counts as contained.
        /// </summary>
        protected bool ContainsItem(BaseSerializableItem item)
        {
            return this._itemMap.ContainsKey(item.Type);
        }

        public virtual List<BaseSerializableItem> GetSceneItems()
        {
            return this._itemMap.Values.ToList();
        }

        public void AddItem(BaseSerializableItem item)
        {
            // Both branches store the item under its key; adding two SceneNameItem instances
            // leaves only the second.
            if (!this._itemMap.ContainsKey(item.Type))
            {
                this._itemMap.Add(item.Type, item);
            }
            else
            {
                this._itemMap[item.Type] = item;
            }
        }

        public void ClearItems()
        {
            this._itemMap.Clear();
        }
    }
}
