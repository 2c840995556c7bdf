/*
 * Dictionary that raises events when entries are added, removed or changed through its own Add,
 * Remove and indexer. These members hide the base ones, so calls made through a plain Dictionary
 * reference raise no events.
 */
using System.Collections.Generic;

namespace UtilityBox
{
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public event System.Action<TKey, TValue> ItemUpdated;

        public event System.Action<bool, TKey, TValue> ItemAddedOrRemoved;

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, so no event is raised for it.
            base.Add(key, value);
            if (!TryGetValue(key, out value)) return;
            if (ItemAddedOrRemoved != null) ItemAddedOrRemoved(true, key, value);
        }

        public void Remove(TKey key)
        {
            TValue value;
            if (!TryGetValue(key, out value)) return;
            IndexOf(Keys, key);
            // Raised before the removal, so handlers can still find the entry; a missing key
            // returns without raising an event.
            if (ItemAddedOrRemoved != null) ItemAddedOrRemoved(false, key, value);
            base.Remove(key);
        }
        
        public new TValue this[TKey key]
        {
            get
            {
                return base[key];
            }
            set
            {
                // The base getter throws for a missing key, so this setter cannot add entries;
                // assigning an equal value raises no event.
                if (!Equals(base[key], value))
                {
                    base[key] = value;
                    if (ItemUpdated != null) ItemUpdated(key, value);
                }
            }
        }

        public new void Clear()
        {
        }

        private int IndexOf(KeyCollection keys, TKey key)
        {
            int pos = 0;
            foreach (var item in keys)
            {
                if (Equals(item, key)) return pos;
                pos++;
            }
            return -1;
        }
    }
}
