// Stand-in for Unity's UnityEngine.Resources (core module): loads assets from the folder the host points at (Engine.SetPaths): text, bytes, images, JSON ScriptableObjects; null when absent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The folder that stands for the project's Resources folders (set by Engine.SetPaths or the host).</summary>
        public static string RootFolder { get; set; }

        /// <summary>Host side: registers an object built in code under a Resources path (e.g. a prefab made with Engine.CreatePrefab).</summary>
        public static void Register(string path, Object asset) => s_Registered[Normalize(path)] = asset;

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            if (s_Registered.TryGetValue(key, out var reg) && reg != null && systemTypeInstance.IsInstanceOfType(reg)) return reg;
            foreach (var file in CandidateFiles(key))
            {
                var obj = AssetFiles.Load(file, systemTypeInstance);
                if (obj != null)
                {
                    obj.name = Path.GetFileNameWithoutExtension(file);
                    return obj;
                }
            }
            return null;
        }

        static IEnumerable<string> CandidateFiles(string key)
        {
            if (string.IsNullOrEmpty(RootFolder) || !Directory.Exists(RootFolder)) yield break;
            string full = Path.Combine(RootFolder, key);
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (dir == null || !Directory.Exists(dir)) yield break;
            foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.Ordinal)) yield return f;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            var result = new List<Object>();
            foreach (var kv in s_Registered)
                if ((key == "" || kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase) || kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                    && kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value))
                    result.Add(kv.Value);
            if (!string.IsNullOrEmpty(RootFolder))
            {
                string dir = Path.Combine(RootFolder, key);
                if (Directory.Exists(dir))
                {
                    foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                        var obj = AssetFiles.Load(f, systemTypeInstance);
                        if (obj == null) continue;
                        obj.name = Path.GetFileNameWithoutExtension(f);
                        result.Add(obj);
                    }
                }
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            AsyncOperation.CompleteNextFrame(req, () => req.m_Asset = Load(path, type));
            return req;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which frees the asset's memory so that a later Load
        /// reads it again.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Returns an operation that is already complete and frees nothing, unlike Unity, which
        /// scans for and unloads unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();

        public static T GetBuiltinResource<T>(string path) where T : Object => GetBuiltinResource(typeof(T), path) as T;

        public static Object GetBuiltinResource(Type type, string path)
        {
            // Only Font and Shader are served, and each Font call makes a new Font object; any
            // other type gives null, unlike Unity, which also returns built-in meshes and other
            // assets.
            if (type == typeof(Font)) return new Font(Path.GetFileNameWithoutExtension(path));
            if (type == typeof(Shader)) return Shader.Find(path);
            return null;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => Object.LiveObjects().Where(type.IsInstanceOfType).ToArray();

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();

        public static Object InstanceIDToObject(int instanceID) => Object.LiveObjects().FirstOrDefault(o => o.GetInstanceID() == instanceID);
    }
}
