using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary> Contains value and allowed options and a field to serialize the values </summary>
    [System.Serializable]
    public struct MultiToggle
    {
        /// <summary> The multi toggle key value separator </summary>
        internal const string KEY_VALUE_SEPARATOR = ":::";
        /// <summary> The multi toggle map element separator </summary>
        internal const string MAP_ELEMENT_SEPARATOR = ";";

        /// <summary>
        /// Cache built from the parallel _keys and _values lists; it is not serialized.
        /// </summary>
        private Dictionary<string, bool> _multiToggleMap;

        /// <summary> serialized field only for dictionaries to enable custom value drawer </summary>
        [SerializeField] private List<string> _keys;
        /// <summary> serialized field only for dictionaries to enable custom value drawer </summary>
        [SerializeField] private List<bool> _values;

        /// <summary> The multi toggle dictionary </summary>
        public Dictionary<string, bool> MultiToggleMap => GetMap();

        /// <summary> to string </summary>
        /// <returns> "key:::True;key:::False;" </returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (string key in MultiToggleMap.Keys)
            {
                // A bool prints as "True" or "False", which bool.Parse reads back. A key
                // containing ";" or ":::" does not survive a round trip.
                stringBuilder.Append($"{key}{KEY_VALUE_SEPARATOR}{MultiToggleMap[key]}{MAP_ELEMENT_SEPARATOR}");
            }
            return stringBuilder.ToString();
        }

        /// <summary> Parses serialized string into a MultiToggle </summary>
        /// <param name="input"> The string to be be passed in for deserialization </param>
        /// <param name="result"> The resulting deserialized MultiToggle instance </param>
        /// <returns>The resulting value is set to true if deserialization was successful; otherwise false</returns>
        public static bool TryParse(string input, out MultiToggle result)
        {
            try
            {
                // "a:::True;b:::false;" gives {a: true, b: false}. An entry without ":::" fails at
                // keyValue[1], a non-bool value fails bool.Parse, and null input fails Split. Each
                // of these returns false with a default result. A repeated key keeps its last
                // value.
                string[] keyValuePairs = input.Split(
                        new string[] { MAP_ELEMENT_SEPARATOR },
                        System.StringSplitOptions.RemoveEmptyEntries);

                Dictionary<string, bool> resultMap = new Dictionary<string, bool>();

                foreach (string keyValuePair in keyValuePairs)
                {
                    string[] keyValue = keyValuePair.Split(
                        new string[] { KEY_VALUE_SEPARATOR }, 
                        System.StringSplitOptions.RemoveEmptyEntries);
                    string key = keyValue[0];
                    bool value = bool.Parse(keyValue[1]);
                    resultMap[key] = value;
                }

                result = new MultiToggle()
                {
                    _keys = resultMap.Keys.ToList(),
                    _values = resultMap.Values.ToList()
                };

                result.GetMap();
            }
            catch (System.Exception e)
            {
                result = new MultiToggle();
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        }

        /// <summary> Gets the value of multi toggle map within this multi toggle </summary>
        /// <returns> The up to date multi toggle map </returns>
        private Dictionary<string, bool> GetMap()
        {
            if (_keys == null) return null;
            // The map is reused while the counts match. Duplicate keys in _keys make the map
            // smaller than the key list, so it is then rebuilt on every read.
            if (_multiToggleMap != null && _keys.Count == _multiToggleMap.Count)
            {
                return _multiToggleMap;
            }

            int capacity = _keys.Distinct().ToList().Count;
            int count = _keys.Count;

            // Missing values default to false; extra values are ignored after the warning.
            while(_values.Count < count)
            {
                _values.Add(false);
            }

            if(_values.Count > count)
            {
                Debug.LogWarning("MultiToggle has different value and key count");
            }

            _multiToggleMap = new Dictionary<string, bool>(capacity);

            for (int i = 0; i < count; i++)
            {
                // A later duplicate of a key overwrites the earlier value.
                _multiToggleMap[_keys[i]] = _values[i];
            }

            return _multiToggleMap;
        }
    }
}
