using System.Collections.Generic;
namespace Absorber.Infrastructure
{
    /// <summary>
    /// A hash map that supports multiple values for a single key.
    /// </summary>
    public class MultiHashMap<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        #region Contructor

        public MultiHashMap() : base()
        {
        }

        #endregion

        #region Override methods

        /// <summary>
        /// This overload adds a single value, creating the key's set on first use. Adding a
        /// duplicate value to a key changes nothing, because each set holds a value once.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            HashSet<TValue> values;

            // The base dictionary Add is only reached when the key is absent, so it cannot throw
            // for a duplicate key.
            if (!this.TryGetValue(key, out values))
            {
                values = new HashSet<TValue>();
                base.Add(key, values);
            }

            values.Add(value);
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Returns true if the passed in value is contained for the key.
        /// </summary>
        public bool ContainsValue(TKey key, TValue value)
        {
            // A missing key counts as not found and does not throw.
            bool itemFound = false;
            HashSet<TValue> values;
            if (this.TryGetValue(key, out values))
            {
                itemFound = values.Contains(value);
            }

            return itemFound;
        }

        /// <summary>
        /// <para>Removes a value from the HashSet pointed to by the specified key.</para>
        /// <para>If the key and value are not found in the MultiHashMap, nothing happens.</para>
        /// </summary>
        public void Remove(TKey key, TValue value)
        {
            HashSet<TValue> values;

            if (this.TryGetValue(key, out values))
            {
                values.Remove(value);

                // Drops a key once its set is empty, so every stored key keeps at least one value.
                if (values.Count <= 0)
                {
                    // Resolves to the base dictionary Remove(TKey), because this class declares no
                    // single-argument Remove.
                    this.Remove(key);
                }
            }
        }

        /// <summary>
        /// Merges this MultiHashMap with toMergeWith.
        /// </summary>
        /// <param name="toMergeWith">The map whose values are added to this one.</param>
        public void Merge(MultiHashMap<TKey, TValue> toMergeWith)
        {
            // Passing null leaves this map unchanged.
            if (toMergeWith == null)
            {
                return;
            }

            foreach (var kvp in toMergeWith)
            {
                var hashSet = kvp.Value;
                foreach (var value in hashSet)
                {
                    // Values go through Add one by one, so this map gets its own sets rather than
                    // sharing the source's.
                    this.Add(kvp.Key, value);

                }
            }
        }

        /// <summary>
        /// Returns a value hashset with the specified key. If the key can't be found this will return null.
        /// </summary>
        /// <param name="returnEmptySet">If true, then this function returns an empty hash set instead of null if the key can't be found.</param>
        public HashSet<TValue> GetValues(TKey key, bool returnEmptySet = true)
        {
            HashSet<TValue> values = null;

            // With returnEmptySet, a missing key gives a new set that is not stored. Adding to it
            // does not change the map.
            if (!this.TryGetValue(key, out values) & returnEmptySet)
            {
                values = new HashSet<TValue>();
            }

            return values;
        }

        #endregion

    }
}
