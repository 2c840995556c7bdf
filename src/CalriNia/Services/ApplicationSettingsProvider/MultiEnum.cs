using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary> Contains value and allowed options and a field to serialize the values </summary>
    [System.Serializable]
    public struct MultiEnum
    {
        /// <summary> The multi toggle key value separator </summary>
        internal const string KEY_VALUE_SEPARATOR = ":::";
        /// <summary> The map element separator </summary>
        internal const string MAP_ELEMENT_SEPARATOR = ";";

        /// <summary>
        /// This cache is not serialized. It stays null after default construction or
        /// deserialization until GetMultiEnums fills it.
        /// </summary>
        private List<int> _multiEnums;

        /// <summary> serialized field only for enums to enable custom value drawer </summary>
        [SerializeField] private List<int> _values;
        
        /// <summary> multi enum value </summary>
        public List<int> MultiEnums => GetMultiEnums();

        public MultiEnum(List<int> value)
        {
            _values = value;
            _multiEnums = new List<int>();
        }

        /// <summary> to string </summary>
        /// <returns> "#;#;" </returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Values [2, 5] give "2;5;", with a trailing separator.
            foreach (int multiEnum in MultiEnums)
            {
                stringBuilder.Append($"{multiEnum}{MAP_ELEMENT_SEPARATOR}");
            }
            return stringBuilder.ToString();
        }

        /// <summary> Parses serialized string into a MultiEnum </summary>
        /// <param name="input"> The string to be passed in for deserialization </param>
        /// <param name="result"> The resulting deserialized MultiEnum instance </param>
        /// <returns>The resulting value is set to true if deserialization was successful; otherwise false</returns>
        public static bool TryParse(string input, out MultiEnum result)
        {
            try
            {
                // "2;5;" parses to [2, 5]. Empty entries are dropped, so "" gives an empty list
                // and returns true. Null input or a non-integer entry throws inside the try, so
                // the method logs and returns false with a default result.
                string[] keyValuePairs = input.Split(
                        new string[] { MAP_ELEMENT_SEPARATOR },
                        System.StringSplitOptions.RemoveEmptyEntries);

                List<int> resultMap = new List<int>();

                foreach (string keyValuePair in keyValuePairs)
                {
                    int enumIndex = int.Parse(keyValuePair);
                    resultMap.Add(enumIndex);
                }

                result = new MultiEnum()
                {
                    _values = resultMap
                };
                
                // This fills the cache on result itself, since result is a variable and not a
                // copy.
                result.GetMultiEnums();
                
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                result = new MultiEnum();
                return false;
            }

            return true;
        }

        /// <summary> Gets the enum values within this <see cref="MultiEnum"/> </summary>
        /// <returns> the up to date enum values </returns>
        private List<int> GetMultiEnums() 
        {
            // The cache is reused while it matches _values element by element. Duplicates are
            // kept in order.
            if (_multiEnums != null && _values.SequenceEqual(_multiEnums))
            {
                return _multiEnums;
            }

            int multiEnumsCount = _values.Distinct().ToList().Count;
            int valuesCount = _values.Count;
            _multiEnums = new List<int>(multiEnumsCount);

            for (int i = 0; i < valuesCount; i++)
            {
                _multiEnums.Add(_values[i]);
            }

            return _multiEnums;
        }
    }
}
