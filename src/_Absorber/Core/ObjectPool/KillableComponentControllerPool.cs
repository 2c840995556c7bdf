/*
 * Pools KillableComponentController objects and can bind each handed-out controller to an
 * IKillable owner, so that all of that owner's controllers are released when it is killed.
 * GetByType starts the controller's killable initialisation and records the controller by its
 * GameObject. Release(GameObject) finds the controller through that record, tears down its
 * killable state, returns it to the base pool and unlinks it from its owner. Four dictionaries
 * stay in step: GameObject to controller, owner to controllers, controller to owner, and owner to
 * its OnKill handler. Owner_OnKill removes an owner's entries before releasing its controllers.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using System.Collections.Generic;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Extensions.Killable;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.ObjectPool
{
    // Notes:
    // - Keeps track of controllers
    // - Keeps track of controllers count per owner
    // - KillableComponentController - holds the killable per recycled gameobject (when fetching, this object is returned)
    [AbsLog]
    public partial class KillableComponentControllerPool : MonoBehaviourComponentPool<KillableComponentController>
    {
        /// <summary>
        /// Filled on every GetByType and cleared on Release; only objects present here are accepted
        /// back.
        /// </summary>
        private readonly Dictionary<GameObject, KillableComponentController> _controllerLookup = new();
        /// <summary>
        /// Maps each owner to its live controllers; entries are created lazily in GetWithKill.
        /// </summary>
        private readonly Dictionary<IKillable, HashSet<KillableComponentController>> _killableToComponentLookup = new();
        /// <summary>
        /// Reverse link that lets Release find the owner's set with one lookup instead of scanning
        /// every owner.
        /// </summary>
        private readonly Dictionary<KillableComponentController, IKillable> _controllerToOwnerLookup = new();
        /// <summary>
        /// Stores one delegate per owner, so OnKill is subscribed only once and can be unsubscribed
        /// with the same instance.
        /// </summary>
        private readonly Dictionary<IKillable, IKillable.KillHandler> _registeredDelegateLookup = new();

        public KillableComponentControllerPool(int initialSize, GameObject prefab, Transform parent = null, 
            string objectName = "Pool Object", bool hideObjects = true)
            : base(initialSize, prefab.gameObject, parent, objectName, hideObjects) { }

        /// <summary>
        /// Retrieves the object from the pool
        /// </summary>
        public override GameObject Get()
        {
            return GetByType().gameObject;
        }
        
        public override KillableComponentController GetByType()
        {
            var controller = base.GetByType();
            // Active objects are hidden in the hierarchy only when HideActiveObjects is set;
            // otherwise the hide flags are reset to None.
            controller.gameObject.hideFlags = HideActiveObjects ? HideFlags.HideInHierarchy : HideFlags.None;
            // Not awaited, so the controller is returned while its initialisation may still be
            // pending.
            controller.InitializeKillableComponentController().Forget();
            _controllerLookup[controller.gameObject] = controller;
            return controller;
        }
        
        /// <summary>
        /// Returns the object to the pool
        /// </summary>
        /// <param name="obj">The object to return</param>
        public override void Release(GameObject obj)
        {
            // An object that did not come from GetByType, or that was already released, is logged
            // and ignored rather than handed back to the base pool a second time.
            if (!_controllerLookup.TryGetValue(obj, out var controller))
            {
                Logger.ZLogError($"Invalid item returned to controller pool {ObjectName}");
                return;
            }
            Release(controller);
        }
        
        private void Release(KillableComponentController controller)
        {
            controller.transform.parent = null;
            // The killable teardown happens before the object goes back into the base pool.
            controller.KillableDestroy();
            base.Release(controller.gameObject);
            
            _controllerLookup.Remove(controller.gameObject);
            
            // Check if the controller is registered, this is mostly to account for scenarios where 'Release' is 
            // called directly from the consumer.
            if (!_controllerToOwnerLookup.Remove(controller, out var owner))
                return;
            
            // When this is reached from Owner_OnKill, the owner's set has already been removed
            // from the dictionary. The lookup therefore fails, and the set being iterated there is
            // left untouched.
            if (_killableToComponentLookup.TryGetValue(owner, out var components))
                components.Remove(controller);
        }

        public GameObject Get(IKillable owner)
        {
            return GetWithKill(owner).gameObject;
        }

        private KillableComponentController GetWithKill(IKillable owner)
        {
            if (owner == null)
            {
                Logger.ZLogError($"Attempted to get a killable with a null owner!");
                throw new ArgumentNullException();
            }
            var component = GetByType();
            
            if (!_killableToComponentLookup.TryGetValue(owner, out _))
                _killableToComponentLookup[owner] = new HashSet<KillableComponentController>();
            
            // Subscription is keyed on the delegate map, not on the controller set, so each owner
            // gets one handler no matter how many controllers it takes. For example, two
            // Get(owner) calls give one OnKill subscription, a set of two controllers and two
            // reverse links.
            if (!_registeredDelegateLookup.ContainsKey(owner))
            {
                IKillable.KillHandler handler = Owner_OnKill;
                owner.OnKill += handler;
                _registeredDelegateLookup.Add(owner, handler);
            }
            
            _killableToComponentLookup[owner].Add(component);
            _controllerToOwnerLookup[component] = owner;
            return component;
        }
        
        public T Get<T>(IKillable owner) where T : class, IKillableComponent
        {
            // The controller stays tracked under owner, while the caller gets only the T that the
            // controller resolves.
            return GetWithKill(owner).GetComponentByType<T>();
        }
        
        // For auto releasing
        private void Owner_OnKill(IKillable owner)
        {
            // Removing the set up front detaches it from the dictionary before the loop, so
            // Release cannot change it mid-enumeration.
            if (!_killableToComponentLookup.Remove(owner, out var components))
            {
                Logger.ZLogError($"Owner does not have any KillableControllers associated with it, despite having OnKill called!");
                return;
            }
            
            _registeredDelegateLookup.Remove(owner, out var handler);
            owner.OnKill -= handler;

            // Entries that compare equal to null, as destroyed Unity objects do, are skipped
            // rather than released.
            foreach (var component in components)
                if (component != null)
                    Release(component);
        }
    }
}
