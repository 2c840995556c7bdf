// Stand-in for Unity's UnityEngine.SceneManagement.Scene (core module): a handle to a loaded scene and its root GameObjects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneManager.SceneData Data => SceneManager.GetData(m_Handle);

        public int handle => m_Handle;

        public string name
        {
            get => Data?.Name;
            set { if (Data != null) Data.Name = value; }
        }

        public string path => Data?.Path ?? "";

        public int buildIndex => Data?.BuildIndex ?? -1;

        public bool isLoaded => Data != null && Data.Loaded;

        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the scene has been modified
        /// since it was last saved.
        /// </summary>
        public bool isDirty => false;

        public bool isSubScene { get; set; }

        public int rootCount => Data?.Roots.Count(r => !r.m_Destroyed) ?? 0;

        public bool IsValid() => Data != null;

        /// <summary>
        /// For an invalid scene Unity throws an ArgumentException, while this stub returns an empty
        /// array.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(r => !r.m_Destroyed).ToArray() ?? Array.Empty<GameObject>();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        internal void AddRoot(GameObject go)
        {
            var d = Data;
            if (d != null && !d.Roots.Contains(go)) d.Roots.Add(go);
        }

        internal void RemoveRoot(GameObject go) => Data?.Roots.Remove(go);

        internal int RootIndexOf(GameObject go) => Data?.Roots.IndexOf(go) ?? 0;

        internal void SetRootIndex(GameObject go, int index)
        {
            var d = Data;
            if (d == null) return;
            d.Roots.Remove(go);
            d.Roots.Insert(Math.Max(0, Math.Min(index, d.Roots.Count)), go);
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public bool Equals(Scene other) => other.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }
}
