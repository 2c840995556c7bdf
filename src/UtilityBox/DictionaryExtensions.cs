/*
 * Adds guarded extension methods to Dictionary: inserts, removals, lookups and key swaps that
 * report missing or duplicate keys through the Unity console instead of throwing, plus conversions
 * to arrays, lists and sorted copies. Most methods check ContainsKey before they touch the
 * dictionary. IsValidKeyAndValue is the shared lookup under IsValidDictionary and
 * GetKeyValueOrDefault, so its null and missing-key rules hold for them too. The debugLog flags
 * only gate some messages; a few errors are logged whatever the flag says.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace UtilityBox
{
    public static class DictionaryExtensions
    {
        public static bool AddIfNotExist<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, TVal value, bool debugLog = false)
        {
            // On a duplicate key the stored value stays as it was and false is returned, where a
            // plain Add would throw ArgumentException.
            if(dict.ContainsKey(key))
            {
                if(debugLog)
                    Debug.Log($"Can't add. Key {key} already exist in the Dictionary");
                
                return false;
            }
            
            dict.Add(key, value);
            return true;
        }

        public static bool RemoveIfExist<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, bool debugLog = false)
        {
            // Returns false when there is nothing to remove, so callers can tell whether the
            // dictionary changed.
            if(!dict.ContainsKey(key))
            {
                if(debugLog)
                    Debug.Log($"Can't remove. Key {key} not exist in the Dictionary");
                
                return false;
            }
            
            dict.Remove(key);
            return true;
        }

        public static bool IsValidDictionary<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, bool debugLog = true)
        {
            // The found value is thrown away, so this only reports whether the key exists with a
            // non-null value; it logs by default.
            TVal val = default(TVal);
            return dict.IsValidKeyAndValue(key, out val, debugLog);
        }
        
        public static bool IsValidKeyAndValue<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, out TVal value, bool debugLog = true)
        {
            // A null dictionary is always logged as an error, even when debugLog is false.
            if(dict == null)
            {
                Debug.LogError("Input dictionary is null");
                value = default(TVal);
                return false;
            }
            
            if(dict.ContainsKey(key))
            {
                value = dict[key];
                
                // For value types this test always passes, so a Dictionary<string,int> holding 0
                // for a key still returns true; only reference or nullable values can fail here,
                // and the out value is then null.
                if(value != null)
                    return true;
                else
                {
                    if(debugLog)
                        Debug.Log($"Value is null for key [{key}] in Dictionary [{dict}].");
                    
                    return false;
                }
            }
            
            if(debugLog)
                Debug.Log($"Key [{key}] not found in the Dictionary [{dict}]");
            
            value = default(TVal);
            return false;
        }

        public static void RemoveKeys<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey[] keys, bool debugLog = true)
        {
            // A null keys array throws; each missing key is skipped and logged on its own when
            // debugLog is true.
            for(int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                dict.RemoveIfExist(key, debugLog);
            }
        }

        
        /// <summary>
        /// Add or update the existing dictionary value if key exist.
        /// </summary>
        public static void AddOrUpdate<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, TVal value)
        {
            // A duplicate key never throws here: an existing key keeps its slot and only its value
            // changes.
            if(dict.ContainsKey(key))
                dict[key] = value;
            else
                dict.Add(key, value);
        }

        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dict, List<KeyValuePair<TKey, TValue>> kvpList)
        {
            // A key that is already present throws ArgumentException partway through, and the
            // pairs added before it stay in the dictionary.
            foreach(KeyValuePair<TKey, TValue> keyValuePair in kvpList)
                dict.Add(keyValuePair.Key, keyValuePair.Value);
        }

        public static Dictionary<TKey, List<TValue>> ToDictionary<TKey, TValue>(this IEnumerable<IGrouping<TKey, TValue>> groupings)
        {
            // Each group is copied into its own List, so the result does not depend on the source
            // sequence later; groupings from GroupBy have distinct keys, but any repeated key
            // throws.
            return groupings.ToDictionary(group => group.Key, group => group.ToList());
        }

        public static bool IsNullOrEmpty<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            // Being an extension method, this can be called on a null reference and then returns
            // true.
            return dict == null || dict.Count == 0;
        }

        public static void PrintKeysValues<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            foreach(KeyValuePair<TKey, TVal> kvp in dict)
            {
                // A null value throws NullReferenceException at ToString, which stops the listing
                // at that entry.
                Debug.Log("KEY= " + kvp.Key.ToString() + " VALUE= " + kvp.Value.ToString());
            }
        }

        public static TVal[] ToValuesArray<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            // The returned array is a snapshot in the dictionary's enumeration order and does not
            // follow later changes.
            return dict.Values.ToArray();
        }

        public static TKey[] ToKeysArray<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            return dict.Keys.ToArray();
        }

        public static int GetKeyIndex<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key)
        {
            // The index is a position in the current key enumeration order, which Dictionary does
            // not promise to keep after removals.
            return dict.Keys.ToArray().IndexOf(key);
        }
        
        public static TVal GetKeyValueOrDefault<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, TVal defaultVal = default(TVal), bool debugLog = true)
        {
            TVal value = default(TVal);
            // defaultVal comes back in three cases: null dictionary, missing key, or null stored
            // value. For {"a": null} and defaultVal "x", asking for "a" gives "x".
            bool isValid = dict.IsValidKeyAndValue(key, out value, debugLog);
            return isValid ? value : defaultVal;
        }
        
        public static KeyValuePair<TKey, TVal>[] ToKeyValueArray<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            return dict.ToList().ToArray();
        }
        
        public static TVal ReplaceKey<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey currentKey, TKey newKey, bool debugLog = true)
        {
            // The old key is removed before newKey is checked, so when both keys are equal the
            // value is removed and added back under the same key.
            if(dict.ContainsKey(currentKey))
            {
                var value = dict[currentKey];
                dict.Remove(currentKey);
                
                // When newKey already exists, its old value is lost. For {a:1, b:2}, ReplaceKey(a,
                // b) leaves {b:1} and returns 1; this message is logged even when debugLog is
                // false.
                if(dict.ContainsKey(newKey))
                {
                    dict[newKey] = value;
                    Debug.Log($"New key [{newKey}] already exist in Dictionary, overriding its value [{dict}]");
                }
                else
                    dict.Add(newKey, value);

                return value;
            }
            
            if(debugLog)
                Debug.LogError($"Key [{currentKey}] not found in the Dictionary [{dict}]");

            // A missing currentKey leaves the dictionary unchanged and returns default, which
            // can't be told apart from a stored default value.
            return default;
        }

        public static Dictionary<TKey, TVal> ShortByValues<TKey, TVal>(this Dictionary<TKey, TVal> dict)
        {
            // Entries are sorted ascending by the default comparer for TVal and added to a new
            // dictionary in that order; the source dictionary is left as it was, and a TVal with
            // no ordering throws while sorting.
            return dict.OrderBy(kvPair => kvPair.Value).ToDictionary(x => x.Key, x => x.Value);
        }
        

        /// <summary>
        /// Get first value that match the key variable.
        /// </summary>
        public static TKey GetKeyFromValue<TKey, TVal>(this Dictionary<TKey, TVal> dict, TVal valueVar)
        {
            // A linear scan in enumeration order, so with duplicate values the key returned
            // depends on that order.
            foreach(TKey keyVar in dict.Keys)
            {
                TVal value = dict[keyVar];
                
                if(EqualityComparer<TVal>.Default.Equals(value, valueVar))
                    return keyVar;
            }
            
            // On no match, default(TKey) is returned, which may itself be a real key, such as 0
            // for int keys.
            Debug.LogError("Error finding the key for the given value");
            return default(TKey);
        }
    }
}
