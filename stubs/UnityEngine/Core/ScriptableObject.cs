// Stand-in for Unity's UnityEngine.ScriptableObject (core module): data asset; Awake/OnEnable run on creation, OnDisable/OnDestroy on destroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            var type = TypeResolver.Find(className);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Lifecycle.ScriptableObjectCreated(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
            MarkDestroyed();
        }

        /// <summary>
        /// Does nothing here; in the Unity editor it marks the object dirty.
        /// </summary>
        [Obsolete] public void SetDirty() { }
    }
}
