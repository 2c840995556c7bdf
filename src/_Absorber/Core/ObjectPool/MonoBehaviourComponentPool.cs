/*
 * Pools GameObjects and makes sure each handed-out object carries a component T, adding one when
 * the prefab or the pooled object lacks it. New objects get T and are deactivated before they
 * enter the pool. Get returns the GameObject, and GetByType returns the T itself.
 */
using UnityEngine;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;

namespace _Absorber.Core.ObjectPool
{
    [AbsLog]
    public partial class MonoBehaviourComponentPool<T> : MonoBehaviourPool where T : Component
    {
        public MonoBehaviourComponentPool(int initializeSize = 0) 
            : base(initializeSize) { }

        public MonoBehaviourComponentPool(int initializeSize, GameObject prefab, Transform parent = null, 
            string objectName = "Pool Object", bool hideObjects = true) 
            : base(initializeSize, prefab, parent, objectName, hideObjects) { }
        
        protected override GameObject CreateNewObject()
        {
            var o = InstantiateObject();

            if (o == null)
                return null;

            // T is added only when it is missing, so a prefab that already has T does not get a
            // second one.
            if (!o.TryGetComponent(out T _))
                o.AddComponent<T>();
            
            o.SetActive(false);
            return o;
        }

        public override GameObject Get()
        {
            var comp = base.Get();

            if (comp == null)
                throw new System.NullReferenceException("Fetched a null GameObject!");

            // T is checked again on every fetch instead of relying on CreateNewObject having added
            // it.
            if (comp.TryGetComponent(out T _))
                return comp;
            if (comp.AddComponent<T>() != null)
                return comp;
            
            // A failed AddComponent produces a logged error and a null result instead of an
            // exception.
            Logger.LogError($"Failed to add {typeof(T)} component to object");
            return null;
        }

        public virtual T GetByType()
        {
            // Calls MonoBehaviourPool.Get directly, bypassing this class's Get override, and then
            // resolves T itself.
            var comp = base.Get();

            if (comp == null)
                throw new System.NullReferenceException();

            if (comp.TryGetComponent(out T component))
                return component;
            
            var newComp = comp.AddComponent<T>();
            if (newComp != null)
                return newComp;
            
            Logger.LogError($"Failed to add {typeof(T)} component to object");
            return null;
        }
    }
}
