  /*
   * Converts arrays and string dictionaries to and from JSON with Unity's JsonUtility, which needs
   * a serializable object at the top level and does not serialize Dictionary. Each conversion
   * therefore goes through a private serializable wrapper: arrays sit in a field named array, and
   * dictionaries become an items array of key/value pairs. JSON read back must use the same field
   * names, so JsonToArray<int> expects a shape like {"array":[1,2]}.
   */
  using System;
  using System.Collections.Generic;
  using UnityEngine;

  namespace UtilityBox
  {
      public static class JsonUtil
      {
          public static T[] JsonToArray<T>(string json)
          {
              //generic type
              //return the converted json into array
              return JsonUtility.FromJson<Wrapper<T>>(json).array;
          }

          /// <summary>
          /// The true argument pretty-prints the output, while DictionaryToJson writes compact
          /// JSON.
          /// </summary>
          public static string ArrayToJson<T>(T[] array)
          {
              var curWrapper = new Wrapper<T> { array = array };
              return JsonUtility.ToJson(curWrapper, true);
          }

          /// <summary>
          /// Converts string dictionary to json string.
          /// </summary>
          /// <param name="dictionary"></param>
          /// <returns></returns>
          public static string DictionaryToJson(Dictionary<string, string> dictionary)
          {
              // {a: b} becomes {"items":[{"key":"a","value":"b"}]}, with entries in the
              // dictionary's enumeration order.
              var items = new List<StringStringDictionary>();
              foreach (var curItem in dictionary)
              {
                  items.Add(new StringStringDictionary { key = curItem.Key, value = curItem.Value });
              }

              StringStringDictionaryArray wrapper = new StringStringDictionaryArray() { items = items.ToArray() };
              return JsonUtility.ToJson(wrapper);
          }

          /// <summary>
          /// Converts Json string to string dictionary
          /// </summary>
          /// <param name="json"></param>
          /// <returns></returns>
          public static Dictionary<string, string> JsonToDictionary(string json,
              Dictionary<string, string> defaultValue = null)
          {
              // If the parse gives null or an empty items array, the method returns defaultValue
              // when one is given, or else an empty dictionary.
              StringStringDictionaryArray jsonResult = JsonUtility.FromJson<StringStringDictionaryArray>(json);

              Dictionary<string, string> dictionary = new Dictionary<string, string>();
              if (jsonResult != null && jsonResult.items.Length > 0)
              {
                  for (int i = 0; i < jsonResult.items.Length; i++)
                  {
                      // Dictionary.Add throws on a repeated key, so JSON that holds the same key
                      // twice fails here.
                      dictionary.Add(jsonResult.items[i].key, jsonResult.items[i].value);    //Add the key and value pairs to the deserialized Dictionary
                  }
              }
              else
              {
                  if (defaultValue != null)
                  {
                      Debug.Log("Invalid dictionary json, returning default value");
                      return defaultValue;
                  }
              }
              return dictionary;
          }

          /// <summary>
          /// JsonUtility serializes public fields, so the field names array, key, value and items
          /// are also the JSON property names.
          /// </summary>
          [Serializable]
          private class Wrapper<T>
          {
              public T[] array;
          }

          [Serializable]
          class StringStringDictionary
          {
              public string key;     //key string
              public string value;  //value string
          }

          [Serializable]
          class StringStringDictionaryArray
          {
              public StringStringDictionary[] items;        //Our array of key value pairs 
          }
      }
  }
