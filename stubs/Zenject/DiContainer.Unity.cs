// Stand-in for Zenject's Zenject.DiContainer (engine part): prefabs, components and scriptable objects made and injected before their Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public partial class DiContainer
    {
        /// <summary>Where made game objects go when the binding names no parent (a context's transform for sub-containers).</summary>
        public Transform DefaultParent { get; set; }

        partial void InstantiateSpecialCore(Type concreteType, IEnumerable<object> extraArgs, ref object result)
        {
            if (typeof(Component).IsAssignableFrom(concreteType))
            {
                throw new ZenjectException("'" + concreteType.Name + "' is a component: use InstantiateComponent or a From...Component binding.");
            }
            if (typeof(ScriptableObject).IsAssignableFrom(concreteType))
            {
                var instance = ScriptableObject.CreateInstance(concreteType);
                Inject(instance, extraArgs);
                result = instance;
            }
        }

        /// <summary>Clones the prefab inactive, injects every MonoBehaviour in it, then activates it (so Awake sees the injected members).</summary>
        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null, Array.Empty<object>());

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) => InstantiatePrefab(prefab, parentTransform, Array.Empty<object>());

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            var go = InstantiatePrefabCore(prefab, parentTransform, out var wasActive);
            go.transform.SetPositionAndRotation(position, rotation);
            InjectGameObject(go);
            if (wasActive) go.SetActive(true);
            return go;
        }

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            var go = InstantiatePrefabCore(prefab, parentTransform, out var wasActive);
            InjectGameObject(go, extraArgs);
            if (wasActive) go.SetActive(true);
            return go;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab) => (T)InstantiatePrefabForComponent(typeof(T), prefab, null, Array.Empty<object>());

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
            => (T)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, Array.Empty<object>());

        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs)
            => (T)InstantiatePrefabForComponent(typeof(T), prefab, null, extraArgs);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
            => (T)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, extraArgs);

        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            var go = InstantiatePrefabCore(prefab, parentTransform, out var wasActive);
            go.transform.SetPositionAndRotation(position, rotation);
            var component = InjectForComponent(go, typeof(T), Array.Empty<object>());
            if (wasActive) go.SetActive(true);
            return (T)component;
        }

        /// <summary>Clones the prefab; the component of the type gets the extra arguments, the rest of the hierarchy plain injection.</summary>
        public object InstantiatePrefabForComponent(Type componentType, Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            var go = InstantiatePrefabCore(prefab, parentTransform, out var wasActive);
            var component = InjectForComponent(go, componentType, extraArgs);
            if (wasActive) go.SetActive(true);
            return component;
        }

        object InjectForComponent(GameObject go, Type componentType, IEnumerable<object> extraArgs)
        {
            var component = go.GetComponentInChildren(componentType, true);
            if (component == null)
            {
                throw new ZenjectException("Prefab '" + go.name + "' has no component of type '" + componentType.Name + "'.");
            }
            Inject(component, extraArgs);
            InjectGameObject(go);
            return component;
        }

        GameObject InstantiatePrefabCore(Object prefab, Transform parentTransform, out bool wasActive)
        {
            if (prefab == null) throw new ZenjectException("Tried to instantiate a null prefab.");
            var template = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (template == null) throw new ZenjectException("'" + prefab.name + "' is not a prefab game object.");
            wasActive = template.activeSelf;
            if (wasActive) template.SetActive(false);
            GameObject go;
            try
            {
                go = Object.Instantiate(template, parentTransform != null ? parentTransform : DefaultParent, false);
            }
            finally
            {
                if (wasActive) template.SetActive(true);
            }
            go.name = template.name;
            return go;
        }

        /// <summary>Injects every MonoBehaviour of the hierarchy (inactive ones too), children of nested GameObjectContexts left to them.</summary>
        public void InjectGameObject(GameObject gameObject) => InjectGameObject(gameObject, Array.Empty<object>());

        void InjectGameObject(GameObject gameObject, IEnumerable<object> extraArgs)
        {
            foreach (var behaviour in InjectableMonoBehaviours(gameObject))
            {
                if (behaviour is GameObjectContext nested && nested.gameObject != gameObject)
                {
                    Inject(nested);
                    continue;
                }
                Inject(behaviour, extraArgs);
            }
        }

        public T InjectGameObjectForComponent<T>(GameObject gameObject) where T : Component
            => (T)InjectForComponent(gameObject, typeof(T), Array.Empty<object>());

        public T InjectGameObjectForComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component
            => (T)InjectForComponent(gameObject, typeof(T), extraArgs);

        /// <param name="ownContext">False for a parent container: a GameObjectContext on the root then stands for its whole
        /// hierarchy, which it injects with its own container.</param>
        internal static IEnumerable<MonoBehaviour> InjectableMonoBehaviours(GameObject root, bool ownContext = false)
        {
            var result = new List<MonoBehaviour>();
            Collect(root.transform, result, ownContext);
            return result;
        }

        static void Collect(Transform t, List<MonoBehaviour> result, bool isRoot)
        {
            var behaviours = t.GetComponents<MonoBehaviour>();
            var context = behaviours.OfType<GameObjectContext>().FirstOrDefault();
            if (context != null && !isRoot)
            {
                // A nested context injects its own hierarchy with its own container.
                result.Add(context);
                return;
            }
            foreach (var b in behaviours)
            {
                if (b != null) result.Add(b);
            }
            for (var i = 0; i < t.childCount; i++) Collect(t.GetChild(i), result, false);
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
            => (T)InstantiateComponent(typeof(T), gameObject, Array.Empty<object>());

        public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component
            => (T)InstantiateComponent(typeof(T), gameObject, extraArgs);

        /// <summary>Adds the component with its game object briefly inactive, injects it, then reactivates (Awake after injection).</summary>
        public Component InstantiateComponent(Type componentType, GameObject gameObject, IEnumerable<object> extraArgs = null)
        {
            // Zenject adds the component to the game object as it is, so its Awake runs before
            // injection. This stub deactivates the whole game object for the call instead, which
            // also fires OnDisable and then OnEnable on its other enabled behaviours.
            var wasActive = gameObject.activeSelf;
            if (wasActive) gameObject.SetActive(false);
            Component component;
            try
            {
                component = gameObject.AddComponent(componentType);
                Inject(component, extraArgs ?? Array.Empty<object>());
            }
            finally
            {
                if (wasActive) gameObject.SetActive(true);
            }
            return component;
        }

        public T InstantiateComponentOnNewGameObject<T>(string gameObjectName = null) where T : Component
            => (T)InstantiateComponentOnNewGameObject(typeof(T), gameObjectName, null, Array.Empty<object>());

        public T InstantiateComponentOnNewGameObject<T>(IEnumerable<object> extraArgs) where T : Component
            => (T)InstantiateComponentOnNewGameObject(typeof(T), null, null, extraArgs);

        internal Component InstantiateComponentOnNewGameObject(Type componentType, string gameObjectName, Transform parent, IEnumerable<object> extraArgs)
        {
            var go = new GameObject(gameObjectName ?? componentType.Name);
            // Zenject adds the component to an active new game object, so the component's Awake
            // runs before injection. This stub keeps the object inactive until injection is done.
            go.SetActive(false);
            var p = parent != null ? parent : DefaultParent;
            if (p != null) go.transform.SetParent(p, false);
            var component = go.AddComponent(componentType);
            Inject(component, extraArgs);
            go.SetActive(true);
            return component;
        }

        public GameObject CreateEmptyGameObject(string name)
        {
            var go = new GameObject(name);
            if (DefaultParent != null) go.transform.SetParent(DefaultParent, false);
            return go;
        }

        /// <summary>The parent a binding asks for: UnderTransform, a root object named by UnderTransformGroup (made if missing), or the default parent.</summary>
        internal Transform ParentFor(BindInfo info, InjectContext context)
        {
            switch (info.ParentTransform)
            {
                case Transform t:
                    return t;
                case Func<InjectContext, Transform> getter:
                    return getter(context);
            }
            if (!string.IsNullOrEmpty(info.TransformGroup))
            {
                var holder = DefaultParent;
                if (holder != null)
                {
                    var existing = holder.Find(info.TransformGroup);
                    if (existing != null) return existing;
                    var group = new GameObject(info.TransformGroup);
                    group.transform.SetParent(holder, false);
                    return group.transform;
                }
                var root = GameObject.Find("/" + info.TransformGroup);
                return root != null ? root.transform : new GameObject(info.TransformGroup).transform;
            }
            return DefaultParent;
        }
    }
}
