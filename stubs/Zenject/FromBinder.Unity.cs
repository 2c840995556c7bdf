// Stand-in for Zenject's Zenject.FromBinder (engine part): components from new prefabs, new game objects, existing objects and the scene hierarchy.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public partial class FromBinder
    {
        /// <summary>Clones the prefab (injected before Awake) and takes the component of the bound type from it.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
                c.InstantiatePrefabForComponent(info.EffectiveConcreteType, prefab, c.ParentFor(info, ctx), args);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefabResource(string resourcePath)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                var prefab = Resources.Load<GameObject>(resourcePath)
                             ?? throw new ZenjectException("No prefab found at resource path '" + resourcePath + "'.");
                return c.InstantiatePrefabForComponent(info.EffectiveConcreteType, prefab, c.ParentFor(info, ctx), args);
            };
            return this;
        }

        /// <summary>A new component of the bound type added to an existing game object.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOn(GameObject gameObject)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) => c.InstantiateComponent(info.EffectiveConcreteType, gameObject, args);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOn(Func<InjectContext, GameObject> gameObjectGetter)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) => c.InstantiateComponent(info.EffectiveConcreteType, gameObjectGetter(ctx), args);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentSibling()
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                var owner = ctx?.ObjectInstance as Component
                            ?? throw new ZenjectException("FromNewComponentSibling needs to be injected into a component.");
                return c.InstantiateComponent(info.EffectiveConcreteType, owner.gameObject, args);
            };
            return this;
        }

        /// <summary>A new game object (named by WithGameObjectName, else by the type) holding a new component of the bound type.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnNewGameObject()
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
                c.InstantiateComponentOnNewGameObject(info.EffectiveConcreteType, info.GameObjectName, c.ParentFor(info, ctx), args);
            return this;
        }

        /// <summary>
        /// Unlike Zenject, whose FromNewComponentOnRoot adds the component to the current context's
        /// root game object, this stub puts it on a new game object.
        /// </summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnRoot() => FromNewComponentOnNewGameObject();

        /// <summary>The existing component of the bound type on the game object.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentOn(GameObject gameObject)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                var component = gameObject.GetComponent(info.EffectiveConcreteType)
                                ?? throw new ZenjectException("'" + gameObject.name + "' has no component of type '" + info.EffectiveConcreteType.Name + "'.");
                c.EnsureInjected(component);
                return component;
            };
            return this;
        }

        /// <summary>The first component of the bound type found in the loaded scenes (inactive objects included).</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInHierarchy(bool includeInactive = true)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                // This stub searches every loaded scene through FindObjectOfType, whereas
                // Zenject's FromComponentInHierarchy searches only under the current context's
                // root game objects and also takes a predicate.
                var found = Object.FindObjectOfType(info.EffectiveConcreteType, includeInactive);
                if (found == null && !(ctx?.Optional ?? false))
                {
                    throw new ZenjectException("No component of type '" + info.EffectiveConcreteType.Name + "' found in the scene hierarchy.");
                }
                return found;
            };
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInChildren(bool includeInactive = true)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                var owner = ctx?.ObjectInstance as Component;
                // If the injected object is not a component, this stub falls back to
                // DefaultParent, or gives null without one. Zenject instead requires the injected
                // object to be a MonoBehaviour.
                var root = owner != null ? owner.transform : c.DefaultParent;
                return root == null ? null : root.GetComponentInChildren(info.EffectiveConcreteType, includeInactive);
            };
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromScriptableObjectResource(string resourcePath)
        {
            var info = BindInfo;
            info.Creator = (c, ctx, args) =>
            {
                var asset = Resources.Load(resourcePath, info.EffectiveConcreteType)
                            ?? throw new ZenjectException("No scriptable object found at resource path '" + resourcePath + "'.");
                c.Inject(asset, args);
                return asset;
            };
            return this;
        }
    }
}
