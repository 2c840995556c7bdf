/*
 * Thin wrappers over PlayerPrefs. Booleans are stored as the strings "True" or "False" and read
 * back with bool.TryParse. SetBoolean and SetInt only overwrite keys that already exist, so
 * SetInitialBoolean or SetInitialInt must run first. Those two never overwrite existing values.
 * SetCompleted and InvokeOnce give one-time actions: the first flips a stored false to true, and
 * the second runs while the key is missing.
 */
using System;
using UnityEngine;

namespace UtilityBox
{
    public static class PrefsUtil
    {
        /// <summary>
        /// Returns true or false if player prefs key is set. Else returns defaultValue
        /// </summary>
        /// <param name="prefsKey"></param>
        /// <returns></returns>
        public static bool? GetBoolean(string prefsKey, bool? defaultValue = null)
        {
            // The same log message is shared by both failure paths.
            Action logError = () =>
            {
                Debug.Log("Prefs Key '" + prefsKey + "' is not defined, can't parse value to boolean. Returning default value.");
            };

            if (PlayerPrefs.HasKey(prefsKey))
            {
                // TryParse accepts "True" or "False" in any case. Any other stored string falls
                // back to defaultValue, which is null unless given, so callers can tell a missing
                // value from false.
                if (bool.TryParse(PlayerPrefs.GetString(prefsKey), out bool result))
                {
                    return result;
                }
                else
                {
                    logError.Invoke();
                }
            }
            else
            {
                logError.Invoke();
            }

            return defaultValue;
        }

        public static void SetBoolean(string prefsKey, bool value)
        {
            // Writes only when the key already exists, so call SetInitialBoolean first. The stored
            // text is read back by GetBoolean.
            if (!PlayerPrefs.HasKey(prefsKey))
            {
                Debug.Log("Prefs Key is not initialized yet. Returning");
                return;
            }

            PlayerPrefs.SetString(prefsKey, value ? bool.TrueString : bool.FalseString);
        }

        public static void SetInitialBoolean(bool initialValue, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (!PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.SetString(key, initialValue ? bool.TrueString : bool.FalseString);
                }
            }
        }

        public static void SetInitialInt(int initialValue, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (!PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.SetInt(key, initialValue);
                }
            }
        }

        public static void DeleteKeys(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (key.IsNullOrEmpty()) 
                    continue;

                if (PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.DeleteKey(key);
                }
            }
        }

        /// <summary>
        /// An empty keys array returns true. The loop stops at the first missing key.
        /// </summary>
        public static bool IsAllKeysExist(params string[] keys)
        { 
            foreach (var key in keys)
            {
                if (!PlayerPrefs.HasKey(key))
                {
                    return false;
                }
            }
            return true;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetInt(key);
            }

            Debug.Log("Key not found, returning default value.");
            return defaultValue;
        }

        public static void SetInt(string prefsKey, int value, bool addToPrevious = false)
        {
            if (PlayerPrefs.HasKey(prefsKey))
            {
                int curValue = PlayerPrefs.GetInt(prefsKey);

                // With addToPrevious, a stored 5 and a value of 3 save 8. A missing key is only
                // logged and nothing is written.
                var valueToSave = addToPrevious ? curValue + value : value;

                PlayerPrefs.SetInt(prefsKey, valueToSave);
            }
            else
            {
                Debug.Log("Prefs key not found!");
            }
        }

        /// <summary>
        /// Will complete something once based on a prefs key bool that is currently false
        /// </summary>
        /// <param name="key"></param>
        public static void SetCompleted(string key, Action OnComplete)
        {
            if (PlayerPrefs.HasKey(key))
            {
                if (bool.TryParse(PlayerPrefs.GetString(key), out bool value))
                {
                    // Only a stored false triggers the action, and it is set to true before
                    // OnComplete runs. A stored true does nothing, so the action happens at most
                    // once per key.
                    if (!value)
                    {
                        PlayerPrefs.SetString(key, bool.TrueString);
                        OnComplete?.Invoke();
            
                    }
                }
                else
                {
                    Debug.Log("Can't parse string value to boolean");
                    return;
                }

            }
            else
            {
                Debug.Log("Key not found!");
            }
        }

        public static void InvokeOnce(Action OnInvoke, string key)
        {
            // Only the presence of the key matters; the stored 1 is never read. The key is written
            // after OnInvoke, so if the action throws, the key stays unset and the action runs
            // again on the next call.
            if (!PlayerPrefs.HasKey(key))
            {
                if (OnInvoke != null)
                {
                    OnInvoke();
                    PlayerPrefs.SetInt(key, 1);
                }
                else
                {
                    Debug.LogError("Action is null");
                }
            }
        }
    }
}
