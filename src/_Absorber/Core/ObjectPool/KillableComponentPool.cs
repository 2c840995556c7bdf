/*
 * Typed front end over a KillableComponentControllerPool: it forwards Get and Release unchanged
 * and turns controller results into the requested TComponent.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Core.ObjectPool
{
    [AbsLog]
    public partial class KillableComponentPool<TComponent> where TComponent : Component, IKillableComponent
    {
        private readonly KillableComponentControllerPool _pool;

        public KillableComponentPool(int initialSize, GameObject prefab, Transform parent = null, 
            string objectName = "Pool Object", bool hideObjects = true)
        {
            _pool = new KillableComponentControllerPool(initialSize, prefab, parent, objectName, hideObjects);
            // The inner pool is built first; construction then fails with ArgumentException if the
            // prefab lacks a TComponent.
            if (prefab.TryGetComponent(out TComponent _)) return;
            Logger.Error(prefab, $"Prefab {prefab.name} does not contain a script of type {typeof(TComponent)}");
            throw new ArgumentException();
        }

        public GameObject Get()
        {
            return _pool.Get();
        }
        
        public TComponent GetByType()
        {
            // No owner is registered here, so returning the object is left to the caller through
            // Release.
            return _pool.GetByType().GetComponentByType<TComponent>();
        }

        
        public void Release(GameObject obj)
        {
            _pool.Release(obj);
        }

        public TComponent GetWithReleaseOnKill(IKillable owner)
        {
            // Ties the object to owner, so that owner's kill returns it to the pool automatically.
            return _pool.Get<TComponent>(owner);
        }
    }
}
