// Stand-in for Unity's UnityEngine.Component (core module): a part attached to a GameObject; lookups go through its GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public Component GetComponent(string type) => m_GameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);

        public bool TryGetComponent(Type type, out Component component) => m_GameObject.TryGetComponent(type, out component);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);

        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);

        public void GetComponents(Type type, List<Component> results) => m_GameObject.GetComponents(type, results);

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type t) => m_GameObject.GetComponentInChildren(t);

        public Component GetComponentInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentInChildren(t, includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);

        public Component[] GetComponentsInChildren(Type t) => m_GameObject.GetComponentsInChildren(t);

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentsInChildren(t, includeInactive);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);

        public Component GetComponentInParent(Type t) => m_GameObject.GetComponentInParent(t);

        public Component GetComponentInParent(Type t, bool includeInactive) => m_GameObject.GetComponentInParent(t, includeInactive);

        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInParent(includeInactive, results);

        public Component[] GetComponentsInParent(Type t) => m_GameObject.GetComponentsInParent(t);

        public Component[] GetComponentsInParent(Type t, bool includeInactive) => m_GameObject.GetComponentsInParent(t, includeInactive);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);

        public void BroadcastMessage(string methodName) => m_GameObject.BroadcastMessage(methodName);

        public void BroadcastMessage(string methodName, object parameter) => m_GameObject.BroadcastMessage(methodName, parameter);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_GameObject.BroadcastMessage(methodName, parameter, options);

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_GameObject.SendMessageUpwards(methodName, value, options);

        /// <summary>Copies the engine-side state of a built-in component (its private fields below Component) for Instantiate.</summary>
        internal virtual void CopyEngineStateFrom(Component source)
        {
            // The copy goes one declared type at a time, climbing from the runtime type and
            // stopping before Component, Behaviour or MonoBehaviour, so fields those bases declare
            // (such as the GameObject link and the enabled flag) are not copied by this method.
            for (var t = GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Only types from the stub's own assembly are copied here; fields declared in
                // script types outside that assembly are left untouched by this method.
                if (t.Assembly != typeof(Component).Assembly) continue;
                // Transform's own fields are skipped, so a cloned Transform keeps its own state
                // rather than taking its source's.
                if (t == typeof(Transform)) continue;
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Readonly fields keep the value this instance was built with. The copy is
                    // shallow: a reference-type field such as an array ends up shared by source
                    // and clone. Unity instead gives a clone its own copy of serialized arrays and
                    // lists, and does not copy private fields that are not serialized.
                    if (f.IsInitOnly) continue;
                    f.SetValue(this, f.GetValue(source));
                }
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                m_DestroyQueued = false;
                return;
            }
            Lifecycle.DestroyComponent(this);
        }
    }
}
