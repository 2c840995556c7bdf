// Stand-in for Unity's UnityEngine.GameObject (core module): components, active state in hierarchy, tag, layer, Find; no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        Transform m_Transform;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";
        internal bool m_Awakened;
        internal Scene m_Scene;

        /// <summary>Objects the host builds as prefabs (templates for Instantiate) are not in any scene.</summary>
        internal bool IsPrefabAsset => m_Transform != null && m_Transform.root.gameObject.m_IsAsset;

        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManager.SceneForNewObjects();
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            m_Scene.AddRoot(this);
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Scene = SceneManager.SceneForNewObjects();
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            AttachComponent(m_Transform);
            m_Scene.AddRoot(this);
        }

        internal static GameObject CreateDetached(string name, bool rectTransform)
        {
            var go = new GameObject(name, rectTransform);
            go.m_Scene.RemoveRoot(go);
            go.m_Scene = default;
            return go;
        }

        internal void SetActiveRaw(bool value) => m_ActiveSelf = value;

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which logs an error and
        /// ignores a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get => m_Tag;
            // Any string is accepted as the tag here, with null or empty turned into Untagged,
            // unlike Unity, which throws a UnityException when the tag is not defined in the tag
            // manager.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public Scene scene => transform.root.gameObject.m_Scene;

        public ulong sceneCullingMask => ulong.MaxValue;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        /// <summary>
        /// An undefined tag simply compares unequal here, unlike Unity, which logs an error that
        /// the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive)
                Lifecycle.ActiveInHierarchyChanged(this, nowActive);
        }

        internal void MarkDontDestroyOnLoad()
        {
            m_DontDestroyOnLoad = true;
            if (transform.parent == null) SceneManager.MoveToDontDestroyOnLoad(this);
        }

        // ---- components ----

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        internal void DetachComponent(Component c) => m_Components.Remove(c);

        internal IEnumerable<Component> LiveComponents() => m_Components.Where(c => !c.m_Destroyed).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    return ReplaceTransformWithRect();
                return m_Transform;
            }
            if (componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError($"Cannot add component of abstract type {componentType.Name}");
                return null;
            }
            foreach (var req in RequireComponent.RequiredTypes(componentType))
                if (GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }
            var comp = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(comp);
            Lifecycle.ComponentAdded(comp);
            return comp;
        }

        RectTransform ReplaceTransformWithRect()
        {
            var old = m_Transform;
            var rt = new RectTransform();
            rt.CopyFrom(old);
            int idx = m_Components.IndexOf(old);
            rt.m_GameObject = this;
            m_Components[idx] = rt;
            m_Transform = rt;
            old.MarkDestroyed();
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (!(component is Object o) || o);
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            results.AddRange(GetComponents(type));
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in SelfAndDescendants(includeInactive))
            {
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
            => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
            => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        public Component[] GetComponentsInParent(Type type) => GetComponentsInParent(type, false);

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents(type));
            }
            return list.ToArray();
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            if (!activeInHierarchy) return;
            foreach (var c in LiveComponents())
                if (c is MonoBehaviour mb && Messages.Send(mb, methodName, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>
        /// The options argument is ignored here. Every level is sent with DontRequireReceiver, so
        /// no error is logged when nothing receives the message. Unity logs one under
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        /// <summary>
        /// The options argument is ignored here as well. Each object is sent with
        /// DontRequireReceiver, so a broadcast that no MonoBehaviour receives logs nothing. Unity
        /// logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (var g in SelfAndDescendants(false).ToArray())
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var root in SceneManager.AllRootObjects())
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    var t = root.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (rooted) return null;
                foreach (var go in AllSceneGameObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    var t = go.transform.Find(path);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllSceneGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal static IEnumerable<GameObject> AllSceneGameObjects()
            => SceneManager.AllRootObjects().SelectMany(r => r.SelfAndDescendants(true));

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// An undefined tag just finds nothing here and in FindGameObjectsWithTag below, unlike
        /// Unity, where both throw a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
            => AllSceneGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));

        public static GameObject[] FindGameObjectsWithTag(string tag)
            => AllSceneGameObjects().Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = PrimitiveMeshes.Create(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Plane:
                case PrimitiveType.Quad: go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh; break;
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Lifecycle.DestroyGameObject(this);
        }
    }
}
