// Stand-in for Unity's UnityEngine.PlayerPrefs (core module): int/float/string preferences kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        /// <summary>The file the preferences live in (Application.persistentDataPath/PlayerPrefs.json unless the host sets another).</summary>
        public static string FilePath { get; set; }

        /// <summary>
        /// Unity keeps preferences in a platform store, such as the Windows registry or a macOS
        /// plist; this stub always uses one JSON file, at FilePath or under persistentDataPath.
        /// </summary>
        static string CurrentPath => FilePath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string path = CurrentPath;
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        try
                        {
                            var raw = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path));
                            if (raw != null)
                                foreach (var kv in raw)
                                    s_Values[kv.Key] = kv.Value.Type switch
                                    {
                                        "int" => (object)Convert.ToInt32(kv.Value.Value),
                                        "float" => Convert.ToSingle(kv.Value.Value, System.Globalization.CultureInfo.InvariantCulture),
                                        _ => kv.Value.Value?.ToString() ?? ""
                                    };
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                        }
                    }
                }
                return s_Values;
            }
        }

        sealed class Entry
        {
            public string Type;
            public object Value;
        }

        static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                // Every change is written to disk at once here. Unity holds changes in memory
                // until Save is called or the application quits.
                Save();
            }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values.Remove(key)) Save();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                var raw = new Dictionary<string, Entry>();
                foreach (var kv in Values)
                    raw[kv.Key] = new Entry { Type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string", Value = kv.Value };
                string path = CurrentPath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(raw, Formatting.Indented));
                File.Move(tmp, path, true);
            }
        }
    }
}
