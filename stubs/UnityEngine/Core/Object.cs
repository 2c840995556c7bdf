// Stand-in for Unity's UnityEngine.Object (core module): names, instance ids, destroy/instantiate/find; a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        static readonly object s_Lock = new object();
        internal static readonly HashSet<Object> s_Live = new HashSet<Object>();
        internal static readonly List<Object> s_LiveOrdered = new List<Object>();

        int m_InstanceId;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;
        internal bool m_DontDestroyOnLoad;

        public Object()
        {
            lock (s_Lock)
            {
                m_InstanceId = s_NextId++;
                s_Live.Add(this);
                s_LiveOrdered.Add(this);
            }
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceId;

        public override int GetHashCode() => m_InstanceId;

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            if (other == null) return !IsAlive(this);
            return false;
        }

        public override string ToString() => $"{name} ({GetType().FullName})";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        // ---- destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f)
            {
                Engine.Schedule(Time.time + t, () => Destroy(obj));
                return;
            }
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            // Outside the Engine loop the object is destroyed at once in this stub, unlike Unity,
            // where Destroy always waits until after the current update loop.
            if (Engine.IsInsideLoop)
                Engine.QueueDestroy(obj);
            else
                obj.DestroyNow();
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored here, so assets are destroyed like any other object.
        /// Unity refuses to destroy an asset unless it is true, logging an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            obj.m_DestroyQueued = true;
            obj.DestroyNow();
        }

        /// <summary>Copy of an asset-like object for Instantiate: a new instance with the serialized fields copied.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)Activator.CreateInstance(GetType(), true);
            SerializedFields.Copy(this, copy, null);
            CopyAssetStateTo(copy);
            if (copy is ScriptableObject so) Lifecycle.ScriptableObjectCreated(so);
            return copy;
        }

        /// <summary>Engine-side state (meshes, textures, materials) a clone must carry beyond serialized fields.</summary>
        internal virtual void CopyAssetStateTo(Object copy) { }

        internal virtual void DestroyNow()
        {
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            lock (s_Lock)
            {
                s_Live.Remove(this);
                s_LiveOrdered.Remove(this);
            }
        }

        /// <summary>
        /// A child object or its component marks its whole root hierarchy here, unlike Unity, which
        /// only accepts root GameObjects or components on them and otherwise logs a warning.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.MarkDontDestroyOnLoad();
            }
            target.m_DontDestroyOnLoad = true;
        }

        // ---- instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Cloner.Clone(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => Cloner.Clone(original, parent, true, position, rotation);

        // ---- find ----

        internal static IEnumerable<Object> LiveObjects()
        {
            lock (s_Lock) return s_LiveOrdered.Where(o => !o.m_Destroyed).ToArray();
        }

        static bool Matches(Object o, Type type, bool includeInactive)
        {
            if (!type.IsInstanceOfType(o)) return false;
            if (includeInactive) return true;
            if (o is GameObject g) return g.activeInHierarchy;
            if (o is Component c)
            {
                if (c.gameObject == null || !c.gameObject.activeInHierarchy) return false;
                if (c is Behaviour b && !b.enabled) return false;
            }
            return true;
        }

        static bool IsSceneObject(Object o)
        {
            if (o is GameObject g) return !g.IsPrefabAsset;
            if (o is Component c) return c.gameObject != null && !c.gameObject.IsPrefabAsset;
            return true;
        }

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = LiveObjects().Where(o => IsSceneObject(o) && Matches(o, type, includeInactive)).ToArray();
            // As in Unity, the array's element type is the requested type, so `as T[]` works on it.
            if (type == typeof(Object) || !typeof(Object).IsAssignableFrom(type)) return found;
            var typed = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
            => LiveObjects().FirstOrDefault(o => IsSceneObject(o) && Matches(o, type, includeInactive));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => FindObjectOfType<T>(findObjectsInactive == FindObjectsInactive.Include);

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => FindObjectOfType<T>(findObjectsInactive == FindObjectsInactive.Include);

        public static Object FindFirstObjectByType(Type type) => FindObjectOfType(type);

        public static Object FindFirstObjectByType(Type type, FindObjectsInactive findObjectsInactive)
            => FindObjectOfType(type, findObjectsInactive == FindObjectsInactive.Include);

        public static Object FindAnyObjectByType(Type type) => FindObjectOfType(type);

        public static Object FindAnyObjectByType(Type type, FindObjectsInactive findObjectsInactive)
            => FindObjectOfType(type, findObjectsInactive == FindObjectsInactive.Include);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
            => FindObjectsOfType<T>(findObjectsInactive == FindObjectsInactive.Include);

        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsByType(Type type, FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode)
            => FindObjectsOfType(type, findObjectsInactive == FindObjectsInactive.Include);
    }
}
